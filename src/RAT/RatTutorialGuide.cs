using System;
using UnityEngine;
using UnityEngine.UI;

namespace RAT
{
    #region RatTutorialGuide
    /// <summary>
    /// rat tutorial guide class.
    /// Put it on a full-screen RectTransform (the shadow's base) with a Button; the frame is the
    /// hole of the shadow, moved over the focused area. Rects are in screen pixels.
    /// </summary>
    public class RatTutorialGuide : MonoBehaviour
    {
        #region fields

        /// <summary>shadow drawn around the frame</summary>
        [SerializeField]
        private RatFocusShadow shadow;

        /// <summary>frame moved over the focused area</summary>
        [SerializeField]
        private RectTransform frame;

        private Action onTouch;
        private float waitStartTime;

        #endregion

        #region methods

        /// <summary>
        /// focus on a UI object (its screen rect).
        /// </summary>
        public void FocusStart(GameObject _target)
        {
            RectTransform target = _target.GetComponent<RectTransform>();
            Vector3[] corners = new Vector3[4];
            target.GetWorldCorners(corners);
            FocusStart(new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y));
        }

        /// <summary>
        /// focus on a screen rect (x, y: its lower left corner).
        /// </summary>
        public void FocusStart(Rect _rect)
        {
            frame.sizeDelta = new Vector2(_rect.width, _rect.height);
            frame.position = new Vector3(_rect.x + _rect.width * frame.pivot.x, _rect.y + _rect.height * frame.pivot.y, 0f);
            Show();
        }

        /// <summary>
        /// focus around a screen point: the area's centre is the point moved by (x, y), its size (width, height).
        /// </summary>
        public void FocusStartScreen(Vector2 _screenPos, Rect _area)
        {
            float centerX = _screenPos.x + _area.x;
            float centerY = _screenPos.y + _area.y;
            FocusStart(new Rect(centerX - _area.width * 0.5f, centerY - _area.height * 0.5f, _area.width, _area.height));
        }

        /// <summary>
        /// hide the guide.
        /// </summary>
        public void FocusEnd()
        {
            onTouch = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// call back once on the next click of the guide or Submit.
        /// </summary>
        public void TouchWait(Action _onTouch)
        {
            onTouch = _onTouch;
            waitStartTime = Time.time;
        }

        private void Show()
        {
            if (shadow.baseObj == null)
                shadow.baseObj = gameObject;
            if (shadow.focusObj == null)
                shadow.focusObj = frame.gameObject;

            gameObject.SetActive(true);
            shadow.UpdateView();
        }

        void Awake()
        {
            Button button = GetComponent<Button>();
            if (button != null)
                button.onClick.AddListener(OnTouch);
        }

        void Update()
        {
            // the Submit of the frame that started the wait does not end it
            if (Input.GetButtonDown("Submit") && Time.time > waitStartTime)
                OnTouch();
        }

        private void OnTouch()
        {
            if (onTouch == null)
                return;

            Action callback = onTouch;
            onTouch = null;
            callback();
        }

        #endregion
    }
    #endregion RatTutorialGuide
}

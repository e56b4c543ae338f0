using System;
using UnityEngine;
using UnityEngine.UI;

namespace RAT
{
    #region RatMovieView
    /// <summary>
    /// rat movie view class.
    /// Plays a movie of Resources/Movie as a placeholder (no decoding): the view shows itself
    /// for duration seconds, or until its Button is clicked or Submit, then hides and calls back.
    /// </summary>
    public class RatMovieView : MonoBehaviour
    {
        #region fields

        /// <summary>seconds a movie plays</summary>
        [SerializeField]
        private float duration = 2f;

        private Action onEnd;
        private float startTime;

        #endregion

        #region methods

        /// <summary>
        /// play a movie.
        /// </summary>
        /// <param name="_name">movie name (Resources/Movie/_name)</param>
        /// <param name="_onEnd">called when the movie ends</param>
        /// <returns>false when there is no such movie</returns>
        public bool Play(string _name, Action _onEnd)
        {
            if (Resources.Load<UnityEngine.Object>("Movie/" + _name) == null)
                return false;

            onEnd = _onEnd;
            startTime = Time.time;
            gameObject.SetActive(true);
            return true;
        }

        /// <summary>
        /// stop the movie without calling back.
        /// </summary>
        public void Stop()
        {
            onEnd = null;
            gameObject.SetActive(false);
        }

        void Awake()
        {
            Button button = GetComponent<Button>();
            if (button != null)
                button.onClick.AddListener(End);
        }

        void Update()
        {
            // the Submit of the frame that started the movie does not end it
            bool skip = Input.GetButtonDown("Submit") && Time.time > startTime;
            if (skip || Time.time - startTime >= duration)
                End();
        }

        private void End()
        {
            Action callback = onEnd;
            Stop();
            if (callback != null)
                callback();
        }

        #endregion
    }
    #endregion RatMovieView
}

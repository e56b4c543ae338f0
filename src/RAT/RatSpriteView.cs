using UnityEngine;
using UnityEngine.UI;

namespace RAT
{
    #region RatSpriteView
    /// <summary>
    /// rat sprite view class.
    /// Shows stand pictures as Image objects named after the picture on RatPlayer.frontSpriteLayer
    /// or backSpriteLayer; localPosition.z is the drawing order (RatPlayer.UpdateOrder).
    /// </summary>
    public class RatSpriteView : MonoBehaviour
    {
        #region methods

        /// <summary>
        /// show a picture (moved to the asked layer and position when it is shown already).
        /// </summary>
        /// <param name="_name">picture name (the object's name)</param>
        /// <param name="_sprite">sprite to show</param>
        /// <param name="_x">x of localPosition</param>
        /// <param name="_z">z of localPosition (order: the larger, the nearer)</param>
        /// <param name="_back">true for the back layer</param>
        public void Show(string _name, Sprite _sprite, float _x, float _z, bool _back)
        {
            RatPlayer ratPlayer = RatAppManager.GetPlayer();
            GameObject layer = _back ? ratPlayer.backSpriteLayer : ratPlayer.frontSpriteLayer;

            GameObject obj = Find(_name);
            if (obj == null)
            {
                obj = new GameObject(_name, typeof(RectTransform));
                obj.AddComponent<Image>();
                obj.transform.SetParent(layer.transform, false);
            }
            else if (obj.transform.parent != layer.transform)
            {
                obj.transform.SetParent(layer.transform, false);
            }

            obj.GetComponent<Image>().sprite = _sprite;
            Vector3 position = obj.transform.localPosition;
            position.x = _x;
            position.z = _z;
            obj.transform.localPosition = position;
            obj.SetActive(true);
            ratPlayer.UpdateOrder(layer);
        }

        /// <summary>
        /// hide a picture.
        /// </summary>
        public void Hide(string _name)
        {
            GameObject obj = Find(_name);
            if (obj != null)
                Remove(obj);
        }

        /// <summary>
        /// hide every picture.
        /// </summary>
        public void Clear()
        {
            RatPlayer ratPlayer = RatAppManager.GetPlayer();
            ClearLayer(ratPlayer.frontSpriteLayer);
            ClearLayer(ratPlayer.backSpriteLayer);
        }

        private void ClearLayer(GameObject _layer)
        {
            if (_layer == null)
                return;

            for (int i = _layer.transform.childCount - 1; i >= 0; --i)
            {
                GameObject obj = _layer.transform.GetChild(i).gameObject;
                if (obj.activeSelf)
                    Remove(obj);
            }
        }

        private GameObject Find(string _name)
        {
            RatPlayer ratPlayer = RatAppManager.GetPlayer();
            GameObject obj = FindInLayer(ratPlayer.frontSpriteLayer, _name);
            if (obj == null)
                obj = FindInLayer(ratPlayer.backSpriteLayer, _name);
            return obj;
        }

        private GameObject FindInLayer(GameObject _layer, string _name)
        {
            if (_layer == null)
                return null;

            for (int i = 0; i < _layer.transform.childCount; ++i)
            {
                GameObject obj = _layer.transform.GetChild(i).gameObject;
                // removed objects stay inactive until the end of the frame
                if (obj.activeSelf && obj.name == _name)
                    return obj;
            }
            return null;
        }

        private void Remove(GameObject _obj)
        {
            _obj.SetActive(false);
            Destroy(_obj);
        }

        #endregion
    }
    #endregion RatSpriteView
}

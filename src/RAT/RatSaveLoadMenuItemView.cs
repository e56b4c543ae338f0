/*
 * Shows one save slot: when the given thumbnail file exists it is loaded into a new sprite, its
 * last write time is shown and the slot is marked as holding data; otherwise the inspector sprite
 * returns and the slot is marked empty. Any sprite built on an earlier call is destroyed before
 * the next is made.
 */
using SystemAlias = global::System;
using Vnml;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using System;
using UnityEngine;

namespace RAT
{
    public class RatSaveLoadMenuItemView : MonoBehaviour
    {
        [SerializeField]
        private Image thumbnailImage;
        [SerializeField]
        private Text timeStampText;
        [SerializeField]
        private Button selectButton;
        /// <summary>
        /// True exactly when the thumbnail file existed on the last BuildView.
        /// </summary>
        [HideInInspector]
        public bool hasSaveData = false;

        private Action onSelect;

        private Sprite defaultSprite;

        public void BuildView(string _thumbnailFilePath, Action _onSelect)
        {
            onSelect = _onSelect;

            if (defaultSprite == null)
            {
                defaultSprite = thumbnailImage.sprite;
            }

            // Any sprite other than the default was created here, so its texture and sprite are
            // freed before being replaced.
            if (thumbnailImage.sprite != defaultSprite)
            {
                Destroy(thumbnailImage.sprite.texture);
                Destroy(thumbnailImage.sprite);
            }

            if (File.Exists(_thumbnailFilePath))
            {
                // The 2×2 size is only a starting size; LoadImage resizes the texture to the
                // decoded image.
                var texture = new Texture2D(2, 2);
                var binary = File.ReadAllBytes(_thumbnailFilePath);
                texture.LoadImage(binary);
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                thumbnailImage.material.mainTexture = texture;
                thumbnailImage.sprite = sprite;
                timeStampText.text = File.GetLastWriteTime(_thumbnailFilePath).ToString();
                hasSaveData = true;
            }
            else
            {
                thumbnailImage.sprite = defaultSprite;
                timeStampText.text = string.Empty;
                hasSaveData = false;
            }

            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(
                () => {
                // Calls through the field so the callback from the latest BuildView is used.
                if (onSelect != null)
                    {
                        onSelect();
                    }
                });
            gameObject.SetActive(true);
        }
    }


}

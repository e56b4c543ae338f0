/*
 * Keeps the name of the background the script asked for and mirrors it onto one UI Image, loading
 * the sprite from Bg/ through the player. Invoke, Reset and Load each set currentBgName first and
 * then call UpdateView, so the saved string alone is enough to rebuild the view after a load. An
 * empty name means no background.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Vnml;

namespace RAT
{
    #region RatCommandBg
    /// <summary>
    /// "Bg" command: shows a background (Resources/Bg/Name) or hides it.
    /// </summary>
    public class RatCommandBg : VnmlCommand
    {
        private Image bgImage;
        private string currentBgName = string.Empty;

        private VnmlArgTypeString argName = new VnmlArgTypeString();
        private VnmlArgTypeKeyword argHide = new VnmlArgTypeKeyword();
        private VnmlArg[] args;

        public RatCommandBg(Image _bgImage)
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Name", argName, true),
                new VnmlArg("Hide", argHide, true)
            };
            bgImage = _bgImage;
        }

        public override string GetCommandName()
        {
            return "Bg";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            // Hide wins over Name. When Hide is given, or when Name is left out, the name becomes
            // empty and the image is hidden.
            if (argHide.isOmit == false || argName.isOmit == true)
                currentBgName = string.Empty;
            else
                currentBgName = argName.value;

            UpdateView(_player);
            return true;
        }

        public override void Reset(VnmlPlayer _player)
        {
            currentBgName = string.Empty;
            // The view is only touched when an Image was passed in, so Reset and Load still clear
            // or restore the name without one.
            if (bgImage != null)
                UpdateView(_player);
        }

        public override bool Save(VnmlPlayer _player, BinaryWriter _writer)
        {
            _writer.Write(currentBgName);
            return true;
        }

        public override bool Load(VnmlPlayer _player, BinaryReader _reader, int _version)
        {
            currentBgName = _reader.ReadString();
            if (bgImage != null)
                UpdateView(_player);
            return true;
        }

        private void UpdateView(VnmlPlayer _player)
        {
            if (string.IsNullOrEmpty(currentBgName))
            {
                bgImage.sprite = null;
                bgImage.gameObject.SetActive(false);
                return;
            }

            // The name is copied so that the load callback can compare it with currentBgName when
            // it finishes. A later Bg command may change that field before the sprite arrives.
            string name = currentBgName;
            _player.ResourceLoad<Sprite>("Bg/" + name, (Sprite _sprite) =>
            {
                // skip when another background was asked while loading
                if (name != currentBgName)
                    return;

                bgImage.sprite = _sprite;
                bgImage.gameObject.SetActive(true);
            });
        }
    }
    #endregion RatCommandBg
}

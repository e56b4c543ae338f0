/*
 * Keeps one flag for whether the text layer is shown and applies it through UpdateView after every
 * command, reset or load. Hiding also empties the text. The flag starts true, goes back to true on
 * Reset, and is the only value saved.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Vnml;

namespace RAT
{
    #region RatCommandTextWindow
    /// <summary>
    /// "TextWindow" command: shows or hides the text layer (its text is cleared when hidden).
    /// </summary>
    public class RatCommandTextWindow : VnmlCommand
    {
        private GameObject textLayer;
        private Text text;
        private bool isShow = true;

        private VnmlArgTypeKeyword argShow = new VnmlArgTypeKeyword();
        private VnmlArgTypeKeyword argHide = new VnmlArgTypeKeyword();
        private VnmlArg[] args;

        public RatCommandTextWindow(GameObject _textLayer, Text _text)
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Show", argShow, true),
                new VnmlArg("Hide", argHide, true)
            };
            textLayer = _textLayer;
            text = _text;
        }

        public override string GetCommandName()
        {
            return "TextWindow";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            // Hide is checked before Show, so with both given the window hides. With neither, the
            // flag stays as it was and the view is simply applied again.
            if (argHide.isOmit == false)
                isShow = false;
            else if (argShow.isOmit == false)
                isShow = true;

            UpdateView();
            return true;
        }

        public override void Reset(VnmlPlayer _player)
        {
            isShow = true;
            UpdateView();
        }

        public override bool Save(VnmlPlayer _player, BinaryWriter _writer)
        {
            _writer.Write(isShow);
            return true;
        }

        public override bool Load(VnmlPlayer _player, BinaryReader _reader, int _version)
        {
            isShow = _reader.ReadBoolean();
            UpdateView();
            return true;
        }

        private void UpdateView()
        {
            if (textLayer != null)
                textLayer.SetActive(isShow);
            // The text is emptied only on hide, so showing the window again starts with empty text
            // rather than the old line.
            if (text != null && !isShow)
                text.text = string.Empty;
        }
    }
    #endregion RatCommandTextWindow
}

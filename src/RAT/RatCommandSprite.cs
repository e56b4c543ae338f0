/*
 * Tracks the stand pictures on screen as SpriteData entries and draws them through the spriteView
 * of the current RatPlayer, loading each sprite from Sprite/. The list, not the view, is the state
 * that Save writes and Load replays: Load resets, reads every entry, then shows each one again.
 * Invoke removes any entry with the same name before it hides or adds, so it keeps one entry per
 * name.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vnml;

namespace RAT
{
    #region RatCommandSprite
    /// <summary>
    /// "Sprite" command: shows or hides a stand picture (Resources/Sprite/Name) through RatPlayer.spriteView.
    /// </summary>
    public class RatCommandSprite : VnmlCommand
    {
        /// <summary>a picture on screen</summary>
        private class SpriteData
        {
            public string name;
            public float x;
            public float z;
            public bool isBack;
        }

        private List<SpriteData> sprites = new List<SpriteData>();

        private VnmlArgTypeString argName = new VnmlArgTypeString();
        private VnmlArgTypeFloat argX = new VnmlArgTypeFloat();
        private VnmlArgTypeFloat argZ = new VnmlArgTypeFloat();
        private VnmlArgTypeKeyword argBack = new VnmlArgTypeKeyword();
        private VnmlArgTypeKeyword argHide = new VnmlArgTypeKeyword();
        private VnmlArg[] args;

        public RatCommandSprite()
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Name", argName, false),
                new VnmlArg("X", argX, true),
                new VnmlArg("Z", argZ, true),
                new VnmlArg("Back", argBack, true),
                new VnmlArg("Hide", argHide, true)
            };
        }

        public override string GetCommandName()
        {
            return "Sprite";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            RatSpriteView view = GetView();
            if (view == null)
            {
                VnmlLocale.LogError("RatCommandErrorObjectNotFound", "spriteView");
                return false;
            }

            // Old entries for the name are removed for both show and hide. A show with new X or Z
            // therefore replaces the entry rather than adding a second one.
            sprites.RemoveAll(a => a.name == argName.value);
            if (argHide.isOmit == false)
            {
                view.Hide(argName.value);
                return true;
            }

            // Omitted X and Z become 0, so showing a picture again without them does not keep its
            // old position. isBack is true only when the Back keyword is given.
            SpriteData data = new SpriteData()
            {
                name = argName.value,
                x = argX.isOmit ? 0f : argX.value,
                z = argZ.isOmit ? 0f : argZ.value,
                isBack = argBack.isOmit == false
            };
            sprites.Add(data);
            ShowSprite(_player, view, data);
            return true;
        }

        public override void Reset(VnmlPlayer _player)
        {
            sprites.Clear();
            RatSpriteView view = GetView();
            if (view != null)
                view.Clear();
        }

        public override bool Save(VnmlPlayer _player, BinaryWriter _writer)
        {
            _writer.Write(sprites.Count);
            foreach (SpriteData data in sprites)
            {
                _writer.Write(data.name);
                _writer.Write(data.x);
                _writer.Write(data.z);
                _writer.Write(data.isBack);
            }
            return true;
        }

        public override bool Load(VnmlPlayer _player, BinaryReader _reader, int _version)
        {
            // Reset empties the list and clears the view before the saved pictures are read.
            Reset(_player);
            int count = _reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                SpriteData data = new SpriteData();
                data.name = _reader.ReadString();
                data.x = _reader.ReadSingle();
                data.z = _reader.ReadSingle();
                data.isBack = _reader.ReadBoolean();
                sprites.Add(data);
            }

            // Without a view the entries are still read, so the list matches the file and a later
            // Save writes them again.
            RatSpriteView view = GetView();
            if (view != null)
            {
                foreach (SpriteData data in sprites)
                    ShowSprite(_player, view, data);
            }
            return true;
        }

        private void ShowSprite(VnmlPlayer _player, RatSpriteView _view, SpriteData _data)
        {
            // Contains checks this exact entry object. A hide or a re-show of the name replaces
            // the entry, so a slow load for the old entry is dropped.
            _player.ResourceLoad<Sprite>("Sprite/" + _data.name, (Sprite _sprite) =>
            {
                // skip when it was hidden or moved while loading
                if (sprites.Contains(_data))
                    _view.Show(_data.name, _sprite, _data.x, _data.z, _data.isBack);
            });
        }

        private static RatSpriteView GetView()
        {
            RatPlayer ratPlayer = RatAppManager.GetPlayer();
            if (ratPlayer == null)
                return null;

            return ratPlayer.spriteView;
        }
    }
    #endregion RatCommandSprite
}

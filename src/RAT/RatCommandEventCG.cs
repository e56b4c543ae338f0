/*
 * Shows event pictures (loaded as sprites from "EventCG/" plus a name) on one of four UI images,
 * and tracks which pictures the player has unlocked for an album view. LoadRuntimeScript scans the
 * compiled script and builds the album catalogue, grouped by album number. Invoke marks a matching
 * entry open, writes global save data, and then LoadTexture shows or hides the images. Save/Load
 * keep the current picture name and layer with a regular save. SaveGlobal/LoadGlobal keep the open
 * flags across saves. LoadGlobal only updates entries the catalogue already holds, so
 * LoadRuntimeScript must run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Vnml;

namespace RAT
{
    public class RatCommandEventCG : VnmlCommand
    {
        /// <summary>
        /// One catalogued picture: its number within its album, whether it has been unlocked, and
        /// the resource name it is loaded by.
        /// </summary>
        public class AlbumData
        {
            public int no;
            public bool isOpen;
            public string fileName;
        }
        /// <summary>
        /// Keyed by album number. The SortedDictionary keeps albums in ascending key order for
        /// GetAlbumList and SaveGlobal.
        /// </summary>
        public SortedDictionary<int, List<AlbumData>> albums = new SortedDictionary<int, List<AlbumData>>();

        private Image eventImage;
        private Image eventImage2;
        private Image eventImage3;
        private Image eventImage4;

        private string currentEventName = string.Empty;
        private VnmlArgTypeString argName = new VnmlArgTypeString();
        private VnmlArgTypeInt argAlbum = new VnmlArgTypeInt();
        private VnmlArgTypeInt argNo = new VnmlArgTypeInt();
        private VnmlArgTypeKeyword argHide = new VnmlArgTypeKeyword();
        private VnmlArgTypeInt argSabun = new VnmlArgTypeInt();
        private VnmlArg[] args;

        /// <summary>
        /// The four images are the targets LoadTexture picks by Sabun: 2, 3 and 4 select images 2
        /// to 4, and any other value selects the first image.
        /// </summary>
        public RatCommandEventCG(Image _eventImage, Image _eventImage2, Image _eventImage3, Image _eventImage4)
        {
            // The order here fixes the indexes LoadRuntimeScript reads from compiled commands:
            // args[0] is Name, args[1] is Album and args[2] is No. Every argument may be omitted.
            args = new VnmlArg[]{
                new VnmlArg("Name", argName, true),
                new VnmlArg("Album", argAlbum, true),
                new VnmlArg("No", argNo, true),
                new VnmlArg("Hide", argHide, true),
                new VnmlArg("Sabun", argSabun, true)
            };
            eventImage = _eventImage;
            eventImage2 = _eventImage2;
            eventImage3 = _eventImage3;
            eventImage4 = _eventImage4;
        }

        /// <summary>
        /// Returns one list per album in ascending album key, each sorted by no. The album keys are
        /// dropped. The lists are new, but they hold the same AlbumData objects, so later isOpen
        /// changes show through.
        /// </summary>
        public List<List<AlbumData>> GetAlbumList()
        {
            List<List<AlbumData>> result = new List<List<AlbumData>>();
            foreach(var v  in albums)
            {
                result.Add(v.Value.OrderBy(a => a.no).ToList());
            }
            return result;
        }

        public override string GetCommandName()
        {
            return "EventCG";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            // Giving Hide, or leaving out Name, clears the current picture. The empty name then
            // makes LoadTexture hide all four images.
            if(argHide.isOmit == false || argName.isOmit == true)
            {
                currentEventName = string.Empty;
            }
            else
            {
                currentEventName = argName.value;
                // Unlocking needs Album to be given and known, plus an entry matching both No and
                // the file name. For example, Name=x Album=1 No=3 opens entry (3, "x") in album 1.
                if (argAlbum.isOmit == false && albums.ContainsKey(argAlbum.value) == true)
                {
                    AlbumData data = albums[argAlbum.value].Find(a => a.no == argNo.value && a.fileName == argName.value);
                    if(data != null)
                    {
                        data.isOpen = true;
                        // The global save is written at once so the unlock persists without a
                        // regular save.
                        RatAppManager.GetPlayer().WriteGlobalSaveData();
                    }
                }
            }

            // Runs in both branches, so a cleared name still hides the images.
            LoadTexture(_player, argSabun.value);
            return true;
        }

        /// <summary>
        /// Unlike LoadTexture, this null-checks each image separately before blanking and hiding
        /// it.
        /// </summary>
        public override void Reset(VnmlPlayer _player)
        {
            currentEventName = string.Empty;
            if (eventImage != null)
            {
                eventImage.material.mainTexture = null;
                eventImage.sprite = null;
                eventImage.gameObject.SetActive(false);
            }
            if (eventImage2 != null)
            {
                eventImage2.material.mainTexture = null;
                eventImage2.sprite = null;
                eventImage2.gameObject.SetActive(false);
            }
            if (eventImage3 != null)
            {
                eventImage3.material.mainTexture = null;
                eventImage3.sprite = null;
                eventImage3.gameObject.SetActive(false);
            }
            if (eventImage4 != null)
            {
                eventImage4.material.mainTexture = null;
                eventImage4.sprite = null;
                eventImage4.gameObject.SetActive(false);
            }
        }

        public override bool LoadRuntimeScript(VnmlRuntimeScript _script)
        {
            // The catalogue is rebuilt from scratch, so entries from an earlier script do not
            // remain. Every isOpen starts false until LoadGlobal restores it.
            albums = new SortedDictionary<int, List<AlbumData>>();
            for (int i = 0; i < _script.commands.Count; ++i)
            {
                // Command names are compared case-insensitively.
                if (_script.commands[i].commandName.ToLower() == GetCommandName().ToLower())
                {
                    VnmlRuntimeScript.Command command = _script.commands[i];

                    // Only commands with an Album argument are catalogued. int.Parse throws if
                    // Album is not a number, while an unreadable No falls back to 0 through
                    // TryParse.
                    if (string.IsNullOrEmpty(command.args[1]) == false)
                    {
                        string filename = command.args[0];
                        int album = int.Parse(command.args[1]);
                        int no = 0;
                        int.TryParse(command.args[2], out no);

                        List<AlbumData> list;
                        if (albums.ContainsKey(album) == true) list = albums[album];
                        else
                        {
                            list = new List<AlbumData>();
                            albums.Add(album, list);
                        }
                        // Duplicates are detected by file name alone within an album, so the first
                        // occurrence's number wins. For example, "a" shown in album 1 with No=2
                        // and later No=5 is kept only as no 2.
                        if (list.Find(a => a.fileName == filename) == null) list.Add(new AlbumData() { no = no, fileName = filename });
                    }
                }
            }
            return true;
        }

        public override bool Save(VnmlPlayer _player, BinaryWriter _writer)
        {
            // Writes the name and then the layer. Load reads them in the same order.
            _writer.Write(currentEventName);
            _writer.Write(argSabun.value);
            return true;
        }

        public override bool Load(VnmlPlayer _player, BinaryReader _reader, int version)
        {
            currentEventName = _reader.ReadString();
            // Saves older than version 2 do not contain the layer int, so the argument's current
            // value is used instead.
            LoadTexture(_player, version >= 2 ? _reader.ReadInt32() : argSabun.value);

            return true;
        }

        public override bool SaveGlobal(VnmlPlayer _player, BinaryWriter _writer)
        {
            // Layout: album count; then for each album its key and entry count; then for each
            // entry its no, isOpen and fileName.
            _writer.Write(albums.Count);
            foreach(var v in albums)
            {
                _writer.Write(v.Key);
                _writer.Write(v.Value.Count);
                foreach(var c in v.Value)
                {
                    _writer.Write(c.no);
                    _writer.Write(c.isOpen);
                    _writer.Write(c.fileName);
                }
            }

            return true;
        }

        public override bool LoadGlobal(VnmlPlayer _player, BinaryReader _reader, int _version)
        {
            // Reads the layout SaveGlobal writes. Every record is read even when it matches
            // nothing, which keeps the stream aligned. Albums or entries missing from the current
            // catalogue are skipped, and an entry only matches on both no and file name.
            int count = _reader.ReadInt32();
            for(int i = 0; i < count; ++i)
            {
                int album = _reader.ReadInt32();
                int dataCount = _reader.ReadInt32();
                List<AlbumData> list = null;
                if (albums.ContainsKey(album) == true) list = albums[album];
                for (int j = 0; j < dataCount; ++j)
                {
                    int diff_no = _reader.ReadInt32();
                    bool diff_isOpen = _reader.ReadBoolean();
                    string filename = _reader.ReadString();
                    if(list != null)
                    {
                        AlbumData data = list.Find(a => a.no == diff_no && a.fileName == filename);
                        if (data != null) data.isOpen = diff_isOpen;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The sprite is assigned inside the ResourceLoad callback. Only the image chosen by _sabun
        /// is changed, so images set by earlier calls with other layers stay visible.
        /// </summary>
        private void LoadTexture(VnmlPlayer _player, int _sabun)
        {

            if (eventImage == null && eventImage2 == null && eventImage3 == null && eventImage4 == null) return;
            // An empty name blanks and hides all four images.
            if (string.IsNullOrEmpty(currentEventName) == true)
            {
                eventImage.material.mainTexture = null;
                eventImage.sprite = null;
                eventImage.gameObject.SetActive(false);

                eventImage2.material.mainTexture = null;
                eventImage2.sprite = null;
                eventImage2.gameObject.SetActive(false);

                eventImage3.material.mainTexture = null;
                eventImage3.sprite = null;
                eventImage3.gameObject.SetActive(false);

                eventImage4.material.mainTexture = null;
                eventImage4.sprite = null;
                eventImage4.gameObject.SetActive(false);
                return;
            }

            // For example, name "ev01" with _sabun 3 loads "EventCG/ev01" into eventImage3 and
            // activates it. _sabun 0 or 1 falls through to eventImage.
            _player.ResourceLoad<Sprite>("EventCG/" + currentEventName, (_sprite) =>
            {
                if (_sabun == 4)
                {
                    eventImage4.sprite = _sprite;
                    eventImage4.gameObject.SetActive(true);
                }
                else if(_sabun == 3)
                {
                    eventImage3.sprite = _sprite;
                    eventImage3.gameObject.SetActive(true);
                }
                else if (_sabun == 2)
                {
                    eventImage2.sprite = _sprite;
                    eventImage2.gameObject.SetActive(true);
                }
                else
                {
                    eventImage.sprite = _sprite;
                    eventImage.gameObject.SetActive(true);
                }
            });
        }
    }
}

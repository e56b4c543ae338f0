/*
 * Tracks recollection scenes for the "Memory" script command. Parse rejects a missing or repeated
 * No at parse time. LoadRuntimeScript rebuilds the list from the compiled commands and keeps a
 * reference to each command, so Invoke can find the marker being run by identity and unlock it.
 * The End form stops playback and calls onEndMemory. Open flags are saved globally and matched by
 * number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Vnml;

namespace RAT
{
    public class RatCommandMemory : VnmlCommand
    {
        public class MemoryData
        {
            /// <summary>
            /// Holds the compiled command itself, which Invoke compares by reference to find the
            /// reached marker.
            /// </summary>
            public VnmlRuntimeScript.Command command;
            public string title;
            public string thumbnail;
            public int no;
            public bool isOpen;
        }

        /// <summary>
        /// The End form stops the player only when this is set.
        /// </summary>
        public Action onEndMemory;
        public List<MemoryData> memories = new List<MemoryData>();
        private VnmlArg[] args;
        private VnmlArgTypeString argTitle = new VnmlArgTypeString();
        private VnmlArgTypeString argThumbnail = new VnmlArgTypeString();
        private VnmlArgTypeInt argNo = new VnmlArgTypeInt();
        private VnmlArgTypeKeyword argEnd = new VnmlArgTypeKeyword();

        public RatCommandMemory()
        {
            // The order fixes the indexes LoadRuntimeScript reads: [0] Title, [1] No, [2]
            // Thumbnail, [3] End.
            args = new VnmlArg[]
            {
                new VnmlArg("Title", argTitle, true),
                new VnmlArg("No", argNo, true),
                new VnmlArg("Thumbnail", argThumbnail, true),
                new VnmlArg("End", argEnd, true)
            };
        }

        public List<MemoryData> GetMemoryList()
        {
            // Returns a new list sorted by no, holding the same MemoryData objects.
            return memories.OrderBy(a => a.no).ToList();
        }

        public override string GetCommandName()
        {
            return "Memory";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            VnmlRuntimeScript.Command command = _player.currentCommand;
            if(argEnd.isOmit == true)
            {
                // Matching uses the currently executing command, so it only succeeds against
                // entries LoadRuntimeScript built from the same script object.
                MemoryData memoryData = memories.Find(a => a.command == command);
                if (memoryData != null)
                {
                    memoryData.isOpen = true;
                    RatAppManager.GetPlayer().WriteGlobalSaveData();
                }
            }
            else
            {
                if (onEndMemory != null)
                {
                    // The player is ended before the callback runs.
                    _player.End();
                    onEndMemory();
                }
            }
            return true;
        }

        public override bool ParseInitialize(VnmlParser _parser)
        {
            // Cleared so that the duplicate-number check applies per parse.
            memories.Clear();
            return base.ParseInitialize(_parser);
        }

        public override bool Parse(VnmlParser _parser)
        {
            if (argEnd.isOmit == true)
            {
                // Every non-End Memory needs a unique No. For example, a second No=3 is rejected
                // with an error.
                if (argNo.isOmit == true)
                {
                    _parser.LogError("RatCommandErrorMemoryNoCanNotOmitted");
                    return false;
                }

                if (memories.Find(a => a.no == argNo.value) != null)
                {
                    _parser.LogError("RatCommandErrorDuplicateMemoryNo", argNo.value);
                    return false;
                }

                // These entries carry only the number. LoadRuntimeScript later replaces the whole
                // list with full entries.
                MemoryData memData = new MemoryData();
                memData.no = argNo.value;
                memories.Add(memData);
            }

            return base.Parse(_parser);
        }

        public override bool LoadRuntimeScript(VnmlRuntimeScript _script)
        {
            memories = new List<MemoryData>();

            for (int i = 0; i < _script.commands.Count; ++i)
            {
                if (_script.commands[i].commandName.ToLower() == GetCommandName().ToLower())
                {
                    VnmlRuntimeScript.Command command = _script.commands[i];
                    // Non-End markers have an empty End argument. int.Parse throws if No is not a
                    // number.
                    if(string.IsNullOrEmpty(command.args[3]) == true)
                    {
                        MemoryData memoryData = new MemoryData();
                        memoryData.command = command;
                        memoryData.title = command.args[0];
                        memoryData.thumbnail = command.args[2];
                        memoryData.no = int.Parse(command.args[1]);
                        memories.Add(memoryData);

                    }
                }
            }

            return true;
        }

        public override bool SaveGlobal(VnmlPlayer _player, BinaryWriter _writer)
        {
            // Layout: count, then a (no, isOpen) pair for each memory.
            _writer.Write(memories.Count);
            foreach(var saveData  in memories)
            {
                _writer.Write(saveData.no);
                _writer.Write(saveData.isOpen);
            }
            return true;
        }

        public override bool LoadGlobal(VnmlPlayer _player, BinaryReader _reader, int _version)
        {
            int count = _reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                int diff_no = _reader.ReadInt32();
                bool diff_isOpen = _reader.ReadBoolean();
                // Matches by number only. Numbers missing from the current list are ignored, so
                // this must run after LoadRuntimeScript.
                MemoryData data = memories.Find(a => a.no == diff_no);
                if(data != null) data.isOpen = diff_isOpen;
            }
            return true;
        }
    }
}

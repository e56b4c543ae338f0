/*
 * Tracks which tutorials the player has read. LoadRuntimeScript scans the loaded script for
 * Tutorial commands that have an Id and no End, and keeps one TutorialData per command. Running
 * one of those commands marks it read, and running a Tutorial End ends play and calls
 * onEndTutorial. The read marks go through SaveGlobal and LoadGlobal, matched by id, so they
 * belong to the global save data rather than to Save and Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Vnml;

namespace RAT
{
    #region RatCommandTutorial
    /// <summary>
    /// "Tutorial" command: Id starts a tutorial (it is marked read), End ends it.
    /// The tutorial list comes from the runtime script; the read marks are global save data.
    /// </summary>
    public class RatCommandTutorial : VnmlCommand
    {
        /// <summary>a tutorial of the runtime script</summary>
        public class TutorialData
        {
            public string id;
            public VnmlRuntimeScript.Command command;
            public bool isRead;
        }

        /// <summary>called when a tutorial reaches its End (play ends then)</summary>
        public Action onEndTutorial;

        private List<TutorialData> tutorials = new List<TutorialData>();

        private VnmlArgTypeString argId = new VnmlArgTypeString();
        private VnmlArgTypeKeyword argEnd = new VnmlArgTypeKeyword();
        private VnmlArg[] args;

        public RatCommandTutorial()
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Id", argId, true),
                new VnmlArg("End", argEnd, true)
            };
        }

        /// <summary>
        /// get the tutorials of the runtime script.
        /// </summary>
        public List<TutorialData> GetTutorialList()
        {
            return tutorials;
        }

        public override string GetCommandName()
        {
            return "Tutorial";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            // A command without End is matched to its entry by the runtime command object, not by
            // id, so two Tutorial commands with the same Id are marked separately.
            if (argEnd.isOmit == true)
            {
                VnmlRuntimeScript.Command command = _player.currentCommand;
                TutorialData data = tutorials.Find(a => a.command == command);
                if (data != null)
                    data.isRead = true;
            }
            else if (onEndTutorial != null)
            {
                // End does nothing when no handler is set. With a handler, the player is ended
                // before the handler runs.
                _player.End();
                onEndTutorial();
            }
            return true;
        }

        public override bool LoadRuntimeScript(VnmlRuntimeScript _script)
        {
            tutorials = new List<TutorialData>();
            for (int i = 0; i < _script.commands.Count; ++i)
            {
                VnmlRuntimeScript.Command command = _script.commands[i];
                // Names are compared without case, so any casing of Tutorial in the script counts.
                if (command.commandName.ToLower() != GetCommandName().ToLower())
                    continue;
                // args[0] holds Id and args[1] holds End, in the order of the args array. Only
                // commands with an Id and without End become entries.
                if (string.IsNullOrEmpty(command.args[0]) || !string.IsNullOrEmpty(command.args[1]))
                    continue;

                tutorials.Add(new TutorialData() { id = command.args[0], command = command });
            }
            return true;
        }

        public override bool SaveGlobal(VnmlPlayer _player, BinaryWriter _writer)
        {
            _writer.Write(tutorials.Count);
            foreach (TutorialData data in tutorials)
            {
                _writer.Write(data.id);
                _writer.Write(data.isRead);
            }
            return true;
        }

        public override bool LoadGlobal(VnmlPlayer _player, BinaryReader _reader, int _version)
        {
            int count = _reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                string id = _reader.ReadString();
                bool isRead = _reader.ReadBoolean();
                // LoadGlobal only marks entries that LoadRuntimeScript has already built. Ids with
                // no matching tutorial are skipped, and with duplicate ids only the first entry
                // gets the mark.
                TutorialData data = tutorials.Find(a => a.id == id);
                if (data != null)
                    data.isRead = isRead;
            }
            return true;
        }
    }
    #endregion RatCommandTutorial
}

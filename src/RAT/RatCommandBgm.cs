/*
 * Loops background music on one AudioSource, either by name from the script (loaded from Bgm/
 * through the player) or as a clip handed straight to PlayBGM. currentBgmName is the only state
 * saved. Invoke, Reset and Load set it and then call UpdateAudio, which stops the music for an
 * empty name. PlayClip leaves a clip of the same name running when it is already playing, so
 * asking for the same BGM again does not restart it.
 */
using System.IO;
using UnityEngine;
using Vnml;

namespace RAT
{
    #region RatCommandBgm
    /// <summary>
    /// "Bgm" command: loops a BGM (Resources/Bgm/Name) or stops it.
    /// </summary>
    public class RatCommandBgm : VnmlCommand
    {
        private AudioSource audioBgm;

        /// <summary>name of the BGM the script plays (empty when none or another one plays)</summary>
        private string currentBgmName = string.Empty;

        private VnmlArgTypeString argName = new VnmlArgTypeString();
        private VnmlArgTypeKeyword argStop = new VnmlArgTypeKeyword();
        private VnmlArg[] args;

        public RatCommandBgm(AudioSource _audioBgm)
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Name", argName, true),
                new VnmlArg("Stop", argStop, true)
            };
            audioBgm = _audioBgm;
        }

        /// <summary>
        /// loop a BGM (it goes on when it plays already; null stops it).
        /// </summary>
        public void PlayBGM(AudioClip _clip)
        {
            // A clip from PlayBGM has no script name, so the name is cleared. A Load of a save
            // written after this reads an empty name and stops the music instead of restoring it.
            currentBgmName = string.Empty;
            PlayClip(_clip);
        }

        public override string GetCommandName()
        {
            return "Bgm";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            // Stop, or a missing Name, empties the name, which stops playback.
            if (argStop.isOmit == false || argName.isOmit == true)
                currentBgmName = string.Empty;
            else
                currentBgmName = argName.value;

            UpdateAudio(_player);
            return true;
        }

        public override void Reset(VnmlPlayer _player)
        {
            currentBgmName = string.Empty;
            if (audioBgm != null)
                UpdateAudio(_player);
        }

        public override bool Save(VnmlPlayer _player, BinaryWriter _writer)
        {
            _writer.Write(currentBgmName);
            return true;
        }

        public override bool Load(VnmlPlayer _player, BinaryReader _reader, int _version)
        {
            currentBgmName = _reader.ReadString();
            if (audioBgm != null)
                UpdateAudio(_player);
            return true;
        }

        private void UpdateAudio(VnmlPlayer _player)
        {
            if (string.IsNullOrEmpty(currentBgmName))
            {
                PlayClip(null);
                return;
            }

            string name = currentBgmName;
            _player.ResourceLoad<AudioClip>("Bgm/" + name, (AudioClip _clip) =>
            {
                // skip when another BGM was asked while loading
                if (name == currentBgmName)
                    PlayClip(_clip);
            });
        }

        private void PlayClip(AudioClip _clip)
        {
            if (_clip == null)
            {
                audioBgm.Stop();
                audioBgm.clip = null;
                return;
            }
            // Clips are compared by name, so calling again with a clip of the same name while it
            // plays keeps the current position instead of starting over.
            if (audioBgm.clip != null && audioBgm.clip.name == _clip.name && audioBgm.isPlaying)
                return;

            audioBgm.clip = _clip;
            audioBgm.loop = true;
            audioBgm.Play();
        }
    }
    #endregion RatCommandBgm
}

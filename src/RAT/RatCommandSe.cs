/*
 * Plays sound effects on two AudioSources: one-shot effects on audioSe and a single looping effect
 * on audioLoopSe, each clip loaded from Se/ through the player. Only the loop's name is kept and
 * saved, so a Load restarts the loop but not any one-shot that was playing. Stop, or a command
 * with no Name, silences both sources.
 */
using System.IO;
using UnityEngine;
using Vnml;

namespace RAT
{
    #region RatCommandSe
    /// <summary>
    /// "Se" command: plays a sound effect (Resources/Se/Name) once, or loops it (Loop), or stops
    /// the sound effects (Stop).
    /// </summary>
    public class RatCommandSe : VnmlCommand
    {
        private AudioSource audioSe;
        private AudioSource audioLoopSe;

        /// <summary>name of the looping sound effect (empty when none)</summary>
        private string currentLoopSeName = string.Empty;

        private VnmlArgTypeString argName = new VnmlArgTypeString();
        private VnmlArgTypeKeyword argLoop = new VnmlArgTypeKeyword();
        private VnmlArgTypeKeyword argStop = new VnmlArgTypeKeyword();
        private VnmlArg[] args;

        public RatCommandSe(AudioSource _audioSe, AudioSource _audioLoopSe)
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Name", argName, true),
                new VnmlArg("Loop", argLoop, true),
                new VnmlArg("Stop", argStop, true)
            };
            audioSe = _audioSe;
            audioLoopSe = _audioLoopSe;
        }

        public override string GetCommandName()
        {
            return "Se";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            // Stop wins over Name and Loop. StopLoop also clears currentLoopSeName.
            if (argStop.isOmit == false || argName.isOmit == true)
            {
                audioSe.Stop();
                StopLoop();
                return true;
            }

            string name = argName.value;
            // A new Loop replaces the old one. Setting the name first makes any load still pending
            // for the old name skip its result.
            if (argLoop.isOmit == false)
            {
                currentLoopSeName = name;
                PlayLoop(_player);
                return true;
            }

            _player.ResourceLoad<AudioClip>("Se/" + name, (AudioClip _clip) =>
            {
                // PlayOneShot lets several effects overlap on audioSe. A clip that fails to load
                // is skipped.
                if (_clip != null)
                    audioSe.PlayOneShot(_clip);
            });
            return true;
        }

        public override void Reset(VnmlPlayer _player)
        {
            if (audioSe != null)
                audioSe.Stop();
            if (audioLoopSe != null)
                StopLoop();
            // The name is cleared here as well, because StopLoop only runs when audioLoopSe
            // exists.
            currentLoopSeName = string.Empty;
        }

        public override bool Save(VnmlPlayer _player, BinaryWriter _writer)
        {
            _writer.Write(currentLoopSeName);
            return true;
        }

        public override bool Load(VnmlPlayer _player, BinaryReader _reader, int _version)
        {
            currentLoopSeName = _reader.ReadString();
            // Without a loop source, the name that was read is kept but nothing is played.
            if (audioLoopSe == null)
                return true;

            if (string.IsNullOrEmpty(currentLoopSeName))
                StopLoop();
            else
                PlayLoop(_player);
            return true;
        }

        private void PlayLoop(VnmlPlayer _player)
        {
            string name = currentLoopSeName;
            _player.ResourceLoad<AudioClip>("Se/" + name, (AudioClip _clip) =>
            {
                // skip when it was stopped or changed while loading
                if (name != currentLoopSeName)
                    return;

                audioLoopSe.clip = _clip;
                audioLoopSe.loop = true;
                // The loop's volume is copied from audioSe when the loop starts.
                audioLoopSe.volume = audioSe.volume;
                audioLoopSe.Play();
            });
        }

        private void StopLoop()
        {
            currentLoopSeName = string.Empty;
            audioLoopSe.Stop();
            audioLoopSe.clip = null;
        }
    }
    #endregion RatCommandSe
}

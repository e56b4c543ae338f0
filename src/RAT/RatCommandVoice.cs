/*
 * Registers the script command "Voice", whose single "Name" argument names a clip under "Voice/".
 * Invoke stops the current voice, asks the player to load that clip, and plays it in the callback;
 * Reset stops it.
 */
using UnityEngine;
using Vnml;

namespace RAT
{
    #region RatCommandVoice
    /// <summary>
    /// "Voice" command: plays a voice (Resources/Voice/Name). RatPlayer waits for it (voice wait)
    /// and stops it at a page break.
    /// </summary>
    public class RatCommandVoice : VnmlCommand
    {
        private AudioSource audioVoice;

        private VnmlArgTypeString argName = new VnmlArgTypeString();
        private VnmlArg[] args;

        public RatCommandVoice(AudioSource _audioVoice)
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Name", argName, false)
            };
            audioVoice = _audioVoice;
        }

        public override string GetCommandName()
        {
            return "Voice";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            // Stop before loading, so that a clip that fails to load leaves silence rather than
            // the previous voice.
            audioVoice.Stop();
            _player.ResourceLoad<AudioClip>("Voice/" + argName.value, (AudioClip _clip) =>
            {
                // A missing clip plays nothing, yet Invoke has already returned true, so the
                // script continues.
                if (_clip == null)
                    return;

                audioVoice.clip = _clip;
                audioVoice.Play();
            });
            return true;
        }

        public override void Reset(VnmlPlayer _player)
        {
            // The null check lets Reset run when no AudioSource was given.
            if (audioVoice != null)
                audioVoice.Stop();
        }
    }
    #endregion RatCommandVoice
}

/*
 * Tints a full-screen image and fades its alpha for the "Fade" script command. Invoke builds start
 * and end colours from the image's current colour plus any given R/G/B values, and kills any
 * running animation. It then either snaps to the end colour or starts a per-frame task that blends
 * the colour while the player waits out the scaled duration. Save/Load store the colour and
 * whether the image is active.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Vnml;

namespace RAT
{
    public class RatCommandFade : VnmlCommand
    {
        /// <summary>
        /// Multiplies Duration only on the animated path. A scale of zero or below makes
        /// ScreenAnimation snap to the end colour.
        /// </summary>
        public float effectSpeedScale = 1f;

        private Image screenImage;
        private VnmlTask screenAnimTask;

        private VnmlArgTypeByte argR = new VnmlArgTypeByte();
        private VnmlArgTypeByte argG = new VnmlArgTypeByte();
        private VnmlArgTypeByte argB = new VnmlArgTypeByte();
        private VnmlArgTypeFloat argDuration = new VnmlArgTypeFloat();
        private VnmlArgTypeKeyword argFadeOut = new VnmlArgTypeKeyword();
        private VnmlArgTypeKeyword argFadeIn = new VnmlArgTypeKeyword();
        private VnmlArg[] args;

        public RatCommandFade(Image _screenImage)
        {
            args = new VnmlArg[]
            {
                new VnmlArg("R", argR, true),
                new VnmlArg("G", argG, true),
                new VnmlArg("B", argB, true),
                new VnmlArg("Duration", argDuration, true),
                new VnmlArg("FadeOut", argFadeOut, true),
                new VnmlArg("FadeIn", argFadeIn, true)
            };
            screenImage = _screenImage;
            // The screen starts hidden and opaque black.
            if (screenImage != null)
            {
                screenImage.gameObject.SetActive(false);
                screenImage.color = Color.black;
            }
        }

        public override string GetCommandName()
        {
            return "Fade";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        /// <summary>
        /// Restores black but leaves the image's active state as it is.
        /// </summary>
        public override void Reset(VnmlPlayer _player)
        {
            if (screenImage != null)
                screenImage.color = Color.black;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            // Starting from the current colour lets omitted channels and the alpha carry over.
            // With neither FadeOut nor FadeIn, start and end are the same colour.
            Color32 start_color = screenImage.color;
            if (argR.isOmit == false) start_color.r = argR.value;
            if (argG.isOmit == false) start_color.g = argG.value;
            if (argB.isOmit == false) start_color.b = argB.value;
            Color32 end_color = start_color;

            // FadeOut wins if both keywords are given. For example, FadeOut R=255 from black goes
            // from (255,0,0,0) to (255,0,0,255): the screen becomes opaque red.
            if (argFadeOut.isOmit == false)
            {
                start_color.a = 0;
                end_color.a = 255;
            }
            else if (argFadeIn.isOmit == false)
            {
                start_color.a = 255;
                end_color.a = 0;
            }

            // The old task is stopped so two tasks never write the colour at once.
            if (screenAnimTask != null)
            {
                screenAnimTask.Kill();
                screenAnimTask = null;
            }
            // A zero or negative Duration snaps to the end colour, and the image stays active only
            // if the end alpha is above zero.
            if (argDuration.value <= 0)
            {
                screenImage.color = end_color;
                screenImage.gameObject.SetActive(end_color.a > 0);
            }
            else
            {
                ScreenAnimation(_player, start_color, end_color, argDuration.value * effectSpeedScale);
            }

            return true;
        }

        private void ScreenAnimation(VnmlPlayer _player, Color32 _from, Color32 _to, float _duration)
        {
            if (_duration <= 0f)
            {
                screenImage.color = _to;
                screenImage.gameObject.SetActive(_to.a != 0);
                return;
            }
            // The player waits for the whole duration, so the script does not advance during the
            // fade.
            _player.Wait(_duration);

            float elapsed_time = 0f;
            screenAnimTask = _player.CreateTask((_task, _deltaTime) =>
            {
                elapsed_time += _deltaTime;
                float t = elapsed_time / _duration;
                // If the player's wait ends early, the fade jumps to its end. Otherwise, with a
                // 2-second duration, t is 0.25 after 0.5 seconds.
                if (_player.waitTime <= 0f) t = 1f;
                if (t > 1f) t = 1f;
                screenImage.color = Color.Lerp(_from, _to, t);
                screenImage.gameObject.SetActive(true);

                // A fade to transparent deactivates the image at the end. The task then clears the
                // field and kills itself.
                if (t >= 1f)
                {
                    if (_to.a == 0)
                        screenImage.gameObject.SetActive(false);
                    screenAnimTask = null;
                    _task.Kill();
                }
            });
        }

        /// <summary>
        /// Writes r, g, b, a and then the active flag, which Load reads in the same order. A fade
        /// in progress is saved at its current colour.
        /// </summary>
        public override bool Save(VnmlPlayer _player, BinaryWriter _writer)
        {
           Color32 color = screenImage.color;
            _writer.Write(color.r);
            _writer.Write(color.g);
            _writer.Write(color.b);
            _writer.Write(color.a);
            _writer.Write(screenImage.gameObject.activeSelf);
            return true;
        }

        public override bool Load(VnmlPlayer _player, BinaryReader _reader, int version)
        {
            Color32 color = Color.black;
            color.r = _reader.ReadByte();
            color.g = _reader.ReadByte();
            color.b = _reader.ReadByte();
            color.a = _reader.ReadByte();
            screenImage.gameObject.SetActive(_reader.ReadBoolean());
            screenImage.color = color;
            return true;
        }
    }
}

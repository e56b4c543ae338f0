/*
 * Drives a RatTutorialGuide highlight for the "Focus" script command. The target is either a
 * GameObject found by Path or a plain rectangle. UI objects with a RectTransform are handed to the
 * guide directly. Other objects are projected to a screen point through the main camera and paired
 * with an offset area. Hide ends the highlight, and ClickWait pauses the player until the guide's
 * touch callback resumes it. isShow, focusArea and focusObjPath are saved so Load can rebuild the
 * same highlight.
 */
using System.IO;
using UnityEngine;
using Vnml;

namespace RAT
{
    public class RatCommandFocus : VnmlCommand
    {
        private VnmlArg[] args;

        private RatTutorialGuide guide;

        private VnmlArgTypeString argPath = new VnmlArgTypeString();
        private VnmlArgTypeFloat argX = new VnmlArgTypeFloat();
        private VnmlArgTypeFloat argY = new VnmlArgTypeFloat();
        private VnmlArgTypeFloat argW = new VnmlArgTypeFloat();
        private VnmlArgTypeFloat argH = new VnmlArgTypeFloat();
        private VnmlArgTypeKeyword argShow = new VnmlArgTypeKeyword();
        private VnmlArgTypeKeyword argHide = new VnmlArgTypeKeyword();
        private VnmlArgTypeKeyword argClickWait = new VnmlArgTypeKeyword();

        /// <summary>
        /// These fields persist between invocations and are what Save writes.
        /// </summary>
        private bool isShow = false;
        private Rect focusArea = Rect.zero;
        private string focusObjPath = string.Empty;

        public RatCommandFocus(RatTutorialGuide _guide)
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Path", argPath, true),
                new VnmlArg("X", argX, true),
                new VnmlArg("Y", argY, true),
                new VnmlArg("W", argW, true),
                new VnmlArg("H", argH, true),
                new VnmlArg("Show", argShow, true),
                new VnmlArg("Hide", argHide, true),
                new VnmlArg("ClickWait", argClickWait, true)
            };

            guide = _guide;
        }

        public override string GetCommandName()
        {
            return "Focus";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            if (argPath.isOmit == false)
            {
                focusObjPath = argPath.value;
                // If the object is not found, an error is logged and the command fails.
                GameObject obj = GameObject.Find(focusObjPath);
                if (obj == null)
                {
                    VnmlLocale.LogError("RatCommandErrorObjectNotFound", argPath.value);
                    return false;
                }
                
                // Without Show, the path is only recorded, and Load uses it if a highlight is
                // already showing.
                if (argShow.isOmit == false)
                {
                    isShow = true;
                    if(obj.GetComponent<RectTransform>() != null)
                    {
                        guide.FocusStart(obj);
                    }
                    else
                    {
                        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, obj.transform.position);
                        // For non-UI objects the area is reset, then X/Y act as an offset and W/H
                        // as a size around the screen point. For example, X=10 W=100 gives (10, 0,
                        // 100, 0).
                        focusArea.x = 0f;
                        focusArea.y = 0f;
                        focusArea.width = 0f;
                        focusArea.height = 0f;
                        
                        if (argX.isOmit == false) focusArea.x += argX.value;
                        if (argY.isOmit == false) focusArea.y += argY.value;
                        if (argW.isOmit == false) focusArea.width = argW.value;
                        if (argH.isOmit == false) focusArea.height = argH.value;
                        if (argShow.isOmit == false)
                        {
                            isShow = true;
                            guide.FocusStartScreen(screenPos, focusArea);
                        }
                    }
                }
            }
            else
            {
                // Each given value overwrites only its own field, so omitted ones keep earlier
                // values. For example, W=200 from a previous call stays when only X is given.
                focusObjPath = string.Empty;
                if (argX.isOmit == false) focusArea.x = argX.value;
                if (argY.isOmit == false) focusArea.y = argY.value;
                if (argW.isOmit == false) focusArea.width = argW.value;
                if (argH.isOmit == false) focusArea.height = argH.value;
                if (argShow.isOmit == false)
                {
                    isShow = true;
                    guide.FocusStart(focusArea);
                }
            }

            // Hide is handled after Show, so a call with both ends up showing nothing.
            if (argHide.isOmit == false)
            {
                isShow = false;
                guide.FocusEnd();
            }

            // A click wait happens only while a highlight is showing. The player stays paused
            // until the guide's callback unpauses it.
            if (argClickWait.isOmit == false && isShow == true)
            {
                _player.Pause(true);
                guide.TouchWait(() =>
                {
                    _player.Pause(false);
                });
            }

            return true;
        }

        /// <summary>
        /// Ends any highlight and clears every stored value.
        /// </summary>
        public override void Reset(VnmlPlayer _player)
        {
            guide.FocusEnd();
            isShow = false;
            focusObjPath = string.Empty;
            focusArea = Rect.zero;
        }

        public override bool Save(VnmlPlayer _player, BinaryWriter _writer)
        {
            // Field order must match Load.
            _writer.Write(isShow);
            _writer.Write(focusArea.x);
            _writer.Write(focusArea.y);
            _writer.Write(focusArea.width);
            _writer.Write(focusArea.height);
            _writer.Write(focusObjPath);
            return true;
        }

        public override bool Load(VnmlPlayer _player, BinaryReader _reader, int version)
        {
            isShow = _reader.ReadBoolean();
            focusArea.x = _reader.ReadSingle();
            focusArea.y = _reader.ReadSingle();
            focusArea.width = _reader.ReadSingle();
            focusArea.height = _reader.ReadSingle();
            focusObjPath = _reader.ReadString();

            // Rebuilds the highlight the same way Invoke does. For non-UI objects the screen point
            // is recomputed from the camera at load time. A missing object logs an error and fails
            // after all fields have been read.
            if (isShow == true)
            {
                if (string.IsNullOrEmpty(focusObjPath) == false)
                {
                    GameObject obj = GameObject.Find(focusObjPath);
                    if (obj == null)
                    {
                        VnmlLocale.LogError("RatCommandErrorObjectNotFound", focusObjPath);
                        return false;
                    }

                    if (obj.GetComponent<RectTransform>() != null)
                        guide.FocusStart(obj);
                    else
                        guide.FocusStartScreen(RectTransformUtility.WorldToScreenPoint(Camera.main, obj.transform.position), focusArea);
                }
                else
                {
                    guide.FocusStart(focusArea);
                }
            }
            else
            {
                guide.FocusEnd();
            }
            return true;
        }
    }
}

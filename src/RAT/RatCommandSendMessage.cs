/*
 * Finds a scene object by path and calls a named method on it through GameObject.SendMessage with
 * no argument. The method name comes straight from the script.
 */
using UnityEngine;
using Vnml;

namespace RAT
{
    #region RatCommandSendMessage
    /// <summary>
    /// "SendMessage" command: calls a method on the object found by its path (GameObject.SendMessage).
    /// </summary>
    public class RatCommandSendMessage : VnmlCommand
    {
        private VnmlArgTypeString argTarget = new VnmlArgTypeString();
        private VnmlArgTypeString argMethod = new VnmlArgTypeString();
        private VnmlArg[] args;

        public RatCommandSendMessage()
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Target", argTarget, false),
                new VnmlArg("Method", argMethod, false)
            };
        }

        public override string GetCommandName()
        {
            return "SendMessage";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            GameObject obj = GameObject.Find(argTarget.value);
            // A missing object logs the not-found message and returns false. SendMessage runs the
            // method on each component of the found object that has it.
            if (obj == null)
            {
                VnmlLocale.LogError("RatCommandErrorObjectNotFound", argTarget.value);
                return false;
            }

            obj.SendMessage(argMethod.value);
            return true;
        }
    }
    #endregion RatCommandSendMessage
}

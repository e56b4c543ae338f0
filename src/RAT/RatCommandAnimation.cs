/*
 * Looks up a scene object by path with GameObject.Find and jumps its Animator to a named state.
 * GetCommandArgs hands the two argument holders to the player, which fills argTarget and argState
 * before it calls Invoke.
 */
using UnityEngine;
using Vnml;

namespace RAT
{
    #region RatCommandAnimation
    /// <summary>
    /// "Animation" command: plays a state on the Animator of the object found by its path.
    /// </summary>
    public class RatCommandAnimation : VnmlCommand
    {
        private VnmlArgTypeString argTarget = new VnmlArgTypeString();
        private VnmlArgTypeString argState = new VnmlArgTypeString();
        private VnmlArg[] args;

        public RatCommandAnimation()
        {
            args = new VnmlArg[]
            {
                new VnmlArg("Target", argTarget, false),
                new VnmlArg("State", argState, false)
            };
        }

        public override string GetCommandName()
        {
            return "Animation";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            GameObject obj = GameObject.Find(argTarget.value);
            Animator animator = obj != null ? obj.GetComponent<Animator>() : null;
            // A missing object and an object without an Animator both end up here and log the same
            // not-found message. Returning false reports the failure to the player.
            if (animator == null)
            {
                VnmlLocale.LogError("RatCommandErrorObjectNotFound", argTarget.value);
                return false;
            }

            animator.Play(argState.value);
            return true;
        }
    }
    #endregion RatCommandAnimation
}

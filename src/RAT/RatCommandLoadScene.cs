/*
 * Switches to another scene for the "LoadScene" script command by passing SceneName to Unity's
 * SceneManager.LoadScene, which in its default single mode replaces the loaded scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Vnml;

namespace RAT
{
    public class RatCommandLoadScene : VnmlCommand
    {
        private VnmlArg[] args;
        private VnmlArgTypeString argSceneName = new VnmlArgTypeString();

        public RatCommandLoadScene()
        {
            args = new VnmlArg[]
            {
                new VnmlArg("SceneName", argSceneName, false)
            };
        }

        public override string GetCommandName()
        {
            return "LoadScene";
        }

        public override VnmlArg[] GetCommandArgs()
        {
            return args;
        }

        public override bool Invoke(VnmlPlayer _player)
        {
            // Returns true right after requesting the load.
            SceneManager.LoadScene(argSceneName.value);
            return true;
        }
    }
}

/*
 * ScriptableObject base with no-op virtual hooks that receive the engine or a command, so
 * subclasses override only what they need.
 */
using UnityEngine;
using Vnml;

namespace RAT {
    public class RatPlugin : ScriptableObject {
        public virtual void OnRegisterCommandOnBuild(VnmlEngine _vnmlEngine) { }
        public virtual void OnRegisterCommandOnRuntime(VnmlEngine _vnmlEngine) { }
        /// <summary>
        /// Returns an empty string unless overridden.
        /// </summary>
        public virtual string OnGetSavePath() { return string.Empty; }
        public virtual void OnCreateDummyFile(VnmlRuntimeScript.Command _command) { }
    }
}

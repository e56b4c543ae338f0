using UnityEngine;

namespace RAT
{
    #region RatSceneSetting
    /// <summary>
    /// rat scene setting class: one per scene loaded through RatAppManager.LoadScene.
    /// Get() returns null before Awake or after destruction.
    /// </summary>
    public class RatSceneSetting : MonoBehaviour
    {
        /// <summary>player character (an object of the scene, or a prefab that is instantiated)</summary>
        public GameObject playerCharacter;

        /// <summary>camera following the player character</summary>
        public RatCameraBase playerCamera;

        private static RatSceneSetting instance = null;

        /// <summary>
        /// get this scene's setting.
        /// </summary>
        public static RatSceneSetting Get()
        {
            return instance;
        }

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
    #endregion RatSceneSetting
}

using UnityEngine;

namespace RAT
{
    #region RatTpsCamera
    /// <summary>
    /// rat third person camera class: keeps its offset from RatSceneSetting's player character
    /// and keeps its own rotation.
    /// </summary>
    public class RatTpsCamera : RatCameraBase
    {
        /// <summary>position of the camera relative to the player character</summary>
        public Vector3 offset = new Vector3(0f, 3f, -6f);

        public override void Reset(float _rate)
        {
            RatSceneSetting setting = RatSceneSetting.Get();
            if (setting == null || setting.playerCharacter == null)
                return;

            Vector3 goal = setting.playerCharacter.transform.position + offset;
            transform.position = Vector3.Lerp(transform.position, goal, Mathf.Clamp01(_rate));
        }

        void Update()
        {
            Reset(1f);
        }
    }
    #endregion RatTpsCamera
}

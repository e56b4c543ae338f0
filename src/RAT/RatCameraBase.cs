using UnityEngine;

namespace RAT
{
    #region RatCameraBase
    /// <summary>
    /// rat camera base class.
    /// </summary>
    public abstract class RatCameraBase : MonoBehaviour
    {
        /// <summary>
        /// move the camera to its place behind the player character.
        /// </summary>
        /// <param name="_rate">how far to move now (0..1); 1 puts it there at once</param>
        public abstract void Reset(float _rate);
    }
    #endregion RatCameraBase
}

using UnityEngine;

namespace RAT
{
    #region RatStartPoint
    /// <summary>
    /// rat start point class: the player character starts here when a scene is loaded with this id.
    /// </summary>
    public class RatStartPoint : MonoBehaviour
    {
        /// <summary>start point id</summary>
        public int startPointId;
    }
    #endregion RatStartPoint
}

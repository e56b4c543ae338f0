using UnityEngine;

namespace RAT
{
    #region RatTriggerSource
    /// <summary>
    /// rat trigger source class: put on the player character; triggers react to it while active.
    /// </summary>
    public class RatTriggerSource : MonoBehaviour
    {
        /// <summary>true when triggers react to this object</summary>
        public bool isTriggerActive = true;
    }
    #endregion RatTriggerSource
}

/*
 * Turns a trigger collider into a per-scene unlock switch. When an object with an active
 * RatTriggerSource enters, it updates an integer flag in the VNML flag command and shows or hides
 * the listed objects to match. The flag name combines the active scene's build index with flagId,
 * so scene 3 with flagId 1 uses "__UnlockId3_1__". A set enabledFlagName must be non-zero for the
 * trigger to act.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Vnml;

namespace RAT
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Collider))]
    [AddComponentMenu("RAT/RatUnlockTrigger")]
    public class RatUnlockTrigger : MonoBehaviour
    {
        public int flagId = 1;
        public bool repeat;
        public GameObject[] hideObjects;
        public GameObject[] showObjects;
        public string enabledFlagName;

        private const string UnlockFlagName = "__UnlockId{0}_{1}__";
        public string GetFlagName()
        {
            int scene = SceneManager.GetActiveScene().buildIndex;
            return string.Format(UnlockFlagName, scene, flagId);
        }

        private void Awake()
        {
            // Runs only in play mode, because ExecuteInEditMode also calls Awake in the editor.
            if ( Application.isPlaying ) UpdateLockObjects();
        }

        private void OnTriggerEnter(Collider collider)
        {
            RatTriggerSource source = collider.GetComponent<RatTriggerSource>();
            if ( source == null || !source.isTriggerActive ) return;

            VnmlCmdFlag cmdFlag = RatAppManager.GetPlayer().GetCommand<VnmlCmdFlag>();
            if ( !string.IsNullOrEmpty(enabledFlagName) && cmdFlag.GetValue(enabledFlagName) == 0 ) return;

            int flag = cmdFlag.GetValue(GetFlagName());
            // A flag of 0 becomes 1. A set flag returns to 0 only when repeat is true; otherwise
            // re-entering just reapplies visibility.
            if ( flag == 0 ) flag = 1; else if ( repeat ) flag = 0;
            cmdFlag.SetValue(GetFlagName(), flag);
            UpdateLockObjects();
        }

        private void UpdateLockObjects()
        {
            VnmlCmdFlag cmdFlag = RatAppManager.GetPlayer().GetCommand<VnmlCmdFlag>();
            int flag = cmdFlag.GetValue(GetFlagName());
            foreach ( GameObject hideObject in hideObjects ) { if ( hideObject != null ) hideObject.SetActive(flag == 0); }
            foreach ( GameObject showObject in showObjects ) { if ( showObject != null ) showObject.SetActive(flag != 0); }
        }
    }
}

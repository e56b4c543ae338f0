using UnityEngine;
using UnityEngine.SceneManagement;
using Vnml;

namespace RAT
{
    #region RatSavePoint
    /// <summary>
    /// rat save point class: a start point with a trigger collider. When the player character
    /// enters it, the scene and this point are recorded in flags and the save menu opens; a
    /// loaded save returns to them through LoadSaveScene.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    [AddComponentMenu("RAT/RatSavePoint")]
    public class RatSavePoint : RatStartPoint
    {
        /// <summary>flag of the recorded scene: its build index + 1 (0 = none)</summary>
        private const string SaveSceneFlagName = "__SaveScene__";

        /// <summary>flag of the recorded start point id</summary>
        private const string SavePointFlagName = "__SavePoint__";

        /// <summary>
        /// load the scene recorded in the loaded local save data, at its point.
        /// </summary>
        /// <returns>true when a scene was recorded (and its loading started)</returns>
        public static bool LoadSaveScene()
        {
            RatPlayer ratPlayer = RatAppManager.GetPlayer();
            if (ratPlayer == null)
                return false;

            VnmlCmdFlag cmdFlag = ratPlayer.GetCommand<VnmlCmdFlag>();
            if (cmdFlag == null)
                return false;

            int scene = cmdFlag.GetValue(SaveSceneFlagName);
            if (scene <= 0)
                return false;

            RatAppManager.LoadScene(scene - 1, cmdFlag.GetValue(SavePointFlagName));
            return true;
        }

        private void OnTriggerEnter(Collider _collider)
        {
            RatTriggerSource source = _collider.GetComponent<RatTriggerSource>();
            if (source == null || !source.isTriggerActive)
                return;

            VnmlCmdFlag cmdFlag = RatAppManager.GetPlayer().GetCommand<VnmlCmdFlag>();
            cmdFlag.SetValue(SaveSceneFlagName, SceneManager.GetActiveScene().buildIndex + 1);
            cmdFlag.SetValue(SavePointFlagName, startPointId);
            RatAppManager.instance.OpenSaveMenu();
        }
    }
    #endregion RatSavePoint
}

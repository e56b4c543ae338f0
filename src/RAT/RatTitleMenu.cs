/*
 * Sets up the title screen each time StartTitleMenu runs: shows the album button according to the
 * album count, plays the title music and switches on the stage buttons whose unlock flag the
 * player holds. Each button handler forwards to one method on the app manager, either starting a
 * stage or opening the load, album, memory or option menu. The flags here only switch buttons on,
 * so a button whose flag is false keeps whatever state it already had.
 */
using SystemAlias = global::System;
using Vnml;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

namespace RAT
{
    public class RatTitleMenu : MonoBehaviour
    {
        [SerializeField]
        private GameObject albumButton;
        [SerializeField]
        private GameObject memoryButton;
        [SerializeField]
        private GameObject stage002Button;
        [SerializeField]
        private GameObject stage003Button;
        [SerializeField]
        private GameObject stage004Button;
        [SerializeField]
        private GameObject stage005Button;
        [SerializeField]
        private GameObject stage006Button;
        [SerializeField]
        private GameObject stage007Button;
        [SerializeField]
        private GameObject stage008Button;
        [SerializeField]
        private GameObject stage009Button;
        [SerializeField]
        private GameObject stage010Button;
        [SerializeField]
        private GameObject stage011Button;
        [SerializeField]
        private GameObject stage012Button;
        [SerializeField]
        private GameObject stage013Button;
        [SerializeField]
        private GameObject stage014Button;
        [SerializeField]
        private GameObject stage015Button;

        /// <summary>
        /// Public flag reset to false on every StartTitleMenu call.
        /// </summary>
        public bool novelFlag;

        public void StartTitleMenu()
        {
            var player = RatAppManager.GetPlayer();
            var album = player.GetCommand<RatCommandEventCG>();
            if (album != null && albumButton != null)
            {
                // Shown only with at least one album entry; the step is skipped entirely when the
                // command or the button is missing.
                albumButton.SetActive(album.albums.Count > 0);
            }

            // Title music plays only when the script names one and a BGM command exists.
            if (player.runtimeScript.titleBgm != null)
            {
                var bgm = player.GetCommand<RatCommandBgm>();
                if (bgm != null)
                {
                    bgm.PlayBGM(player.runtimeScript.titleBgm);
                }
            }

            // Each clear flag unlocks the following stage: stageClear001 shows stage 002, and so
            // on up to stageClear006 showing stage 007.
            if (player.stageClear001)
            {
                stage002Button.SetActive(true);
            }
            if (player.stageClear002)
            {
                stage003Button.SetActive(true);
            }
            if (player.stageClear003)
            {
                stage004Button.SetActive(true);
            }
            if (player.stageClear004)
            {
                stage005Button.SetActive(true);
            }
            if (player.stageClear005)
            {
                stage006Button.SetActive(true);
            }
            if (player.stageClear006)
            {
                stage007Button.SetActive(true);
            }
            // Stage 013 is unlocked by orduArisia rather than by a clear flag.
            if (player.orduArisia)
            {
                stage013Button.SetActive(true);
            }

            novelFlag = false;

            gameObject.SetActive(true);
        }

        public void EndTitleMenu()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Starts through InitialStart, while OnStart001 goes through Start001.
        /// </summary>
        public void OnStart()
        {
            RatAppManager.instance.InitialStart();
        }
        public void OnStart001()
        {
            RatAppManager.instance.Start001();
        }

        /// <summary>
        /// OnStart002 to OnStart015 each call the matching numbered start method on the app
        /// manager.
        /// </summary>
        public void OnStart002()
        {
            RatAppManager.instance.Start002();
        }

        public void OnStart003()
        {
            RatAppManager.instance.Start003();
        }

        public void OnStart004()
        {
            RatAppManager.instance.Start004();
        }
        public void OnStart005()
        {
            RatAppManager.instance.Start005();
        }

        public void OnStart006()
        {
            RatAppManager.instance.Start006();
        }

        public void OnStart007()
        {
            RatAppManager.instance.Start007();
        }

        public void OnStart008()
        {
            RatAppManager.instance.Start008();
        }

        public void OnStart009()
        {
            RatAppManager.instance.Start009();
        }

        public void OnStart010()
        {
            RatAppManager.instance.Start010();
        }

        public void OnStart011()
        {
            RatAppManager.instance.Start011();
        }

        public void OnStart012()
        {
            RatAppManager.instance.Start012();
        }

        public void OnStart013()
        {
            RatAppManager.instance.Start013();
        }

        public void OnStart014()
        {
            RatAppManager.instance.Start014();
        }

        public void OnStart015()
        {
            RatAppManager.instance.Start015();
        }

        public void OnLoad()
        {
            RatAppManager.instance.OpenLoadMenu();
        }

        public void OnAlbum()
        {
            RatAppManager.instance.OpenAlbumMenu();
        }

        public void OnMemory()
        {
            RatAppManager.instance.OpenMemoryMenu();
        }

        public void OnOption()
        {
            RatAppManager.instance.OpenOptionMenu();
        }

        /// <summary>
        /// Application.Quit has no effect when running inside the Unity editor.
        /// </summary>
        public void OnEnd()
        {
            Application.Quit();
        }
    }


}

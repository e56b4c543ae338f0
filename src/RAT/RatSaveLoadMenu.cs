/*
 * Runs a paged save and load screen over a fixed ten pages, each slot view showing the thumbnail
 * file stored for its slot. A snapshot is first captured to a temporary file with
 * CreateSaveThumbnailScreenShot; saving copies it into the slot's thumbnail and writes the slot's
 * data file, and loading reads that file and hands the bytes to the app manager. The same slot
 * views serve both modes, and menuType decides at click time which action runs.
 */
using SystemAlias = global::System;
using Vnml;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RAT
{
    public class RatSaveLoadMenu : MonoBehaviour
    {
        [SerializeField]
        private Text textPage;
        [SerializeField]
        private List<RatSaveLoadMenuItemView> saveSlots;

        public enum MenuType
        {
            Save,
            Load,
        }
        private MenuType menuType;

        /// <summary>
        /// Page count is fixed; with 6 slot views the ten pages cover slots 0 to 59.
        /// </summary>
        public const int PAGE_MAX = 10;
        /// <summary>
        /// Slot id used for the temporary screenshot, giving save9999.png beside the slot
        /// thumbnails.
        /// </summary>
        public const int TEMP_ID = 9999;

        /// <summary>
        /// Must have run, and its file must exist, before Save, because Save copies this file and
        /// File.Copy throws when the source is missing.
        /// </summary>
        public static void CreateSaveThumbnailScreenShot()
        {
            ScreenCapture.CaptureScreenshot(GetScreenShotFileName());
        }

        public void StartSaveMenu()
        {
            menuType = MenuType.Save;
            // Global data is written each time either menu opens, and the menu always starts on
            // page 1.
            RatAppManager.GetPlayer().WriteGlobalSaveData();
            pageNow = 1;
            UpdateView();
            gameObject.SetActive(true);
        }
        public void StartLoadMenu()
        {
            menuType = MenuType.Load;
            RatAppManager.GetPlayer().WriteGlobalSaveData();
            pageNow = 1;
            UpdateView();
            gameObject.SetActive(true);
        }

        public void EndSaveLoadMenu()
        {
            gameObject.SetActive(false);
        }

        private static string GetThumbnailImageName(int _slotIndex)
        {
            // Pads to four digits, so slot 7 maps to save0007.png inside the player's save folder.
            return Path.Combine(RatAppManager.GetPlayer().GetSavePath(), string.Format("save{0:0000}.png", _slotIndex));
        }

        private static string GetSaveFileName(int _slotIndex)
        {
            // Gives only the bare name, e.g. save0007.dat; the player's save and read methods
            // receive it as is.
            return string.Format("save{0:0000}.dat", _slotIndex);
        }

        private static string GetScreenShotFileName()
        {
            return GetThumbnailImageName(TEMP_ID);
        }

        private int pageNow;

        private void UpdateView()
        {
            textPage.text = string.Format("{0}/{1}", pageNow, PAGE_MAX);
            // Page 2 with 6 views starts at slot 6, so views 0 to 5 show slots 6 to 11.
            var startIndex = saveSlots.Count * (pageNow - 1);
            for(int i=0; i < saveSlots.Count; ++i)
            {
                BuildSaveSlotView(i, startIndex + i);
            }
        }

        private void BuildSaveSlotView(int _viewIndex, int _slotIndex)
        {
            saveSlots[_viewIndex].BuildView(GetThumbnailImageName(_slotIndex),
                () =>{
                    // menuType is read when the click happens, not when the view is built.
                    switch (menuType)
                    {
                        case MenuType.Save:
                            SaveWithCheck(_viewIndex, _slotIndex);
                            break;
                        case MenuType.Load:
                            Load(_slotIndex);
                            break;
                    }
                });
        }

        private void SaveWithCheck(int _viewIndex, int _slotIndex)
        {
            // A slot counts as taken only when its thumbnail file exists, as recorded by the last
            // BuildView.
            if (saveSlots[_viewIndex].hasSaveData)
            {
                RatAppManager.GetDialog().OpenYesNoDialog(VnmlLocale.GetText("RatAppSysMsgConfirmOverwrite"), (bool _isYes) => {
                    if (_isYes)
                    {
                        Save(_slotIndex);
                    }
                });
            }
            else
            {
                Save(_slotIndex);
            }
        }

        private void Save(int _slotIndex)
        {
            // Deleting first and copying with overwrite both ensure the old thumbnail is replaced.
            if (File.Exists(GetThumbnailImageName(_slotIndex)))
            {
                File.Delete(GetThumbnailImageName(_slotIndex));
            }
            File.Copy(GetScreenShotFileName(), GetThumbnailImageName(_slotIndex), true);
            RatAppManager.GetPlayer().WriteLocalSaveData(GetSaveFileName(_slotIndex));
            // Rebuilding the page shows the new thumbnail and timestamp in the slot.
            UpdateView();
        }

        private void Load(int _slotIndex)
        {
            byte[] data = RatAppManager.GetPlayer().ReadLocalSaveData(GetSaveFileName(_slotIndex));
            // A null result starts nothing and the menu stays open.
            if (data != null)
            {
                RatAppManager.instance.LoadStart(data);
            }
        }

        public void OnGotoNextPage()
        {
            if (pageNow < PAGE_MAX)
            {
                ++pageNow;
                UpdateView();
            }
        }

        public void OnGotoPrevPage()
        {
            if (pageNow > 1)
            {
                --pageNow;
                UpdateView();
            }
        }
    }


}

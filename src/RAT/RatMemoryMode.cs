/*
 * Shows a paged gallery of replayable scenes, with as many entries per page as there are slots in
 * thumbnailImages. StartMemoryMode reads the entry list from the player's memory command, plays
 * the gallery music, computes the page count and the achievement percentage, and fills the current
 * page. UpdateThumbnailView hides every slot, then CreateThumbnail fills one slot per entry on the
 * page and SetThumbnail wires that slot's button. A click hands the entry to the app manager, and
 * isPlaying ignores further clicks until StartMemoryMode runs again.
 */
using SystemAlias = global::System;
using Vnml;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace RAT
{
    public class RatMemoryMode : MonoBehaviour
    {
        [SerializeField]
        private Text textPage;
        [SerializeField]
        private List<GameObject> thumbnailImages;
        [SerializeField]
        private Text achievementRateText;
        private RatPlayer ratPlayer;
        private List<RatCommandMemory.MemoryData> memoryList;
        private int pageMax;
        /// <summary>
        /// Inspector sprites of each slot, kept so locked entries can fall back to them after a
        /// slot has shown a loaded picture.
        /// </summary>
        private List<Sprite> defaultThumbnailSprites;
        /// <summary>
        /// Set by PlayStart and cleared only by StartMemoryMode, so only the first click after
        /// opening starts a replay.
        /// </summary>
        private bool isPlaying;

        public void StartMemoryMode()
        {
            ratPlayer = RatAppManager.GetPlayer();
            var memory = ratPlayer.GetCommand<RatCommandMemory>();
            if (memory == null)
            {
                Debug.LogError("");
                return;
            }
            memoryList = memory.GetMemoryList();
            // With no slots the page count below would divide by zero, so the mode is not opened.
            if (thumbnailImages.Count == 0)
            {
                Debug.LogError("");
                return;
            }

            if (ratPlayer.runtimeScript.memoryBgm != null)
            {
                var bgm = ratPlayer.GetCommand<RatCommandBgm>();
                if (bgm != null)
                {
                    bgm.PlayBGM(ratPlayer.runtimeScript.memoryBgm);
                }
            }

            // Captured only on the first call, before any slot sprite is replaced; capturing later
            // would record loaded pictures instead of the defaults.
            if (defaultThumbnailSprites == null)
            {
                defaultThumbnailSprites = thumbnailImages.ConvertAll(a => a.GetComponent<Image>().sprite);
            }

            for (int i = 0; i < thumbnailImages.Count; ++i)
            {
                thumbnailImages[i].SetActive(false);
            }

            // Ceiling division with a floor of one page: 13 entries over 6 slots gives 12 / 6 + 1
            // = 3 pages, and an empty list gives 1 because integer division truncates -1 / 6 to 0.
            pageMax = (memoryList.Count - 1) / thumbnailImages.Count + 1;
            UpdateThumbnailView();
            SetAchievementRate();
            isPlaying = false;
            gameObject.SetActive(true);
        }

        public void EndMemoryMode()
        {
            gameObject.SetActive(false);
        }

        private void SetAchievementRate()
        {
            int max = 0;
            int open = 0;
            for (int i = 0; i < memoryList.Count; ++i)
            {
                ++max;
                if (memoryList[i].isOpen)
                {
                    ++open;
                }
            }
            if (achievementRateText != null){
                // Truncates rather than rounds: 3 open out of 7 gives 42.85, shown as 42%; an
                // empty list shows 0% instead of dividing by zero.
                achievementRateText.text =
                    string.Format("{0}%", max == 0 ? 0 : (int)((float)open / max * 100.0f));
            }
        }

        private void UpdateThumbnailView()
        {
            if (textPage != null)
            {
                textPage.text = string.Format("{0}/{1}", pageNow, pageMax);
            }
            // With 6 slots and 13 entries, page 3 gives startIndex 12 and lastIndex min(18, 13) =
            // 13, so only one slot is filled and the rest stay hidden.
            int startIndex = thumbnailImages.Count * (pageNow - 1);
            int lastIndex = Mathf.Min(startIndex + thumbnailImages.Count, memoryList.Count);
            ClearThumbnail();
            for (var i = startIndex; i < lastIndex; ++i)
            {
                CreateThumbnail(i);
            }
        }

        private void ClearThumbnail()
        {
            for (int i = 0; i < thumbnailImages.Count; ++i)
            {
                thumbnailImages[i].SetActive(false);
            }
        }

        private void CreateThumbnail(int _slotIndex)
        {
            // Maps the entry index to a slot on the current page, e.g. entry 13 with 6 slots lands
            // in slot 1.
            var slotIndex = _slotIndex % thumbnailImages.Count;
            var thumbnailImage = thumbnailImages[slotIndex];
            if (_slotIndex >= memoryList.Count)
            {
                thumbnailImage.SetActive(false);
                return;
            }
            var data = memoryList[_slotIndex];
            // Only entries that are open and name a thumbnail get a loaded picture and a click
            // listener; the slot is set up inside the load callback.
            if (!string.IsNullOrEmpty(data.thumbnail) && data.isOpen)
            {
                ratPlayer.player.ResourceLoad<Sprite>("Thumbnail/" + data.thumbnail,
                    (Sprite sprite) => {
                        SetThumbnail(data, thumbnailImage, sprite);
                });
            }
            else {
                // Passing null data shows the slot with its default sprite and leaves it with no
                // click listener, so it cannot start a replay.
                SetThumbnail(null, thumbnailImage, defaultThumbnailSprites[slotIndex]);
            }
        }

        private void SetThumbnail(RatCommandMemory.MemoryData _data, GameObject _go, Sprite _sprite)
        {
            _go.SetActive(true);
            _go.GetComponent<Image>().sprite = _sprite;
            // Clearing first keeps listeners from an earlier page from stacking on the reused slot
            // button.
            _go.GetComponent<Button>().onClick.RemoveAllListeners();
            if (_data != null)
            {
                _go.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (!isPlaying)
                    {
                        PlayStart(_data);
                    }
                });
            }
        }

        private void PlayStart(RatCommandMemory.MemoryData _data)
        {
            isPlaying = true;
            RatAppManager.instance.PlayMemory(_data);
        }

        public void OnGotoNextPage()
        {
            if (pageNow < pageMax)
            {
                ++pageNow;
                UpdateThumbnailView();
            }
        }

        public void OnGotoPrevPage()
        {
            if (pageNow > 1)
            {
                --pageNow;
                UpdateThumbnailView();
            }
        }

        private int pageNow = 1;
    }


}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RAT
{
    #region RatAlbumMode
    /// <summary>
    /// rat album mode class.
    /// One thumbnail per album that has an opened event CG; a click on it shows the album's
    /// opened CGs one at a time in the viewer (a click on the viewer goes to the next, and
    /// closes it after the last).
    /// </summary>
    public class RatAlbumMode : MonoBehaviour
    {
        #region fields

        /// <summary>page number text ("now/max")</summary>
        [SerializeField]
        private Text textPage;

        /// <summary>thumbnail slots (each with an Image and a Button)</summary>
        [SerializeField]
        private List<GameObject> thumbnailImages;

        /// <summary>viewer of one CG (with an Image and a Button)</summary>
        [SerializeField]
        private GameObject viewer;

        private RatPlayer ratPlayer;
        private List<List<RatCommandEventCG.AlbumData>> albumList = new List<List<RatCommandEventCG.AlbumData>>();
        private List<RatCommandEventCG.AlbumData> viewList = new List<RatCommandEventCG.AlbumData>();
        private int viewIndex;
        private int pageNow = 1;
        private int pageMax = 1;

        #endregion

        #region methods

        /// <summary>
        /// start album mode.
        /// </summary>
        public void StartAlbumMode()
        {
            ratPlayer = RatAppManager.GetPlayer();
            albumList.Clear();
            RatCommandEventCG eventCg = ratPlayer.GetCommand<RatCommandEventCG>();
            if (eventCg != null)
            {
                foreach (List<RatCommandEventCG.AlbumData> album in eventCg.GetAlbumList())
                {
                    if (album.Exists(a => a.isOpen))
                        albumList.Add(album);
                }
            }

            if (viewer != null)
            {
                Button button = viewer.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(OnViewerNext);
                viewer.SetActive(false);
            }

            pageNow = 1;
            pageMax = thumbnailImages.Count == 0 ? 1 : Mathf.Max(1, (albumList.Count - 1) / thumbnailImages.Count + 1);
            UpdateThumbnailView();
            gameObject.SetActive(true);
        }

        /// <summary>
        /// end album mode.
        /// </summary>
        public void EndAlbumMode()
        {
            if (viewer != null)
                viewer.SetActive(false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// go to the next page.
        /// </summary>
        public void OnGotoNextPage()
        {
            if (pageNow < pageMax)
            {
                ++pageNow;
                UpdateThumbnailView();
            }
        }

        /// <summary>
        /// go to the previous page.
        /// </summary>
        public void OnGotoPrevPage()
        {
            if (pageNow > 1)
            {
                --pageNow;
                UpdateThumbnailView();
            }
        }

        /// <summary>
        /// leave album mode.
        /// </summary>
        public void OnBack()
        {
            RatAppManager.instance.ReturnToBackMenu();
        }

        private void UpdateThumbnailView()
        {
            if (textPage != null)
                textPage.text = string.Format("{0}/{1}", pageNow, pageMax);

            int startIndex = thumbnailImages.Count * (pageNow - 1);
            for (int i = 0; i < thumbnailImages.Count; ++i)
            {
                GameObject slot = thumbnailImages[i];
                int index = startIndex + i;
                if (index >= albumList.Count)
                {
                    slot.SetActive(false);
                    continue;
                }

                List<RatCommandEventCG.AlbumData> album = albumList[index];
                RatCommandEventCG.AlbumData first = album.Find(a => a.isOpen);
                Button button = slot.GetComponent<Button>();
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => { OpenViewer(album); });
                ratPlayer.player.ResourceLoad<Sprite>("EventCG/" + first.fileName, (Sprite _sprite) =>
                {
                    slot.GetComponent<Image>().sprite = _sprite;
                });
                slot.SetActive(true);
            }
        }

        private void OpenViewer(List<RatCommandEventCG.AlbumData> _album)
        {
            if (viewer == null)
                return;

            viewList = _album.FindAll(a => a.isOpen);
            viewIndex = 0;
            ShowViewer();
        }

        private void OnViewerNext()
        {
            ++viewIndex;
            ShowViewer();
        }

        private void ShowViewer()
        {
            if (viewIndex >= viewList.Count)
            {
                viewer.SetActive(false);
                return;
            }

            ratPlayer.player.ResourceLoad<Sprite>("EventCG/" + viewList[viewIndex].fileName, (Sprite _sprite) =>
            {
                viewer.GetComponent<Image>().sprite = _sprite;
            });
            viewer.SetActive(true);
        }

        #endregion
    }
    #endregion RatAlbumMode
}

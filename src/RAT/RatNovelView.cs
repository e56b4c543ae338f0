/*
 * Keeps the in-story controls in step with the player: each frame it mirrors the player's auto and
 * skip flags onto their toggles and lets a named input button show or hide the message window.
 * Toggle and click handlers push user choices back to the player or advance the text. The log
 * window is built when opened by cloning a template row for each non-empty log entry, and the
 * clones are destroyed when it closes.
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
    public class RatNovelView : MonoBehaviour
    {
        [SerializeField]
        private Toggle autoModeToggle;
        [SerializeField]
        private Toggle skipModeToggle;
        [SerializeField]
        private GameObject messageWindowRoot;
        [SerializeField]
        private GameObject logWindowRoot;
        [SerializeField]
        private GameObject logWindowItem;

        /// <summary>
        /// Clones created by OnOpenLogWindow; the template row itself is not kept in this list.
        /// </summary>
        private List<GameObject> textLogItems = new List<GameObject>();

        private void Update()
        {
            var player = RatAppManager.GetPlayer();
            // Writes only when the values differ, so the toggle follows changes the player makes
            // on its own, such as leaving skip mode.
            if (autoModeToggle != null && player.player.isAutoMode != autoModeToggle.isOn)
            {
                autoModeToggle.isOn = player.player.isAutoMode;
            }
            if (skipModeToggle != null && player.player.isSkipMode != skipModeToggle.isOn)
            {
                skipModeToggle.isOn = player.player.isSkipMode;
            }
            if(messageWindowRoot != null && Input.GetButtonDown(player.windowHideButtonName))
            {
                messageWindowRoot.SetActive(!messageWindowRoot.activeSelf);
            }
        }

        public void OnChangeAutoMode(Toggle _toggle)
        {
            var player = RatAppManager.GetPlayer();
            player.player.isAutoMode = _toggle.isOn;
        }

        public void OnChangeSkipMode(Toggle _toggle)
        {
            var player = RatAppManager.GetPlayer();
            player.player.isSkipMode = _toggle.isOn;
        }

        public void OnHideWindow()
        {
            if(messageWindowRoot != null)
            {
                messageWindowRoot.SetActive(false);
            }
        }

        public void OnReadNext()
        {
            // A right-button release in the same frame is ignored so it does not advance the text.
            if (Input.GetMouseButtonUp(1))
            {
                return;
            }
            // When the window is hidden, a click only shows it again; the text advances on the
            // next click.
            if (messageWindowRoot != null && !messageWindowRoot.activeSelf)
            {
                messageWindowRoot.SetActive(true);
            }
            else
            {
                var player = RatAppManager.GetPlayer();
                player.OnReadNext();
            }
        }

        public void OnOpenLogWindow()
        {
            // Returning when already open prevents a second set of cloned rows.
            if (logWindowRoot.activeSelf)
            {
                return;
            }
            var player = RatAppManager.GetPlayer();
            foreach (var log in player.player.textLogs)
            {
                // Entries whose text and teller are both empty produce no row.
                if (!string.IsNullOrEmpty(log.text) || !string.IsNullOrEmpty(log.teller))
                {
                    var item = GameObject.Instantiate(logWindowItem, logWindowItem.transform.parent);
                    item.GetComponent<RatLogWindowItem>().BuildView(log);
                    textLogItems.Add(item);
                }
            }
            // Content height is row height times row count, e.g. 25 rows of 40 units give 1000.
            var height = logWindowItem.GetComponent<RectTransform>().sizeDelta.y * (textLogItems.Count);
            var contentsObj = logWindowItem.transform.parent.gameObject;
            var rt = contentsObj.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, height);
            logWindowRoot.SetActive(true);
        }

        public void OnCloseLogWindow()
        {
            if (!logWindowRoot.activeSelf)
            {
                return;
            }
            logWindowRoot.SetActive(false);
            foreach (var item in textLogItems)
            {
                GameObject.Destroy(item);
            }
            // Emptying the list lets the next open rebuild from the logs as they are then.
            textLogItems.Clear();
        }
    }


}

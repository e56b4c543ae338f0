/*
 * Drives the options screen: StartOptionMenu copies the player's current settings into each slider
 * and toggle, and the change handlers write each new value straight back to the player or its
 * inner player object. Controls with a null check are optional, but the four member buttons are
 * used without one and must be assigned. Those buttons form two pairs whose visibility and
 * interactability memberInitialize recomputes from the player's flags after every click. Leaving
 * through either close handler writes the global save data before returning to the previous or the
 * title menu.
 */
using SystemAlias = global::System;
using Vnml;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

namespace RAT
{
    public class RatOptionMenu : MonoBehaviour
    {
        [SerializeField]
        private Slider diffiultySlider;
        [SerializeField]
        private Slider textSpeedSlider;
        [SerializeField]
        private Toggle alreadyReadTextColorChangeToggle;
        [SerializeField]
        private Toggle pageBreakStopVoiceToggle;
        [SerializeField]
        private Slider autoSpeedSlider;
        [SerializeField]
        private Toggle voiceWaitToggle;
        [SerializeField]
        private Toggle unreadAutoStopToggle;
        [SerializeField]
        private Toggle unreadSkipStopToggle;
        [SerializeField]
        private Slider windowAlphaSlider;
        [SerializeField]
        private Slider bgmVolumeSlider;
        [SerializeField]
        private Slider seVolumeSlider;
        [SerializeField]
        private Slider voiceVolumeSlider;
        [SerializeField]
        private Slider effectSpeedSlider;
        [SerializeField]
        private Toggle stageClear001Toggle;
        [SerializeField]
        private Button memberSibiraButton;
        [SerializeField]
        private Button memberSuteraButton;
        [SerializeField]
        private Button waitSibiraButton;
        [SerializeField]
        private Button waitSuteraButton;

        /// <summary>
        /// Set by StartOptionMenu; every handler reads it, so none of them can run before the menu
        /// has been started.
        /// </summary>
        private RatPlayer ratPlayer;

        public void StartOptionMenu()
        {
            ratPlayer = RatAppManager.GetPlayer();

            if (diffiultySlider != null)
            {
                // Difficulty, window alpha, the volumes and effect speed go through getter and
                // setter methods on the player, while text speed, auto speed and the unread stops
                // are fields of the inner player.
                diffiultySlider.value = ratPlayer.GetDifficultyVolume();
            }

            if (windowAlphaSlider != null)
            {
                windowAlphaSlider.value = ratPlayer.GetWindowFrameAlpha();
            }

            if (textSpeedSlider != null){
                textSpeedSlider.value = ratPlayer.player.textOneCharWait;
            }

            if (alreadyReadTextColorChangeToggle != null)
            {
                alreadyReadTextColorChangeToggle.isOn = ratPlayer.alreadyReadTextColorChange;
            }

            if (stageClear001Toggle != null)
            {
                stageClear001Toggle.isOn = ratPlayer.stageClear001;
            }

            // Removing before adding keeps repeated openings of the menu from registering the same
            // handler on a button twice.
            memberSibiraButton.onClick.RemoveListener(OnButtonClickMemberSibira);
            memberSuteraButton.onClick.RemoveListener(OnButtonClickMemberSutera);
            waitSibiraButton.onClick.RemoveListener(OnButtonClickWaitSibira);
            waitSuteraButton.onClick.RemoveListener(OnButtonClickWaitSutera);
            memberSibiraButton.onClick.AddListener(OnButtonClickMemberSibira);
            memberSuteraButton.onClick.AddListener(OnButtonClickMemberSutera);
            waitSibiraButton.onClick.AddListener(OnButtonClickWaitSibira);
            waitSuteraButton.onClick.AddListener(OnButtonClickWaitSutera);

            // Must run after ratPlayer is set, since it reads the member flags from it.
            memberInitialize();

            if (pageBreakStopVoiceToggle != null)
            {
                pageBreakStopVoiceToggle.isOn = ratPlayer.isPageBreakStopVoice;
            }

            if (autoSpeedSlider != null){
                autoSpeedSlider.value = ratPlayer.player.autoPageWaitScale;
            }

            if (voiceWaitToggle != null)
            {
                voiceWaitToggle.isOn = ratPlayer.isVoiceWait;
            }

            if (unreadAutoStopToggle != null)
            {
                unreadAutoStopToggle.isOn = ratPlayer.player.unreadAutoStop;
            }
            if (unreadSkipStopToggle != null)
            {
                unreadSkipStopToggle.isOn = ratPlayer.player.unreadSkipStop;
            }
            if (windowAlphaSlider != null)
            {
                windowAlphaSlider.value = ratPlayer.GetWindowFrameAlpha();
            }
            if (bgmVolumeSlider != null)
            {
                bgmVolumeSlider.value = ratPlayer.GetBgmVolume();
            }
            if (seVolumeSlider != null)
            {
                seVolumeSlider.value = ratPlayer.GetSeVolume();
            }
            if (voiceVolumeSlider != null)
            {
                voiceVolumeSlider.value = ratPlayer.GetVoiceVolume();
            }
            if (effectSpeedSlider != null)
            {
                effectSpeedSlider.value = ratPlayer.GetScreenEffectSpeedScale();
            }
            gameObject.SetActive(true);
        }

        public void EndOptionMenu()
        {
            gameObject.SetActive(false);
        }

        private void memberInitialize()
        {
            // Each member button is visible while its member flag is true; each wait button is
            // visible while the matching get flag is true.
            memberSibiraButton.gameObject.SetActive(ratPlayer.memberSibira);
            memberSuteraButton.gameObject.SetActive(ratPlayer.memberSutera);
            waitSibiraButton.gameObject.SetActive(ratPlayer.memberGetSibira);
            waitSuteraButton.gameObject.SetActive(ratPlayer.memberGetSutera);
            // A wait button is disabled while its member flag is true: with memberSibira true,
            // clicking the Sibira member button sets it false, which hides that button and enables
            // the Sibira wait button.
            waitSibiraButton.interactable = !ratPlayer.memberSibira;
            waitSuteraButton.interactable = !ratPlayer.memberSutera;
        }

        /// <summary>
        /// Clears the flag and re-runs memberInitialize so both buttons of the pair update
        /// together.
        /// </summary>
        private void OnButtonClickMemberSibira()
        {
            ratPlayer.memberSibira = false;
            memberInitialize();
        }

        private void OnButtonClickMemberSutera()
        {
            ratPlayer.memberSutera = false;
            memberInitialize();
        }

        /// <summary>
        /// Sets the flag back to true, reversing OnButtonClickMemberSibira and again refreshing
        /// both buttons.
        /// </summary>
        private void OnButtonClickWaitSibira()
        {
            ratPlayer.memberSibira = true;
            memberInitialize();
        }

        private void OnButtonClickWaitSutera()
        {
            ratPlayer.memberSutera = true;
            memberInitialize();
        }

        public void OnCloseButtonClick()
        {
            // Writing before leaving keeps the changed settings in the global save data.
            ratPlayer.WriteGlobalSaveData();
            RatAppManager.instance.ReturnToBackMenu();
        }

        public void OnReturnToTitleButtonClick()
        {
            ratPlayer.WriteGlobalSaveData();
            RatAppManager.instance.ReturnToTitleMenu();
        }


        /// <summary>
        /// The value is passed through unchanged; its range is whatever the slider itself allows.
        /// </summary>
        public void OnBgmVolumeChanged(Slider _slider)
        {
            ratPlayer.SetBgmVolume(_slider.value);
        }
        public void OnSeVolumeChanged(Slider _slider)
        {
            ratPlayer.SetSeVolume(_slider.value);
        }
        public void OnVoiceVolumeChanged(Slider _slider)
        {
            ratPlayer.SetVoiceVolume(_slider.value);
        }
        public void OnTextSpeedChange(Slider _slider)
        {
            ratPlayer.player.textOneCharWait = _slider.value;
        }
        public void OnAlreadyReadTextColorChange(Toggle _toggle)
        {
            ratPlayer.alreadyReadTextColorChange = _toggle.isOn;
        }
        /// <summary>
        /// Writes the stage-clear flag that RatTitleMenu checks before showing the stage 002
        /// button.
        /// </summary>
        public void OnStageClear001Toggle(Toggle _toggle)
        {
            ratPlayer.stageClear001 = _toggle.isOn;
        }
        public void OnPageBreakStopVoiceChange(Toggle _toggle)
        {
            ratPlayer.isPageBreakStopVoice = _toggle.isOn;
        }
        public void OnAutoSpeedChange(Slider _slider)
        {
            ratPlayer.player.autoPageWaitScale = _slider.value;
        }
        public void OnVoiceWaitChange(Toggle _toggle)
        {
            ratPlayer.isVoiceWait = _toggle.isOn;
        }
        public void OnUnreadAutoStopChange(Toggle _toggle)
        {
            ratPlayer.player.unreadAutoStop = _toggle.isOn;
        }
        public void OnUnreadSkipStopChange(Toggle _toggle)
        {
            ratPlayer.player.unreadSkipStop = _toggle.isOn;
        }
        public void OnTextWindowAlphaChange(Slider _slider)
        {
            ratPlayer.SetWindowFrameAlpha(_slider.value);
        }

        /// <summary>
        /// Same pass-through pattern, going through the player's setter methods rather than a
        /// field.
        /// </summary>
        public void OnDifficultyVolumeChange(Slider _slider)
        {
            ratPlayer.SetDifficultyVolume(_slider.value);
        }

        public void OnScreenEffectSpeedChange(Slider _slider)
        {
            ratPlayer.SetScreenEffectSpeedScale(_slider.value);
        }
    }


}

/*
 * Settings popup for desktop builds, where each option is a button whose label shows its current
 * value between angle brackets. Start sends an analytics event with the active scene name, hooks
 * the back gesture to the close path and fills the labels. Each press changes one setting and
 * refreshes only that setting's label. Closing hides the popup before raising
 * ActionButtonClosePressed, while Apply raises ActionButtonApplyPressed directly.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.Control;
using Assets._Scripts.Data;
using Assets._Scripts.Util;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Screen = UnityEngine.Screen;

namespace Assets._Scripts.Popup
{
    public class PopupSettingsSteamController : MonoBehaviour
    {
        [SerializeField] private Text _textButtonResolution;
        [SerializeField] private Text _textButtonFullScreen;
        [SerializeField] private Text _textButtonLangugae;
        [SerializeField] private Text _textButtonMusic;
        [SerializeField] private Text _textButtonSound;

        public System.Action ActionButtonClosePressed;
        public System.Action ActionButtonApplyPressed;

        private GeneralController _controllers;
        private GesturesController _gesturesController;
        private UserData _userData;

        private void Awake()
        {
            _controllers = FindObjectOfType<GeneralController>();
            _userData = FindObjectOfType<UserData>();
            _gesturesController = FindObjectOfType<GesturesController>();
        }
        
        private void Start()
        {
            UIUtils.SetHighlight();
            _controllers.Analytics.SendPopupPremiumShowEvent(SceneManager.GetActiveScene().name);
         
            // Unhooked again in BackButtonPressedListener and OnDestroy, so the handler does not
            // outlive the popup.
            _gesturesController.BackListener += BackButtonPressedListener;
            
            CheckButtonsState();
        }

        private void CheckButtonsState()
        {
            CheckButtonResolutionState();
            CheckButtonFullScreenState();
            CheckButtonLanguageState();
            CheckButtonMusicState();
            CheckButtonSoundState();
        }

        private void CheckButtonResolutionState()
        {
            // Shows the current window size, for example '< 1920x1080 >' on a 1920 by 1080 screen.
            _textButtonResolution.text =
                GetScope(Screen.width + "x" + Screen.height);
        }

        private void CheckButtonFullScreenState()
        {
            // On and Off are looked up through I2 Localization on every refresh, so they follow
            // the current language.
            _textButtonFullScreen.text =
                GetScope(Screen.fullScreen
                    ? ScriptLocalization.Get("On")
                    : ScriptLocalization.Get("Off"));
        }

        private void CheckButtonLanguageState()
        {
        }

        private void CheckButtonMusicState()
        {
            _textButtonMusic.text = GetScope(_controllers.Audio.IsMusicOn()
                ? ScriptLocalization.Get("On")
                : ScriptLocalization.Get("Off"));
        }

        private void CheckButtonSoundState()
        {
            _textButtonSound.text = GetScope(_controllers.Audio.IsSoundOn()
                ? ScriptLocalization.Get("On")
                : ScriptLocalization.Get("Off"));
        }

        /// <summary>
        /// Wraps a value as '&lt; value &gt;', so 'On' becomes '&lt; On &gt;'.
        /// </summary>
        private string GetScope(string text)
        {
            return "< " + text + " >";
        }

        private void BackButtonPressedListener()
        {
            // Unsubscribing first means a second back press while the popup is hiding does not
            // call HidePopup again.
            _gesturesController.BackListener -= BackButtonPressedListener;
            ButtonClosePressedActionListener();
        }

        public void ButtonClosePressedActionListener()
        {
            _controllers.Popup.HidePopup(() =>
            {
                if (ActionButtonClosePressed != null)
                {
                    ActionButtonClosePressed();
                }
            });
        }

        public void ButtonApplyPressedActionListener()
        {
            if (ActionButtonApplyPressed != null)
            {
                ActionButtonApplyPressed();
            }
        }

        public void ButtonFullScreenPressedActionListener()
        {
            Screen.fullScreen = !Screen.fullScreen;
            CheckButtonFullScreenState();
        }

        public void ButtonResolutionPressedActionListener()
        {
            // Only re-reads the current screen size into the label; no resolution change is made
            // here.
            CheckButtonResolutionState();
        }

        public void ButtonLanguagePressedActionListener()
        {
            List<string> localeList = LocalizationManager.GetAllLanguages();

            // Steps to the next language in the I2 list, falling back to English after the last
            // entry or when the current language is not listed. For [English, French, German] with
            // German current, nextId 3 equals Count, so English is chosen.
            int id = localeList.IndexOf(LocalizationManager.CurrentLanguage);
            int nextId = id + 1;

            string nextLang = "English";
            if (id != -1 && localeList.Count > nextId)
            {
                nextLang = localeList[nextId];
            }

            // A next language that HasLanguage does not accept also falls back to English.
            LocalizationManager.CurrentLanguage = LocalizationManager.HasLanguage(nextLang, true, true)
                ? nextLang
                : "English";

            CheckButtonLanguageState();
        }

        public void ButtonMusicPressedActionListener()
        {
            _controllers.Audio.SwitchMusicState();
            CheckButtonMusicState();
        }

        public void ButtonSoundPressedActionListener()
        {
            _controllers.Audio.SwitchSoundState();
            CheckButtonSoundState();
        }

        public void ButtonCreditsPressedActionListener()
        {
        }

        public void ButtonWatchStoryPressedActionListener()
        {
            // The standalone trailer scene loads asynchronously once the popup has hidden.
            _controllers.Popup.HidePopup(
                () => { SceneManager.LoadSceneAsync("StandaloneTrailerScene"); });
        }

        private void OnDestroy()
        {
            if (null != _gesturesController)
            {
                _gesturesController.BackListener -= BackButtonPressedListener;
            }
        }
    }
}

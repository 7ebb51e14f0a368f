/*
 * Drives the mobile settings popup. It shows the sound and music buttons in the state
 * AudioController reports and toggles them on press. Achievement and leaderboard presses are
 * forwarded to GeneralController. Close and the story button go through PopupController.HidePopup,
 * so the close action or the trailer load runs only after the popup is hidden.
 */
using Assets._Scripts.Data;
using Assets._Scripts.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets._Scripts.Popup
{
    public class PopupSettingsController : MonoBehaviour
    {
        [SerializeField] private Button _deleteButton;
        
        [SerializeField] private Button _buttonSound;
        [SerializeField] private GameObject _buttonSoundNormalState;
        [SerializeField] private GameObject _buttonSoundMuteState;

        [SerializeField] private Button _buttonMusic;
        [SerializeField] private GameObject _buttonMusicNormalState;
        [SerializeField] private GameObject _buttonMusicMuteState;

        [SerializeField] private Button _buttonAchievements;
        [SerializeField] private Button _buttonLeadeboards;
        [SerializeField] private GameObject _buttonLeadeboardsGooglePlayState;
        [SerializeField] private GameObject _buttonLeadeboardsGameCenterState;

        [SerializeField] private Button _buttonWatchStory;

        public System.Action ButtonClosePressedAction;

        private UserData _userData;
        private AudioController _audioController;
        private GeneralController _controllers;
        private PopupController _popupController;
        private ApplicationController _applicationController;

        private int _languageNumber;

        private void Awake()
        {
            _controllers = FindObjectOfType<GeneralController>();
            _userData = FindObjectOfType<UserData>();
            _audioController = FindObjectOfType<AudioController>();
            _popupController = FindObjectOfType<PopupController>();
            _applicationController = FindObjectOfType<ApplicationController>();
        }

        private void Start()
        {
            UIUtils.SetHighlight();

            InitButtons();
        }

        public void InitButtons()
        {
            // The delete button is only switched on here, never off, so outside test mode it keeps
            // its scene state.
            if (_applicationController.IsTestMode())
            {
                _deleteButton.gameObject.SetActive(true);
            }
            
            ChangeMusicButtonState();
            ChangeSoundButtonState();
        }

        private void ChangeMusicButtonState()
        {
            // Each audio setting has two child objects, one shown when on and one when muted;
            // after this call exactly one of the pair is active.
            _buttonMusicNormalState.SetActive(_audioController.IsMusicOn());
            _buttonMusicMuteState.SetActive(!_audioController.IsMusicOn());
        }

        private void ChangeSoundButtonState()
        {
            _buttonSoundNormalState.SetActive(_audioController.IsSoundOn());
            _buttonSoundMuteState.SetActive(!_audioController.IsSoundOn());
        }

        public void CloseButtonPressedListener()
        {
            // The callback goes to HidePopup rather than being invoked directly, so
            // ButtonClosePressedAction fires after the popup is hidden.
            _popupController.HidePopup(PopupHidedWithCloseButtonPressed);
        }

        private void PopupHidedWithCloseButtonPressed()
        {
            if (ButtonClosePressedAction != null)
            {
                ButtonClosePressedAction();
            }
        }

        public void MusicButtonPressedListener()
        {
            // Switching first and then re-reading IsMusicOn keeps the button in line with
            // AudioController's actual state.
            _audioController.SwitchMusicState();

            ChangeMusicButtonState();
        }

        public void SoundButtonPressedListener()
        {
            _audioController.SwitchSoundState();

            ChangeSoundButtonState();
        }

        public void ButtonAchievementsPressedListener()
        {
            _controllers.Achievements.Show();
        }

        public void ButtonLeaderboardPressedListener()
        {
            _controllers.Leaderboard.Show();
        }

        public void ButtonWatchStoryPressedListener()
        {
            // The trailer scene starts loading asynchronously only once the popup has finished
            // hiding.
            _popupController.HidePopup(
                () => { SceneManager.LoadSceneAsync("TrailerScene"); });
        }

        public void DeleteUserData()
        {
            // Saved data is deleted and then the application quits; Application.Quit does nothing
            // in the editor.
            _userData.DeleteData();
            Application.Quit();
        }
    }
}

/*
 * Runs the intro menu scene. Awake finds the scene's shared controllers. Start hooks gesture back
 * and click events and the user-data update callback, loads the last played pack into CurrentPack,
 * and sets up music, popups and coins. Level buttons scroll a snap rect at two levels per page.
 * Once Start has finished, each frame moves that rect on selection changes in the EventSystem,
 * arrow keys and the mouse wheel. Choosing a level, credits or the trailer removes the listeners
 * before another scene loads.
 */
using System;
using Assets._Scripts.Control;
using Assets._Scripts.Data;
using Assets._Scripts.Level;
using Assets._Scripts.Pack;
using Assets._Scripts.Popup;
using Assets._Scripts.Tester;
using Assets._Scripts.Util;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets._Scripts
{
    public class IntroController : MonoBehaviour
    {
        /// <summary>
        /// Only the length of this array is used here, as the user data's pack maximum.
        /// </summary>
        [SerializeField] private Button[] _packButtons;

        [SerializeField] private GameObject[] _packItems;

        /// <summary>
        /// Handed to the pack controller and resized to the canvas rect each time a pack loads.
        /// </summary>
        [SerializeField] private GameObject UIButtons;
        [SerializeField] private Canvas _canvasObject;
        [SerializeField] private Button _playButton;
        [SerializeField] private Button _quitButton;

        [SerializeField] private Button _buttonTestPopups;
        [SerializeField] private Button _buttonPremiumVersion;

        [SerializeField] private Text _textCoins;

        private const string ParallyzedGooglePlayLink =
            "https://play.google.com/store/apps/details?id=com.brirelia.parallyzed";

        private UserData _userData;

        public GameObject CurrentPack;
        private NativesController _nativeController;
        private GesturesController _gestureController;
        private AudioController _audioController;
        private EventSystem _eventSystem;
        private int _scrollToPage;
        private PopupController _popupController;
        private LoadingScreenController _loadingScreenController;
        private ApplicationController _applicationController;
        private TesterController _testerController;
        private GeneralController _controllers;
        private GameObject _selectedGameObject;

        /// <summary>
        /// Stays false from Awake until the end of Start, so Update does no key, wheel or selection
        /// work before the pack and user data are set up.
        /// </summary>
        private bool _isInitialized;

        private void Awake()
        {
            _nativeController = FindObjectOfType<NativesController>();
            _gestureController = FindObjectOfType<GesturesController>();
            _controllers = FindObjectOfType<GeneralController>();
            _userData = FindObjectOfType<UserData>();
            _audioController = FindObjectOfType<AudioController>();
            _popupController = FindObjectOfType<PopupController>();
            _loadingScreenController = FindObjectOfType<LoadingScreenController>();
            _applicationController = FindObjectOfType<ApplicationController>();
            _testerController = FindObjectOfType<TesterController>();

            _isInitialized = false;
        }

        // Use this for initialization
        private void Start()
        {
            _playButton.Select();

            _nativeController.Connect();


            _eventSystem = FindObjectOfType<EventSystem>();
            // The gesture controller may be absent; this check, RemoveListeners and OnDestroy all
            // guard against null so the scene still runs without it.
            if (null != _gestureController)
            {
                _gestureController.BackListener += CheckBackButtonClick;
                _gestureController.ClickListener += ClickListener;
            }
            // Assigned with '=' rather than '+=', so it replaces any earlier callback;
            // RemoveListeners takes it off again with '-='.
            _userData.GetUserData().UserDataUpdatedAction = UserDataUpdatedListener;
            _userData.PackMaxCount = _packButtons.Length;

            // PackId reads LastPlayedPackId, so the menu reopens on the last played pack, and
            // LoadPack writes the same id back.
            LoadPack(PackId());


            _audioController.PlayIntroMusic();

            _popupController.HidePopup();

            _loadingScreenController.Hide();
            // The request only acts when a premium version is offered and not owned. The flag is
            // cleared so it acts once. Invoke finds ScrollToPremiumLockedLevel by its name string,
            // so a rename must change the string too.
            if (_applicationController.GoToLockedLevel && _applicationController.IsPremiumVersionAvailable() &&
                !_userData.IsPremiumVersion)
            {
                _applicationController.GoToLockedLevel = false;
                Invoke("ScrollToPremiumLockedLevel", 0.3f);
            }

            _quitButton.gameObject.SetActive(true);

            // User data is initialised after the pack loads and before the coin text is set;
            // _isInitialized is set last so Update starts only now.
            _userData.Init();
            UpdateCoins();
            _isInitialized = true;
        }

        /// <summary>
        /// Targets the level after the last unlocked one, unless that is already the pack's last
        /// level, then selects that button and scrolls to its page.
        /// </summary>
        private void ScrollToPremiumLockedLevel()
        {
            int levelId = _userData.GetLastUnlockLevelId(PackId());
            if (!_userData.IsLastLevel(PackId(), levelId))
            {
                levelId++;
            }
            // Page 0 is the title page and each later page holds two levels: level 5 gives 1 + 5/2
            // = 3.
            int pageNumber = 1 + levelId / 2;

            // Number of button pairs, by integer division: 10 buttons give 5, and 9 give 4, which
            // caps the page number.
            int buttoncount = CurrentPack.GetComponent<PackController>().GetButtonsCount() / 2;
            if (pageNumber > buttoncount)
            {
                pageNumber = buttoncount;
            }
            CurrentPack.GetComponent<PackController>().SelectLevelButton(levelId);
            CurrentPack.GetComponent<ScrollSnapRect>().LerpToPage(pageNumber);
        }

        public void UpdateCoins()
        {
            // Animates the text to the coin count over 1.3 seconds, scrambling numerals, with a
            // bounce ease.
            _textCoins.DOText(_userData.Coins.ToString(), 1.3f, true, ScrambleMode.Numerals).SetEase(Ease.InOutBounce);
        }

        /// <summary>
        /// Rebuilds the pack's level buttons whenever user data reports a change; wired in Start.
        /// </summary>
        public void UserDataUpdatedListener()
        {
            CurrentPack.GetComponent<PackController>().InitButtons();
        }

        /// <summary>
        /// Uses the same page arithmetic as ScrollToPremiumLockedLevel, but on the last unlocked
        /// level itself, and calls SelectLevel instead of SelectLevelButton. Example: last unlocked
        /// level 3 gives page 1 + 3/2 = 2.
        /// </summary>
        public void MainScreenClickedHandler()
        {
            int levelId = _userData.GetLastUnlockLevelId(PackId());
            int pageNumber = 1 + levelId / 2;

            int buttoncount = CurrentPack.GetComponent<PackController>().GetButtonsCount() / 2;
            if (pageNumber > buttoncount)
            {
                pageNumber = buttoncount;
            }

            CurrentPack.GetComponent<ScrollSnapRect>().LerpToPage(pageNumber);

            CurrentPack.GetComponent<PackController>().SelectLevel(levelId);

        }

        public void LoadPack(int packId)
        {
            // The pack shown becomes the last played one, which the menu's scrolls and the game
            // read.
            _userData.LastPlayedPackId = packId;
            CurrentPack.SetActive(true);
            CurrentPack.GetComponent<PackController>().enabled = true;
            // CurrentPack is one object reused for every pack, so it is activated and its
            // controller enabled before InitPack fills it for packId.
            CurrentPack.GetComponent<PackController>().InitPack(packId);

            CurrentPack.GetComponent<PackController>().SetUiButtons(UIButtons);
            // LoadPack runs again for each pack button, so the handler is taken off before it is
            // added: one subscription, which RemoveListeners takes away.
            CurrentPack.GetComponent<PackController>().LevelSelectedAction -= LevelSelectedListener;
            CurrentPack.GetComponent<PackController>().LevelSelectedAction += LevelSelectedListener;

            var rt = _canvasObject.GetComponent<RectTransform>();
            var uirt = UIButtons.GetComponent<RectTransform>();
            // Stretches the UI button container to the canvas's current width and height.
            uirt.sizeDelta = new Vector2(rt.rect.width, rt.rect.height);
        }

        private void Update()
        {
            if (_isInitialized)
            {
                CheckDesktopVersion();
            }

            // Acts only when the EventSystem's selection changes. A level button with id 4 scrolls
            // to page 4/2 + 1 = 3. Any other selection, or none, scrolls to page 0. The first
            // frame after Start sees the Play button and scrolls to page 0.
            if (_selectedGameObject != _eventSystem.currentSelectedGameObject && _isInitialized)
            {
                _selectedGameObject = _eventSystem.currentSelectedGameObject;
                _scrollToPage = 0;

                if (null != _selectedGameObject && null != _selectedGameObject.GetComponent<LevelButtonController>())
                {
                    _scrollToPage = (_selectedGameObject.GetComponent<LevelButtonController>().GetId()/2) + 1;
                }

                CurrentPack.GetComponent<ScrollSnapRect>().LerpToPage(_scrollToPage);
            }
        }

        /// <summary>
        /// Back closes the topmost layer in turn: the secondary popup, then the main popup
        /// (reselecting Play through CloseListener), then scrolls back to page 0. It quits only
        /// when already on page 0.
        /// </summary>
        private void CheckBackButtonClick()
        {
            if (_popupController.IsSecondaryPopupShown())
            {
                _popupController.HideSecondaryPopup();
            }
            else if (_popupController.IsPopupShown())
            {
                _popupController.HidePopup();
                CloseListener();
            }
            else
            {
                if (null == CurrentPack)
                {
                    return;
                }

                if (CurrentPack.GetComponent<ScrollSnapRect>().GetCurrentPage() == 0)
                {
                    Application.Quit();
                }
                else
                {
                    CurrentPack.GetComponent<ScrollSnapRect>().LerpToPage(0);

                    _playButton.Select();
                }
            }
        }

        /// <summary>
        /// IsPackUnlocked gates only pack 1; a locked pack shows the new-island popup instead of
        /// loading.
        /// </summary>
        public void PackButtonClickHandler(int packId)
        {
            if (IsPackUnlocked(packId))
            {
                LoadPack(packId);
            }
            else
            {
                // Pack is Locked
                _popupController.ShowPopupInfoNewIsland();
            }
        }

        /// <summary>
        /// Listeners are dropped first so gestures and data updates no longer reach this controller
        /// during the loading screen. The game scene loads in the callback, with pack and level
        /// read from user data.
        /// </summary>
        public void LevelSelectedListener()
        {
            RemoveListeners();
            _loadingScreenController.ShowWithText(PackId(), LevelId(), () => { SceneManager.LoadScene("GameScene"); });
        }

        /// <summary>
        /// Removing a handler that is not subscribed does nothing for C# delegates, so repeated
        /// calls and the later OnDestroy removal raise no error.
        /// </summary>
        private void RemoveListeners()
        {
            if (null != _gestureController)
            {
                _gestureController.BackListener -= CheckBackButtonClick;
                _gestureController.ClickListener -= ClickListener;
            }
            _userData.GetUserData().UserDataUpdatedAction -= UserDataUpdatedListener;
            CurrentPack.GetComponent<PackController>().LevelSelectedAction -= LevelSelectedListener;
        }

        /// <summary>
        /// Forwards the selected level button's id to the pack; with anything else selected the
        /// click is ignored.
        /// </summary>
        public void ClickListener()
        {
            GameObject selectedGameObject = _eventSystem.currentSelectedGameObject;
            if (null != selectedGameObject && selectedGameObject.GetComponent<LevelButtonController>() != null)
            {
                CurrentPack.GetComponent<PackController>().LevelButtonClickHandler(selectedGameObject.GetComponent<LevelButtonController>().GetId());
            }
        }

        /// <summary>
        /// Wipes saved user data and reloads the intro scene, so the menu rebuilds from the reset
        /// data.
        /// </summary>
        public void LockAllPacksButtonClickHandler()
        {
            _userData.DeleteData();
            SceneManager.LoadSceneAsync("IntroScene");
        }

        public void ShowSettingsPopup()
        {
            SettingsPopupController popupSettings = _popupController.ShowPopupSettingsSteam();
            // The settings popup reports apply, close, credits and video through these four
            // events.
            popupSettings.ApplyListener += ApplyListener;
            popupSettings.CloseListener += CloseListener;
            popupSettings.CreditsListener += CreditsListener;
            popupSettings.VideoListener += WatchVideoListener;
        }

        /// <summary>
        /// Like CreditsListener, leaves the scene only after removing listeners and hiding the
        /// popup.
        /// </summary>
        private void WatchVideoListener()
        {
            RemoveListeners();
            _popupController.HidePopup();
            SceneManager.LoadScene("StandaloneTrailerScene");
        }

        private void CreditsListener()
        {
            RemoveListeners();
            _popupController.HidePopup();
            SceneManager.LoadScene("CreditsScene");
        }


        /// <summary>
        /// SelectedLanguage is an index into the localization manager's language list, so it must
        /// lie within that list's range. Audio settings and level button texts are then refreshed.
        /// </summary>
        public void ApplyListener()
        {
            string languageName = LocalizationManager.GetAllLanguages()[_userData.SelectedLanguage];
            LocalizationManager.CurrentLanguage = languageName;
            _audioController.ApplySettings();
            CurrentPack.GetComponent<PackController>().InitButtonsText();
            _playButton.Select();
        }

        public void CloseListener()
        {
            _playButton.Select();
        }

        public void Rate()
        {
            Application.OpenURL(ParallyzedGooglePlayLink);
        }


        public void ButtonRoofbotPromoPressedListener()
        {
            _popupController.ShowPopupCrossPromo();
        }

        public void QuitButtonPressedHandler()
        {
            Application.Quit();
        }

        /// <summary>
        /// Up arrow or wheel up (a positive axis) goes to the previous screen; Down or wheel down
        /// goes to the next. A key and the wheel in the same frame move twice.
        /// </summary>
        public void CheckDesktopVersion()
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                CurrentPack.GetComponent<ScrollSnapRect>().PreviousScreen();
            }

            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                CurrentPack.GetComponent<ScrollSnapRect>().NextScreen();
            }

            if (Input.GetAxis("Mouse ScrollWheel") > 0f)
            {
                CurrentPack.GetComponent<ScrollSnapRect>().PreviousScreen();
            }

            if (Input.GetAxis("Mouse ScrollWheel") < 0f)
            {
                CurrentPack.GetComponent<ScrollSnapRect>().NextScreen();
            }
        }

        /// <summary>
        /// Gesture handlers are also removed here to cover exits that skip RemoveListeners, such as
        /// the reload in LockAllPacksButtonClickHandler.
        /// </summary>
        private void OnDestroy()
        {
            if (null != _gestureController)
            {
                _gestureController.BackListener -= CheckBackButtonClick;
                _gestureController.ClickListener -= ClickListener;
            }
        }

        public void ButtonPopupPurchaseCoinsPressedListener()
        {
            _popupController.ShowPopupPurchaseCoins();
        }

        public void ButtonPurchasePremiumPressedActionListener()
        {
            _popupController.ShowPopupPremium();
        }

        public void ButtonTestPopupPressedActionListener()
        {
            _testerController.TestPopupController.Show();
        }

        /// <summary>
        /// The current pack is the last played pack stored in user data.
        /// </summary>
        private int PackId()
        {
            return _userData.LastPlayedPackId;
        }

        private int LevelId()
        {
            return _userData.GetLastPlayedLevelId(PackId());
        }

        /// <summary>
        /// Only pack 1 has a condition: it is locked while level 4 of pack 0 is not unlocked and
        /// pack 0's last unlocked level is below 4. For example, last unlocked 3 with level 4
        /// locked gives false. Every other id returns true.
        /// </summary>
        private bool IsPackUnlocked(int packId)
        {
            bool result = true;
            if (packId == 1)
            {
                if ((!_userData.IsLevelUnlocked(0, 4)) && _userData.GetLastUnlockLevelId(0) < 4)
                {
                    result = false;
                }
            }

            return result;
        }
    }
}

/*
 * Creates popups from prefabs under one canvas and tracks at most two: the first one shown, and
 * one secondary popup above it that any further popup replaces. Game popups wire their buttons to
 * the GameController property, so it must be set before any of them is shown. Buttons and texts
 * are found by child name when the popup is created. HidePopup removes both layers, while the
 * close button of the simpler popups removes only its own layer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets._Scripts.Popup
{
    /// <summary>
    /// Kept with the other controllers. Shows one popup at a time from its prefab; a popup opened
    /// over another is the secondary one. Choices made in game popups reach the game through
    /// GameController, which each game scene sets.
    /// </summary>
    public class PopupController : MonoBehaviour
    {
        /// <summary>
        /// Parent of every popup instance.
        /// </summary>
        [SerializeField] private Transform _canvas;

        [SerializeField] private GameObject _popupPause;
        [SerializeField] private GameObject _popupLevelFailed;
        [SerializeField] private GameObject _popupLevelWin;
        [SerializeField] private GameObject _popupRevive;
        [SerializeField] private GameObject _popupTutorial;
        [SerializeField] private GameObject _popupTutorialEnd;
        [SerializeField] private GameObject _popupTutorialHedgehogJump;
        [SerializeField] private GameObject _popupSettings;
        [SerializeField] private GameObject _popupSettingsSteam;
        [SerializeField] private GameObject _popupPremium;
        [SerializeField] private GameObject _popupPurchaseCoins;
        [SerializeField] private GameObject _popupCrossPromo;
        [SerializeField] private GameObject _popupInfoNewIsland;

        /// <summary>
        /// These are compared through UnityEngine.Object equality, so a popup destroyed elsewhere
        /// also reads as not shown.
        /// </summary>
        private GameObject _popup;
        private GameObject _secondaryPopup;
        /// <summary>
        /// Set on the first show and not cleared in this class, so the hedgehog hint shows at most
        /// once per PopupController.
        /// </summary>
        private bool _isPopupTutorialHedgehogJumpShown;

        /// <summary>
        /// Read each time a game popup is shown, so a new game scene must set it before its popups
        /// appear.
        /// </summary>
        public GameController GameController { get; set; }

        public bool IsPopupShown()
        {
            return null != _popup;
        }

        public bool IsSecondaryPopupShown()
        {
            return null != _secondaryPopup;
        }

        /// <summary>
        /// The top popup: the secondary one while it is shown. Null when no popup is shown.
        /// </summary>
        public GameObject CurrentPopup()
        {
            return null != _secondaryPopup ? _secondaryPopup : _popup;
        }

        public void HidePopup()
        {
            HidePopup(null);
        }

        /// <summary>
        /// Removes both popups, then calls back, so the callback may open the next popup.
        /// </summary>
        public void HidePopup(System.Action onHidden)
        {
            HideSecondaryPopup();

            if (null != _popup)
            {
                Destroy(_popup);
                _popup = null;
            }

            if (null != onHidden)
            {
                onHidden();
            }
        }

        public void HideSecondaryPopup()
        {
            if (null != _secondaryPopup)
            {
                Destroy(_secondaryPopup);
                _secondaryPopup = null;
            }
        }

        public void ShowPopupPause()
        {
            GameObject popup = ShowPopup(_popupPause);
            // Resume hides the popups first and then unpauses. Restart and Menu leave closing to
            // what they load.
            AddButtonListener(popup, "ButtonResume", () => HidePopup(GameController.UnPauseGame));
            AddButtonListener(popup, "ButtonRestart", GameController.RestartLevel);
            AddButtonListener(popup, "ButtonMenu", GameController.LoadIntroScene);
        }

        public void ShowPopupLevelFailed(int percent, int attempts)
        {
            GameObject popup = ShowPopup(_popupLevelFailed);
            // E.g. 42 reads as "42%".
            SetText(popup, "TextPercent", percent + "%");
            SetText(popup, "TextAttempts", attempts.ToString());
            AddButtonListener(popup, "ButtonRestart", GameController.RestartLevel);
            AddButtonListener(popup, "ButtonMenu", GameController.LoadIntroScene);
        }

        public void ShowPopupLevelWin(int attempts)
        {
            GameObject popup = ShowPopup(_popupLevelWin);
            SetText(popup, "TextAttempts", attempts.ToString());
            AddButtonListener(popup, "ButtonNext", GameController.LoadNextScene);
            AddButtonListener(popup, "ButtonRestart", GameController.RestartLevel);
            AddButtonListener(popup, "ButtonMenu", GameController.LoadIntroScene);
        }

        public void ShowPopupRevive(int remainPercent)
        {
            PopupReviveController revive = ShowPopup(_popupRevive).GetComponent<PopupReviveController>();
            revive.SetData(remainPercent);
            // Closing and running out of time both hide every popup and then show the level failed
            // popup.
            revive.CloseButtonPressedAction = () => HidePopup(GameController.ShowPopupLevelFailed);
            revive.TimeOverAction = revive.CloseButtonPressedAction;
            revive.ButtonWatchVideoPressedAction = () => HidePopup(GameController.ShowHeyzapRewardVideo);
            // Unlike the other choices, the free revive does not hide the popup here.
            revive.ButtonFreeRevivePressedAction = GameController.ContinuePlaying;
            // With the revive popup shown, the coin purchase opens as the secondary popup over it.
            revive.ButtonCoinsPressedAction = ShowPopupPurchaseCoins;
        }

        public void ShowPopupTutorial()
        {
            ShowPopup(_popupTutorial).GetComponent<PopupTutorialController>().CloseButtonPressedAction =
                GameController.ContinueTutorial;
        }

        public void ShowPopupTutorialEnd()
        {
            ShowPopup(_popupTutorialEnd).GetComponent<PopupEndTutorialController>().CloseButtonPressedAction =
                GameController.ContinuePlayingAfterTutorialPopupEndClose;
        }

        public bool IsPopupTutorialHedgehogJumpCanBeShown()
        {
            return !_isPopupTutorialHedgehogJumpShown;
        }

        public void ShowPopupTutorialHedgehogJump()
        {
            // Set before showing, so the hint counts as shown even if the popup is closed at once.
            _isPopupTutorialHedgehogJumpShown = true;
            ShowPopup(_popupTutorialHedgehogJump).GetComponent<PopupTutorialHedgehogJump>().ButtonOkPressedAction =
                GameController.ShowPopupLevelFailed;
        }

        public void ShowPopupSettings()
        {
            ShowPopup(_popupSettings);
        }

        public SettingsPopupController ShowPopupSettingsSteam()
        {
            SettingsPopupController settings = ShowPopup(_popupSettingsSteam).GetComponent<SettingsPopupController>();
            // Closing the settings removes both layers, not only the settings popup.
            settings.CloseListener += HidePopup;
            return settings;
        }

        public void ShowPopupPremium()
        {
            ShowPopupWithCloseButton(_popupPremium);
        }

        public void ShowPopupPurchaseCoins()
        {
            ShowPopupWithCloseButton(_popupPurchaseCoins);
        }

        public void ShowPopupCrossPromo()
        {
            ShowPopupWithCloseButton(_popupCrossPromo);
        }

        public void ShowPopupInfoNewIsland()
        {
            ShowPopupWithCloseButton(_popupInfoNewIsland);
        }

        /// <summary>
        /// With a popup already shown, the new one replaces the secondary popup.
        /// </summary>
        private GameObject ShowPopup(GameObject prefab)
        {
            GameObject popup = (GameObject) Instantiate(prefab, _canvas);

            // E.g. Pause shown, then Settings: Settings becomes secondary. Then Premium: Settings
            // is destroyed and Premium takes its place, while Pause stays.
            if (IsPopupShown())
            {
                HideSecondaryPopup();
                _secondaryPopup = popup;
            }
            else
            {
                _popup = popup;
            }

            return popup;
        }

        /// <summary>
        /// Closing a secondary popup leaves the popup under it.
        /// </summary>
        private void ShowPopupWithCloseButton(GameObject prefab)
        {
            GameObject popup = ShowPopup(prefab);
            AddButtonListener(popup, "ButtonClose", delegate
            {
                // The captured instance tells which layer this popup is. Closing the first popup
                // also removes any secondary one above it.
                if (popup == _secondaryPopup)
                {
                    HideSecondaryPopup();
                }
                else
                {
                    HidePopup();
                }
            });
        }

        private void AddButtonListener(GameObject popup, string buttonName, UnityAction listener)
        {
            // Transform.Find matches a child by name or path; a missing child makes this throw.
            popup.transform.Find(buttonName).GetComponent<Button>().onClick.AddListener(listener);
        }

        private void SetText(GameObject popup, string textName, string text)
        {
            popup.transform.Find(textName).GetComponent<Text>().text = text;
        }
    }
}

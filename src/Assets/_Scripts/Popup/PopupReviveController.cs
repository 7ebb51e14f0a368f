/*
 * Runs a revive offer popup with a countdown bar. Start chooses which of the free, video and coin
 * buttons to show. Update fills the bar over _fillTime seconds. The video, coin and free revive
 * presses stop the fill, and so does the end of the countdown; each press, including close, raises
 * its own public Action for the owner to handle. The free revive is offered only while
 * UserData.IsFreeReviveShown is false, and while it is offered the other buttons stay hidden and
 * the countdown cannot end the popup. The back gesture is hooked only once the close button
 * appears.
 */
using System;
using Assets._Scripts.Control;
using Assets._Scripts.Data;
using Assets._Scripts.Util;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Time = UnityEngine.Time;

namespace Assets._Scripts.Popup
{
    public class PopupReviveController : MonoBehaviour
    {
        [SerializeField] private Button _buttonClose;
        [SerializeField] private Button _buttonWatchVideo;
        [SerializeField] private Button _buttonCoins;
        [SerializeField] private Button _buttonReviveFree;
        [SerializeField] private GameObject _tabCoin;
        [SerializeField] private Image _imageScript;
        [SerializeField] private Text _textCoins;
        [SerializeField] private Text _remainPercent;

        public Action CloseButtonPressedAction;
        public Action ButtonWatchVideoPressedAction;
        public Action TimeOverAction;
        public Action ButtonCoinsPressedAction;
        public Action ButtonFreeRevivePressedAction;

        /// <summary>
        /// Length of the countdown in seconds. Update adds 1/_fillTime of the bar per second, so
        /// the default 4 adds 0.25 per second and fills the bar in four seconds.
        /// </summary>
        [SerializeField] private int _fillTime = 4;

        /// <summary>
        /// Cleared by the video, coin and free revive presses and by TimeOver; once false, Update
        /// leaves the bar where it is.
        /// </summary>
        private bool _isProgressCanFill;

        private UserData _userData;
        private AdController _adController;
        private ApplicationController _applicationController;
        private GesturesController _gesturesController;
        
        /// <summary>
        /// Keeps Update from calling ShowCloseButton again on later frames after the bar has passed
        /// the halfway point.
        /// </summary>
        private bool _isCloseButtonShown;

        private void Awake()
        {
            _userData = FindObjectOfType<UserData>();
            _adController = FindObjectOfType<AdController>();
            _applicationController = FindObjectOfType<ApplicationController>();
            _gesturesController = FindObjectOfType<GesturesController>();
        }

        private void Start()
        {
            UIUtils.SetHighlight();

            // The close button appears only through ShowCloseButton: halfway through the
            // countdown, or after the video button is pressed.
            _buttonClose.gameObject.SetActive(false);

            _imageScript.fillAmount = 0;
            _isProgressCanFill = true;

            _textCoins.text = _userData.Coins.ToString();

            // Without coins, the video button is the only paid option and moves to x = -5. With
            // coins and an ad available, the video button is turned on and the coins button keeps
            // its scene state. Otherwise the coins button moves to x = -5 and is shown alone.
            if (!_applicationController.IsCoinsAvailable())
            {
                _tabCoin.SetActive(false);
                _buttonCoins.gameObject.SetActive(false);
                _buttonWatchVideo.transform.localPosition =
                    new Vector2(-5, _buttonWatchVideo.transform.localPosition.y);
                _buttonWatchVideo.gameObject.SetActive(true);
            }
            else if (_adController.IsPopupReviveButtonVideoAvailable())
            {
                _buttonWatchVideo.gameObject.SetActive(true);
            }
            else
            {
                _buttonWatchVideo.gameObject.SetActive(false);
                _buttonCoins.transform.localPosition =
                    new Vector2(-5, _buttonCoins.transform.localPosition.y);
                _buttonCoins.gameObject.SetActive(true);
            }
            
            // Once the free revive has been used, the layout chosen above stays. Before that, the
            // popup offers only the free revive and hides everything set up above.
            if (_userData.IsFreeReviveShown)
            {
                _buttonReviveFree.gameObject.SetActive(false);
                return;
            }

            _buttonReviveFree.gameObject.SetActive(true);
            _buttonClose.gameObject.SetActive(false);
            _buttonWatchVideo.gameObject.SetActive(false);
            _buttonCoins.gameObject.SetActive(false);
            _tabCoin.SetActive(false);
        }

        private void BackButtonPressedListener()
        {
            ButtonClosePressedListener();
        }

        private void RemoveListeners()
        {
            // The GesturesController found in Awake may be missing or already destroyed by
            // OnDestroy, and Unity's overloaded comparison covers both cases.
            if (null != _gesturesController)
            {
                _gesturesController.BackListener -= BackButtonPressedListener;
            }
        }

        public void UpdateCoins()
        {
            // Animates the coin label to the current balance over 1.3 seconds with DOTween,
            // scrambling digits with a bouncing ease. Start sets the label only once, so call this
            // after the balance changes.
            _textCoins.DOText(
                    _userData.Coins.ToString(),
                    1.3f,
                    true,
                    ScrambleMode.Numerals)
                .SetEase(Ease.InOutBounce);
        }

        private void Update()
        {
            if (!_isProgressCanFill)
            {
                return;
            }

            if (_imageScript.fillAmount < 1)
            {
                // With _fillTime 4 and a 60 fps frame (deltaTime about 0.0167), each frame adds
                // about 0.0042, so the bar reaches 1 after four seconds.
                _imageScript.fillAmount += 1f / _fillTime * Time.deltaTime;

                // At the halfway point (2 seconds with the default) the close button is offered,
                // but only when the free revive is no longer on offer.
                if (!_isCloseButtonShown && _imageScript.fillAmount >= 0.5f && _userData.IsFreeReviveShown)
                {
                    ShowCloseButton();
                }
            }
            else
            {
                TimeOver();
            }
        }

        public void TimeOver()
        {
            // While the free revive is on offer, this returns without clearing _isProgressCanFill,
            // so Update keeps calling it on each frame with the bar full.
            if (!_userData.IsFreeReviveShown)
            {
                return;
            }
            
            RemoveListeners();

            _isProgressCanFill = false;

            if (TimeOverAction != null)
            {
                TimeOverAction();
            }
        }

        public void SetData(int remainPercent)
        {
            // The localized RemainProgress text has each '#' replaced by the number and is then
            // upper-cased; for 37, '#' becomes 37.
            var text = ScriptLocalization.Get("RemainProgress");
            text = text.Replace("#", remainPercent.ToString());
            _remainPercent.text = text.ToUpper();
        }

        public void ButtonWatchVideoPressedListener()
        {
            _isProgressCanFill = false;
            // Stops the countdown but still offers the close button. The back gesture hooked here
            // stays hooked until close, coin, free revive, TimeOver or OnDestroy removes it.
            ShowCloseButton();

            if (ButtonWatchVideoPressedAction != null)
            {
                ButtonWatchVideoPressedAction();
            }
        }

        public void ButtonClosePressedListener()
        {
            RemoveListeners();

            if (CloseButtonPressedAction != null)
            {
                CloseButtonPressedAction();
            }
        }

        public void ButtonCoinsPressedListener()
        {
            RemoveListeners();
            
            _isProgressCanFill = false;

            if (ButtonCoinsPressedAction != null)
            {
                ButtonCoinsPressedAction();
            }
        }

        public void ButtonFreeRevivePressedListener()
        {
            RemoveListeners();
            
            _isProgressCanFill = false;

            // Recording the use makes later popups skip the free offer in Start. It also lets the
            // halfway close button and TimeOver take effect again.
            _userData.IsFreeReviveShown = true;
            if (ButtonFreeRevivePressedAction != null)
            {
                ButtonFreeRevivePressedAction();
            }
        }

        private void ShowCloseButton()
        {
            _isCloseButtonShown = true;
            _buttonClose.gameObject.SetActive(true);
            // Removing before adding keeps the handler registered only once, even when both the
            // halfway point and a video press call this.
            _gesturesController.BackListener -= BackButtonPressedListener;
            _gesturesController.BackListener += BackButtonPressedListener;
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }
    }
}

/*
 * Fills one pack's level buttons from UserData and turns their clicks into level choices. InitPack
 * gives UserData the pack's level count, then sets each button's lock, passed mark and localized
 * label. A click on an unlocked level stores it as last played and raises LevelSelectedAction. A
 * click on a locked level that UserData says cannot be unlocked opens the premium popup. Any other
 * locked click does nothing.
 */
using Assets._Scripts.Data;
using Assets._Scripts.Popup;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Pack
{
    /// <summary>
    /// One pack of level pages: the pack id is the one IntroController.LoadPack gives InitPack, page 0
    /// of the scroll content is the menu layer and the level buttons follow, two a page.
    /// </summary>
    public class PackController : MonoBehaviour
    {
        public System.Action LevelSelectedAction;

        [SerializeField] private LevelButtonController[] _levelButtons;

        private int _packId;
        private UserData _userData;
        private PopupController _popupController;

        private void Awake()
        {
            _userData = FindObjectOfType<UserData>();
            _popupController = FindObjectOfType<PopupController>();
        }

        public void InitPack(int packId)
        {
            _packId = packId;
            // The button count is the level count handed to UserData, so the serialized button
            // array sets the size of the pack.
            _userData.InitPack(_packId, _levelButtons.Length, 0);
            InitButtons();
            InitButtonsText();
        }

        public void InitButtons()
        {
            foreach (LevelButtonController button in _levelButtons)
            {
                int id = button.GetId();
                bool isUnlocked = _userData.IsLevelUnlocked(_packId, id);
                // A level locked behind premium stays clickable, so it can offer the premium popup.
                button.GetComponent<Button>().interactable = isUnlocked || !_userData.IsCanUnlockLevel(_packId, id);
                button.SetState(isUnlocked, _userData.IsLevelPassed(_packId, id));
            }
        }

        public void InitButtonsText()
        {
            foreach (LevelButtonController button in _levelButtons)
            {
                // Ids count from 0, so id 2 reads as level 3.
                button.SetText(ScriptLocalization.Get("Level") + " " + (button.GetId() + 1));
            }
        }

        public int GetButtonsCount()
        {
            return _levelButtons.Length;
        }

        public void SelectLevel(int levelId)
        {
            SelectLevelButton(levelId);
        }

        public void SelectLevelButton(int levelId)
        {
            // Indexes the array by level id, so ids must match array positions; an id outside the
            // array throws.
            _levelButtons[levelId].GetComponent<Button>().Select();
        }

        public void LevelButtonClickHandler(int levelId)
        {
            if (_userData.IsLevelUnlocked(_packId, levelId))
            {
                _userData.SetLastPlayedLevel(_packId, levelId);

                if (null != LevelSelectedAction)
                {
                    LevelSelectedAction();
                }
            }
            else if (!_userData.IsCanUnlockLevel(_packId, levelId))
            {
                _popupController.ShowPopupPremium();
            }
        }

        public void SetUiButtons(GameObject uiButtons)
        {
            // Passing false keeps the object's local layout, and first sibling puts it before the
            // level buttons in the content.
            uiButtons.transform.SetParent(GetComponent<ScrollRect>().content, false);
            uiButtons.transform.SetAsFirstSibling();
            uiButtons.transform.localPosition = Vector3.zero;
        }
    }
}

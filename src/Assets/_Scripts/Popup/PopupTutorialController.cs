/*
 * Tutorial popup whose close press asks the scene's PopupController to hide it, and raises
 * CloseButtonPressedAction only after the hide completes.
 */
using System;
using Assets._Scripts.Util;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Popup
{
    public class PopupTutorialController : MonoBehaviour
    {
        [SerializeField] private Button _mainButton;
        
        public System.Action CloseButtonPressedAction;
        
        public void Start()
        {
            UIUtils.SetHighlight();
        }

        public void CloseButtonPressedListener()
        {
            // PopupController is looked up on each press rather than cached, and hiding is passed
            // a callback so listeners run afterwards.
            FindObjectOfType<PopupController>().HidePopup(PopupHidedWithCloseButtonPressed);
        }

        private void PopupHidedWithCloseButtonPressed()
        {
            if (CloseButtonPressedAction != null)
            {
                CloseButtonPressedAction();
            }
        }

        public void SetData()
        {
        }
    }
}

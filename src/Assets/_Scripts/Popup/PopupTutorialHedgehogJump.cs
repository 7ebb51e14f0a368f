/*
 * Tutorial popup with one OK button. The press hides the popup through PopupController, and
 * ButtonOkPressedAction is raised from the hide callback, so listeners run only after the popup is
 * gone.
 */
using System;
using Assets._Scripts.Data;
using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts.Popup
{
    public class PopupTutorialHedgehogJump : MonoBehaviour
    {
        public System.Action ButtonOkPressedAction;

        private PopupController _popupController;

        private void Awake()
        {
            // Cached once here; ButtonOkPressedListener relies on it being found.
            _popupController = FindObjectOfType<PopupController>();
        }

        private void Start()
        {
            UIUtils.SetHighlight();
        }

        public void ButtonOkPressedListener()
        {
            _popupController.HidePopup(PopupHidedWithButtonOkPressedAction);
        }

        private void PopupHidedWithButtonOkPressedAction()
        {
            if (ButtonOkPressedAction != null)
            {
                ButtonOkPressedAction();
            }
        }
    }
}

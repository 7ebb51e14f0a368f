using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts.Popup
{
    public class PopupEndTutorialController : MonoBehaviour
    {
        public System.Action CloseButtonPressedAction;

        private void Start()
        {
            UIUtils.SetHighlight();
        }

        public void CloseButtonPressedListener()
        {
            // The close action runs from the HidePopup callback, after the popup is gone.
            FindObjectOfType<PopupController>().HidePopup(PopupHidedWithCloseButtonPressed);
        }

        private void PopupHidedWithCloseButtonPressed()
        {
            if (null != CloseButtonPressedAction)
            {
                CloseButtonPressedAction();
            }
        }
    }
}

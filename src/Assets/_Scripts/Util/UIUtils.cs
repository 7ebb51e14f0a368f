using Assets._Scripts.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Util
{
    public static class UIUtils
    {
        /// <summary>
        /// Selects the first active button of the top popup, so keys and pads can reach it.
        /// </summary>
        public static void SetHighlight()
        {
            GameObject popup = Object.FindObjectOfType<PopupController>().CurrentPopup();
            if (null == popup)
            {
                return;
            }

            Button[] buttons = popup.GetComponentsInChildren<Button>();
            if (0 < buttons.Length)
            {
                buttons[0].Select();
            }
        }
    }
}

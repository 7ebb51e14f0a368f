using UnityEngine;

namespace Assets._Scripts.Tester
{
    /// <summary>
    /// Test-mode panel; it starts inactive and opens from the menu's test button.
    /// </summary>
    public class TestPopupController : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}

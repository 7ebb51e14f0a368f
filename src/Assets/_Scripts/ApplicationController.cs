using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts
{
    /// <summary>
    /// Build flags set in the first scene, which holds the kept controllers. Start leaves that
    /// scene for the menu, so the menu can be reloaded without copies of the controllers.
    /// </summary>
    public class ApplicationController : MonoBehaviour
    {
        [SerializeField] private bool _isTestMode;
        [SerializeField] private bool _isCoinsAvailable;
        [SerializeField] private bool _isPremiumVersionAvailable;
        [SerializeField] private bool _isPopupReviveAvailable;

        /// <summary>
        /// Set when the next level is locked, so the menu opens at that level.
        /// </summary>
        public bool GoToLockedLevel { get; set; }

        private void Start()
        {
            SceneManager.LoadScene("IntroScene");
        }

        public bool IsTestMode()
        {
            return _isTestMode;
        }

        public bool IsCoinsAvailable()
        {
            return _isCoinsAvailable;
        }

        public bool IsPremiumVersionAvailable()
        {
            return _isPremiumVersionAvailable;
        }

        public bool IsPopupReviveAvailable()
        {
            return _isPopupReviveAvailable;
        }
    }
}

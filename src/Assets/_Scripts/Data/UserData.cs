/*
 * Wraps a UserDataController behind a MonoBehaviour so scene objects can find it with
 * FindObjectOfType. Awake picks the controller subclass for the running platform and hands it the
 * scene's GeneralController. Each property and method then forwards to that controller unchanged,
 * adding no checks or caching. Awake must therefore run before any member is used, since until
 * then the controller field is null.
 */
using UnityEngine;

namespace Assets._Scripts.Data
{
    /// <summary>
    /// The scenes' access to user data: Awake makes the running platform's controller, and every
    /// member reads or changes that controller's data.
    /// </summary>
    public class UserData : MonoBehaviour
    {
        private UserDataController _controller;

        #region Unity Methods

        private void Awake()
        {
            // Looked up before the switch so every platform controller gets the same
            // GeneralController.
            var controllers = FindObjectOfType<GeneralController>();
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    _controller = new AndroidUserDataController(controllers);
                    break;
                case RuntimePlatform.IPhonePlayer:
                    _controller = new IosUserDataController(controllers);
                    break;
                case RuntimePlatform.tvOS:
                    _controller = new TvOsUserDataController(controllers);
                    break;
                // Any platform not listed, including the editor and standalone builds, gets the
                // desktop controller.
                default:
                    _controller = new DesktopUserDataController(controllers);
                    break;
            }
        }

        #endregion

        #region Properties

        public int SelectedResolution { get => _controller.SelectedResolution; set => _controller.SelectedResolution = value; }

        public bool IsFullScreenEnabled { get => _controller.IsFullScreenEnabled; set => _controller.IsFullScreenEnabled = value; }

        public bool IsMusicOn { get => _controller.IsMusicOn; set => _controller.IsMusicOn = value; }

        public bool IsSoundOn { get => _controller.IsSoundOn; set => _controller.IsSoundOn = value; }

        public int SelectedLanguage { get => _controller.SelectedLanguage; set => _controller.SelectedLanguage = value; }

        public int LastPlayedPackId { get => _controller.LastPlayedPackId; set => _controller.LastPlayedPackId = value; }

        /// <summary>
        /// Coins and NoAdsBought are read-only here; the controller's Coins setter is protected and
        /// nothing in this class writes NoAdsBought.
        /// </summary>
        public int Coins => _controller.Coins;

        public bool NoAdsBought => _controller.NoAdsBought;

        public bool IsFreeReviveShown { get => _controller.IsFreeReviveShown; set => _controller.IsFreeReviveShown = value; }

        public bool IsPremiumVersion { get => _controller.IsPremiumVersion; set => _controller.IsPremiumVersion = value; }

        public int PackMaxCount { get => _controller.PackMaxCount; set => _controller.PackMaxCount = value; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gives callers such as AdController direct access to the controller, including members
        /// this class does not forward, like IsTrailerShown.
        /// </summary>
        public UserDataController GetUserData() => _controller;

        public void Init() => _controller.Init();

        public void DeleteData() => _controller.DeleteData();

        /// <summary>
        /// Forwards to the controller, which fills the pack's progression and saves it at once.
        /// </summary>
        public void InitPack(int packId, int levelCount, int lastUnlockLevelId) =>
            _controller.InitPack(packId, levelCount, lastUnlockLevelId);

        public int GetLevelCount(int packId) => _controller.GetLevelCount(packId);

        public int GetLastUnlockLevelId(int packId) => _controller.GetLastUnlockLevelId(packId);

        /// <summary>
        /// True only for the last 0-based level id: in a pack of 10 levels, level 9.
        /// </summary>
        public bool IsLastLevel(int packId, int levelId) => _controller.IsLastLevel(packId, levelId);

        public int GetLastPlayedLevelId(int packId) => _controller.GetLastPlayedLevelId(packId);

        public void SetLastPlayedLevel(int packId, int levelId) => _controller.SetLastPlayedLevel(packId, levelId);

        public bool IsLevelUnlocked(int packId, int levelId) => _controller.IsLevelUnlocked(packId, levelId);

        public bool IsLevelPassed(int packId, int levelId) => _controller.IsLevelPassed(packId, levelId);

        /// <summary>
        /// Advances LastPlayedPackId only while it stays below PackMaxCount, so PackMaxCount must
        /// be set first or the pack never changes.
        /// </summary>
        public void GotoNextPack() => _controller.GotoNextPack();

        /// <summary>
        /// A percent below 100 only records and saves; 100 also unlocks the next level where
        /// allowed and goes through SaveInServer.
        /// </summary>
        public void SetLevelPassedDistancePercent(int packId, int levelId, int percent, float distance) =>
            _controller.SetLevelPassedDistancePercent(packId, levelId, percent, distance);

        public int GetLevelAttemptCount(int packId, int levelId) => _controller.GetLevelAttemptCount(packId, levelId);

        public void IncrementLevelAttemptCount(int packId, int levelId) => _controller.IncrementLevelAttemptCount(packId, levelId);

        /// <summary>
        /// Adds to the level's die count and to the overall DieCount, then updates the die
        /// achievements.
        /// </summary>
        public void IncrementLevelDieCount(int packId, int levelId) => _controller.IncrementLevelDieCount(packId, levelId);

        public bool IsCanUnlockLevel(int packId, int levelId) => _controller.IsCanUnlockLevel(packId, levelId);

        public void IncreaseSwitchCount(int count) => _controller.IncreaseSwitchCount(count);

        public void IncreaseJumpCount(int count) => _controller.IncreaseJumpCount(count);

        public void IncreaseAirSwitchCount(int count) => _controller.IncreaseAirSwitchCount(count);

        #endregion
    }
}

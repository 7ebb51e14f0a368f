/*
 * Submits per-level scores to the platform leaderboard. LeaderboardController turns a level number
 * into an ID from LeaderboardId and forwards the score to Game Center on an iPhone player or to
 * Google Play Games on Android, doing nothing on other platforms. LeaderboardId is built in Start
 * and picks its ID set once by platform. LoadGooglePlay asks Google Play to load leaderboards and
 * drops its callback after the first result, and Show opens the shared leaderboard UI with no
 * platform check.
 */
namespace Assets._Scripts.GameServices
{
    using UnityEngine;

    public class LeaderboardController : MonoBehaviour
    {

        #region Member Variables

        private NativesController _nativesController;
        /// <summary>
        /// Stays null until Start runs, and SubmitCompleteLevelScore dereferences it, so scores
        /// submitted earlier throw a NullReferenceException.
        /// </summary>
        private LeaderboardId _leaderboardsId;


        #endregion

        #region UnityMethods

        private void Awake()
        {
            _nativesController = FindObjectOfType<NativesController>();
        }

        private void Start()
        {
            _leaderboardsId = new LeaderboardId();
        }

        #endregion

        #region Google Play Methods

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription when this is called
        /// more than once.
        /// </summary>
        public void LoadGooglePlay()
        {
            GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
            GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;

            GooglePlayManager.Instance.LoadLeaderBoards();
        }

        private void OnLeaderBoardsLoaded(GooglePlayResult result)
        {
            // The result is not inspected; the handler detaches after the first load whatever its
            // outcome, and LoadGooglePlay attaches it again.
            GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
        }

        #endregion

        #region Public Methods

        public void Show()
        {
            // This call goes through UM_GameServiceManager with no Application.platform check,
            // unlike SubmitScore.
            UM_GameServiceManager.Instance.ShowLeaderBoardsUI();
        }

        /// <summary>
        /// Uses the same mapping as the achievement list: levelId 2 goes to index 0
        /// (CompleteLevel1), levelId 1 or lower returns without submitting, and a levelId above 25
        /// throws IndexOutOfRangeException. Unlike the achievement method, there is no separate id
        /// check.
        /// </summary>
        public void SubmitCompleteLevelScore(int levelId, int score)
        {
            if (1 >= levelId) return;

            int indexOfList = levelId - 2;
            string leaderboardId = _leaderboardsId.CompleteLevelList[indexOfList];
            SubmitScore(leaderboardId, score);
        }

        /// <summary>
        /// Takes a raw leaderboard ID, so a caller can submit to any board without the level
        /// mapping.
        /// </summary>
        public void SubmitScore(string leaderboardId, int score)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Game Center receives the score divided by 100 as a double while Google Play
                // receives the raw int, so a score of 1234 is reported as 12.34 on iPhone and as
                // 1234 on Android.
                GameCenterManager.ReportScore(score / 100.0, leaderboardId);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                GooglePlayManager.Instance.SubmitScoreById(leaderboardId, score);
            }
        }

        #endregion
    }

    /// <summary>
    /// Built the same way as AchievementsId: Android gets its own strings, and every other
    /// platform, including the editor, gets the iOS strings.
    /// </summary>
    public class LeaderboardId
    {
        public LeaderboardId()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                InitAndroid();
            }
            else
            {
                InitIOS();
            }
            // This must follow the platform init, because the array captures the property values
            // current at that moment.
            InitLevelCompleteAchievementList();
        }

        public string CompleteLevel1 { get; private set; }
        public string CompleteLevel2 { get; private set; }
        public string CompleteLevel3 { get; private set; }
        public string CompleteLevel4 { get; private set; }
        public string CompleteLevel5 { get; private set; }
        public string CompleteLevel6 { get; private set; }
        public string CompleteLevel7 { get; private set; }
        public string CompleteLevel8 { get; private set; }
        public string CompleteLevel9 { get; private set; }
        public string CompleteLevel10 { get; private set; }
        public string CompleteLevel11 { get; private set; }
        public string CompleteLevel12 { get; private set; }
        public string CompleteLevel13 { get; private set; }
        public string CompleteLevel14 { get; private set; }
        public string CompleteLevel15 { get; private set; }
        public string CompleteLevel16 { get; private set; }
        public string CompleteLevel17 { get; private set; }
        public string CompleteLevel18 { get; private set; }
        public string CompleteLevel19 { get; private set; }
        public string CompleteLevel20 { get; private set; }
        public string CompleteLevel21 { get; private set; }
        public string CompleteLevel22 { get; private set; }
        public string CompleteLevel23 { get; private set; }
        public string CompleteLevel24 { get; private set; }
        public string[] CompleteLevelList { get; private set; }

        private void InitAndroid()
        {
            CompleteLevel1 = "CgkI2s_TqewUEAIQGQ";
            CompleteLevel2 = "CgkI2s_TqewUEAIQGg";
            CompleteLevel3 = "CgkI2s_TqewUEAIQGw";
            CompleteLevel4 = "CgkI2s_TqewUEAIQHA";
            CompleteLevel5 = "CgkI2s_TqewUEAIQHQ";
            CompleteLevel6 = "CgkI2s_TqewUEAIQHg";
            CompleteLevel7 = "CgkI2s_TqewUEAIQHw";
            CompleteLevel8 = "CgkI2s_TqewUEAIQIA";
            CompleteLevel9 = "CgkI2s_TqewUEAIQIQ";
            CompleteLevel10 = "CgkI2s_TqewUEAIQIg";
            CompleteLevel11 = "CgkI2s_TqewUEAIQIw";
            CompleteLevel12 = "CgkI2s_TqewUEAIQJA";
            CompleteLevel13 = "CgkI2s_TqewUEAIQJQ";
            CompleteLevel14 = "CgkI2s_TqewUEAIQJg";
        }

        private void InitIOS()
        {
            // Must match IDs on GameCenter - iTunes Connect
            CompleteLevel1 = "com.miridex.parallyzed.leaderboard.level1";
            CompleteLevel2 = "com.miridex.parallyzed.leaderboard.level2";
            CompleteLevel3 = "com.miridex.parallyzed.leaderboard.level3";
            CompleteLevel4 = "com.miridex.parallyzed.leaderboard.level4";
            CompleteLevel5 = "com.miridex.parallyzed.leaderboard.level5";
            CompleteLevel6 = "com.miridex.parallyzed.leaderboard.level6";
            CompleteLevel7 = "com.miridex.parallyzed.leaderboard.level7";
            CompleteLevel8 = "com.miridex.parallyzed.leaderboard.level8";
            CompleteLevel9 = "com.miridex.parallyzed.leaderboard.level9";
            CompleteLevel10 = "com.miridex.parallyzed.leaderboard.level10";
            CompleteLevel11 = "com.miridex.parallyzed.leaderboard.level11";
            CompleteLevel12 = "com.miridex.parallyzed.leaderboard.level12";
            CompleteLevel13 = "com.miridex.parallyzed.leaderboard.level13";
            CompleteLevel14 = "com.miridex.parallyzed.leaderboard.level14";
            CompleteLevel15 = "com.miridex.parallyzed.leaderboard.level15";
            CompleteLevel16 = "com.miridex.parallyzed.leaderboard.level16";
            CompleteLevel17 = "com.miridex.parallyzed.leaderboard.level17";
            CompleteLevel18 = "com.miridex.parallyzed.leaderboard.level18";
            CompleteLevel19 = "com.miridex.parallyzed.leaderboard.level19";
            CompleteLevel20 = "com.miridex.parallyzed.leaderboard.level20";
            CompleteLevel21 = "com.miridex.parallyzed.leaderboard.level21";
            CompleteLevel22 = "com.miridex.parallyzed.leaderboard.level22";
            CompleteLevel23 = "com.miridex.parallyzed.leaderboard.level23";
            CompleteLevel24 = "com.miridex.parallyzed.leaderboard.level24";
        }

        /// <summary>
        /// Fills the list in level order, so index 0 is CompleteLevel1 and
        /// SubmitCompleteLevelScore's levelId-2 index lines up with it.
        /// </summary>
        private void InitLevelCompleteAchievementList()
        {
            string[] levelCompleteAchievementList =
            {
                CompleteLevel1, CompleteLevel2, CompleteLevel3,
                CompleteLevel4, CompleteLevel5, CompleteLevel6,
                CompleteLevel7, CompleteLevel8, CompleteLevel9,
                CompleteLevel10, CompleteLevel11, CompleteLevel12,
                CompleteLevel13, CompleteLevel14, CompleteLevel15,
                CompleteLevel16, CompleteLevel17, CompleteLevel18,
                CompleteLevel19, CompleteLevel20, CompleteLevel21,
                CompleteLevel22, CompleteLevel23, CompleteLevel24
            };

            CompleteLevelList = levelCompleteAchievementList;
        }
    }
}

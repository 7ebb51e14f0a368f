/*
 * Sends game events to the platform achievement services. On an iPhone player it reports to Game
 * Center, on Android it reports to Google Play Games, and on other platforms the unlock, increment
 * and status calls do nothing. AchievementsController builds an AchievementsId in Start, which
 * picks the platform's ID strings once, and every helper looks its IDs up there. Unlocks and
 * status checks read each service's own record of an achievement, and a missing record counts as
 * locked. The platinum check combines the level-complete list with four top-tier achievements
 * before it unlocks anything.
 */
namespace Assets._Scripts.GameServices
{
    /// <summary>
    /// Do not unlock the same platinum more than once (spam the cloud),
    /// it's not allowed: http://goo.gl/pYpR9K
    /// Also try to reuse any achivement you can
    /// </summary>
    using System;

    using UnityEngine;

    /// <summary>
    /// GeneralController exposes the instance it finds with FindObjectOfType, so other scripts
    /// reach achievements through that one reference.
    /// </summary>
    public class AchievementsController : MonoBehaviour
    {

        #region Member Variables

        private NativesController _nativesController;
        /// <summary>
        /// Stays null until Start runs, and every Increment and Unlock helper dereferences it, so
        /// calling them from another object's Awake throws a NullReferenceException.
        /// </summary>
        private AchievementsId _achievementsId;

        #endregion

        #region UnityMethods

        private void Awake()
        {
            _nativesController = FindObjectOfType<NativesController>();
        }
        // Use this for initialization
        private void Start()
        {
            // The platform branch inside AchievementsId runs once here, so the IDs stay fixed for
            // this object's lifetime.
            _achievementsId = new AchievementsId();
        }

        #endregion

        #region Load Google Play Manager

        /// <summary>
        /// Removing each handler before adding it keeps exactly one subscription when this is
        /// called more than once, because removing a handler that was never added does nothing in
        /// C#.
        /// </summary>
        public void LoadGooglePlay()
        {
            GooglePlayManager.ActionAchievementsLoaded -= OnAchivmentsLoaded;
            GooglePlayManager.ActionAchievementsLoaded += OnAchivmentsLoaded;

            GooglePlayManager.ActionAchievementUpdated -= OnAchivmentsUpdated;
            GooglePlayManager.ActionAchievementUpdated += OnAchivmentsUpdated;


            // The loaded handler removes itself after the first result, while the updated handler
            // stays attached for later unlock notifications.
            GooglePlayManager.Instance.LoadAchievements();
        }

        private void OnAchivmentsLoaded(GooglePlayResult result)
        {
            // The result is not inspected, so the handler detaches after the first load whatever
            // its outcome; a later LoadGooglePlay call attaches it again.
            GooglePlayManager.ActionAchievementsLoaded -= OnAchivmentsLoaded;

        }

        private void OnAchivmentsUpdated(GP_AchievementResult result)
        {
            // Only the unlocked status is logged, and any other response code passes through
            // silently.
            if (result.Response == GP_GamesStatusCodes.STATUS_ACHIEVEMENT_UNLOCKED)
            {
                Debug.Log("Unlocked Incremental Achievement Tellevik - " + result.achievementId + " " + result.Response);
            }
        }

        #endregion



        #region Public Methods

        public void Show()
        {
            // Show and Reset go through UM_GameServiceManager with no Application.platform check,
            // unlike the unlock and increment paths below.
            UM_GameServiceManager.Instance.ShowAchievementsUI();
        }

        public void Reset()
        {
            UM_GameServiceManager.Instance.ResetAchievements();
        }

        #endregion


        #region Privat Methods

        /// <summary>
        /// Reads the platform's cached record of the achievement. An unknown ID, a null lookup or a
        /// platform other than iPhone or Android all yield false, so a missing record is treated as
        /// locked rather than as an error.
        /// </summary>
        private bool IsAchievementUnlocked(string achievementId)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    // GameCenter
                    GK_AchievementTemplate gameCenterAchievement = GameCenterManager.GetAchievement(achievementId);
                    if (null == gameCenterAchievement)
                    {
                        return false;
                    }

                    // Return true if achievement is already unlocked
                    return 100.0f == gameCenterAchievement.Progress;

                case RuntimePlatform.Android:
                    GPAchievement res = GooglePlayManager.Instance.GetAchievement(achievementId);
                    if (null == res)
                    {
                        //This acievement won't appear in UI as unlocked (without connection).
                        return false;
                    }

                    // Android decides from the explicit state enum rather than from progress.
                    return res.State == GPAchievementState.STATE_UNLOCKED;
            }

            return false;
        }

        /// <summary>
        /// On iPhone it always submits 100 percent with the completion banner. On Android it first
        /// checks the cached state and sends nothing when the achievement is already unlocked.
        /// </summary>
        private void UnlockAchievement(string achievementId)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GameCenterManager.SubmitAchievement((float)100.0, achievementId, /*show_completion_banner*/ true);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                if (!IsAchievementUnlocked(achievementId))
                {
                    GooglePlayManager.Instance.UnlockAchievementById(achievementId);
                }
            }
        }

        /// <summary>
        /// The count is used differently per platform: Game Center receives it as a percentage of
        /// unlockedCount, while Google Play receives it unchanged as the increment amount.
        /// unlockedCount must be positive, because a zero makes the float division give infinity or
        /// NaN instead of throwing.
        /// </summary>
        private void IncrementAchievement(string achievementId, int count, int unlockedCount)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The percent keeps its fraction: count 30 of 100 gives 30, and count 1 of 250
                // gives 0.4.
                float progress = count * 100f / unlockedCount;
                GameCenterManager.SubmitAchievement(progress, achievementId, true);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                GooglePlayManager.Instance.IncrementAchievementById(achievementId, count);
            }
        }

        #endregion

        #region Utils methods

        /// <summary>
        /// Every call unlocks Die1 and also passes the same count to Die100, so the first reported
        /// death completes Die1; on Android, later Die1 requests are skipped once the cached state
        /// shows it unlocked.
        /// </summary>
        public void IncrementDieAchievements(int count)
        {
            UnlockAchievement(_achievementsId.Die1);
            IncrementAchievement(_achievementsId.Die100, count, 100);
        }

        /// <summary>
        /// The same count feeds all three tiers. With count 250, Game Center gets 100, 50 and 25
        /// percent for Switch250, Switch500 and Switch1000.
        /// </summary>
        public void IncrementSwitchAchievements(int count)
        {
            IncrementAchievement(_achievementsId.Switch250, count, 250);
            IncrementAchievement(_achievementsId.Switch500, count, 500);
            IncrementAchievement(_achievementsId.Switch1000, count, 1000);
        }

        /// <summary>
        /// This family has a single tier; count 25 gives 50 percent on Game Center.
        /// </summary>
        public void IncrementAirSwitchAchievements(int count)
        {
            IncrementAchievement(_achievementsId.Airswitch50, count, 50);
        }

        /// <summary>
        /// With count 150, Game Center gets 150, 75 and 50 percent for the three jump tiers.
        /// </summary>
        public void IncrementJumpAchievements(int count)
        {
            IncrementAchievement(_achievementsId.Jump100, count, 100);
            IncrementAchievement(_achievementsId.Jump200, count, 200);
            IncrementAchievement(_achievementsId.Jump300, count, 300);
        }

        /// <summary>
        /// Returns without sending anything when id is 1 or levelId is 1 or lower. Otherwise
        /// levelId 2 maps to index 0 (CompleteLevel1) and levelId 25 maps to index 23
        /// (CompleteLevel24), and a levelId above 25 indexes past the 24-entry array and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void UnlockCompleteLevelAchievement(int levelId, int id)
        {
            if (id == 1) return;  //it's tutorial level
            if (1 >= levelId) return;  //it's tutorial level

            int indexOfList = levelId - 2;

            string achievementId = _achievementsId.CompleteLevelList[indexOfList];
            UnlockAchievement(achievementId);
        }

        /// <summary>
        /// Sends nothing once platinum is recorded as unlocked, and otherwise unlocks only when
        /// IsAllAchievementsAreUnlocked passes, so repeated calls after each other unlock add no
        /// requests.
        /// </summary>
        public void UnlockPlatinumAchievement()
        {
            if (IsAchievementUnlocked(_achievementsId.Platinum))
            {
                return;
            }

            if (IsAllAchievementsAreUnlocked())
            {
                UnlockAchievement(_achievementsId.Platinum);
            }
        }

        /// <summary>
        /// Only the top tier of each counter family is checked (Airswitch50, Switch1000, Die100,
        /// Jump300), not lower tiers such as Switch250 or Die1. The level list is evaluated first
        /// in every case, while the four other checks stop at the first locked one.
        /// </summary>
        private bool IsAllAchievementsAreUnlocked()
        {
            bool isAllLevelCompleteUnlocked = IsAllLevelCompleteAchievementUnlocked();

            bool isOtherAchievementUnlocked =
                IsAchievementUnlocked(_achievementsId.Airswitch50) &&
                IsAchievementUnlocked(_achievementsId.Switch1000) &&
                IsAchievementUnlocked(_achievementsId.Die100) &&
                IsAchievementUnlocked(_achievementsId.Jump300);

            return isAllLevelCompleteUnlocked && isOtherAchievementUnlocked; ;
        }

        /// <summary>
        /// Returns false at the first locked entry; an empty list would give true, but the
        /// constructor always builds 24 entries.
        /// </summary>
        private bool IsAllLevelCompleteAchievementUnlocked()
        {
            for (int i = 0; i < _achievementsId.CompleteLevelList.Length; i++)
            {
                string achievementId = _achievementsId.CompleteLevelList[i];
                if (!IsAchievementUnlocked(achievementId))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Every property has a private setter and is set only by the constructor's init methods, so
    /// the IDs do not change after construction. Any platform other than Android, including the
    /// editor, gets the iOS strings.
    /// </summary>
    public class AchievementsId
    {
        public AchievementsId()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                InitAndroid();
            }
            else
            {
                InitIOS();
            }
            // This must run after the platform init, because the array initializer copies the
            // property values as they are at that moment and later assignments would not reach the
            // list.
            InitLevelCompleteAchievementList();
        }

        public string Platinum { get; private set; }
        public string Die1 { get; private set; }
        public string Die100 { get; private set; }
        public string Switch250 { get; private set; }
        public string Switch500 { get; private set; }
        public string Switch1000 { get; private set; }
        public string Airswitch50 { get; private set; }
        public string Jump100 { get; private set; }
        public string Jump200 { get; private set; }
        public string Jump300 { get; private set; }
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
        /// <summary>
        /// Index 0 holds CompleteLevel1, and UnlockCompleteLevelAchievement maps levelId n to index
        /// n-2.
        /// </summary>
        public string[] CompleteLevelList { get; private set; }

        private void InitAndroid()
        {
            Platinum = "CgkI2s_TqewUEAIQCg";
            Die1 = "CgkI2s_TqewUEAIQAQ";
            Die100 = "CgkI2s_TqewUEAIQCQ";
            Switch250 = "CgkI2s_TqewUEAIQAg";
            Switch500 = "CgkI2s_TqewUEAIQAw";
            Switch1000 = "CgkI2s_TqewUEAIQBA";
            Airswitch50 = "CgkI2s_TqewUEAIQCA";
            Jump100 = "CgkI2s_TqewUEAIQBQ";
            Jump200 = "CgkI2s_TqewUEAIQBg";
            Jump300 = "CgkI2s_TqewUEAIQBw";
            CompleteLevel1 = "CgkI2s_TqewUEAIQCw";
            CompleteLevel2 = "CgkI2s_TqewUEAIQDA";
            CompleteLevel3 = "CgkI2s_TqewUEAIQDQ";
            CompleteLevel4 = "CgkI2s_TqewUEAIQDg";
            CompleteLevel5 = "CgkI2s_TqewUEAIQDw";
            CompleteLevel6 = "CgkI2s_TqewUEAIQEA";
            CompleteLevel7 = "CgkI2s_TqewUEAIQEQ";
            CompleteLevel8 = "CgkI2s_TqewUEAIQEg";
            CompleteLevel9 = "CgkI2s_TqewUEAIQEw";
            CompleteLevel10 = "CgkI2s_TqewUEAIQFA";
            CompleteLevel11 = "CgkI2s_TqewUEAIQFQ";
            CompleteLevel12 = "CgkI2s_TqewUEAIQFg";
            CompleteLevel13 = "CgkI2s_TqewUEAIQFw";
            CompleteLevel14 = "CgkI2s_TqewUEAIQGA";
        }

        private void InitIOS()
        {
            // Must match IDs on GameCenter - iTunes Connect
            Platinum = "com.miridex.parallyzed.platinum";
            Die1 = "com.miridex.parallyzed.die1";
            Die100 = "com.miridex.parallyzed.die100";
            Switch250 = "com.miridex.parallyzed.switch250";
            Switch500 = "com.miridex.parallyzed.switch500";
            Switch1000 = "com.miridex.parallyzed.switch1000";
            Airswitch50 = "com.miridex.parallyzed.airswitch50";
            Jump100 = "com.miridex.parallyzed.jump100";
            Jump200 = "com.miridex.parallyzed.jump200";
            Jump300 = "com.miridex.parallyzed.jump300";
            CompleteLevel1 = "com.miridex.parallyzed.level1";
            CompleteLevel2 = "com.miridex.parallyzed.level2";
            CompleteLevel3 = "com.miridex.parallyzed.level3";
            CompleteLevel4 = "com.miridex.parallyzed.level4";
            CompleteLevel5 = "com.miridex.parallyzed.level5";
            CompleteLevel6 = "com.miridex.parallyzed.level6";
            CompleteLevel7 = "com.miridex.parallyzed.level7";
            CompleteLevel8 = "com.miridex.parallyzed.level8";
            CompleteLevel9 = "com.miridex.parallyzed.level9";
            CompleteLevel10 = "com.miridex.parallyzed.level10";
            CompleteLevel11 = "com.miridex.parallyzed.level11";
            CompleteLevel12 = "com.miridex.parallyzed.level12";
            CompleteLevel13 = "com.miridex.parallyzed.level13";
            CompleteLevel14 = "com.miridex.parallyzed.level14";
            CompleteLevel15 = "com.miridex.parallyzed.level15";
            CompleteLevel16 = "com.miridex.parallyzed.level16";
            CompleteLevel17 = "com.miridex.parallyzed.level17";
            CompleteLevel18 = "com.miridex.parallyzed.level18";
            CompleteLevel19 = "com.miridex.parallyzed.level19";
            CompleteLevel20 = "com.miridex.parallyzed.level20";
            CompleteLevel21 = "com.miridex.parallyzed.level21";
            CompleteLevel22 = "com.miridex.parallyzed.level22";
            CompleteLevel23 = "com.miridex.parallyzed.level23";
            CompleteLevel24 = "com.miridex.parallyzed.level24";
        }

        /// <summary>
        /// Copies the 24 CompleteLevel values into an array in level order; the controller iterates
        /// this array for platinum and indexes it for single-level unlocks.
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

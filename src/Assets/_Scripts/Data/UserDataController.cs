/*
 * Holds the player's settings and progress: plain values go straight to PlayerPrefs keys, flushed
 * on each write, while pack progression sits in an in-memory list of PackProgression objects that
 * is serialized to JSON and written back after each change. The constructor loads that list,
 * GetPack finds or adds a pack by id, and the progression methods change a pack and then call Save
 * or SaveInServer. Completing a level also reaches the achievements and leaderboard through the
 * GeneralController. MergeDeserializePackProgressionByList folds other saved lists into the local
 * one before raising UserDataUpdatedAction.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.Pack;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets._Scripts.Data
{
    /// <summary>
    /// Settings and counters live in PlayerPrefs; pack progression is kept there as JSON under
    /// PackProgressionString. The platform controllers add cloud loading and saving.
    /// </summary>
    public class UserDataController
    {
        protected const string PackProgressionString = "PackProgressionString";

        /// <summary>
        /// Levels from this id on unlock only with the premium version, where it is offered.
        /// </summary>
        private const int FreeLevelsCount = 3;

        /// <summary>
        /// One settings object serves both serializing and deserializing, so saved and loaded JSON
        /// use the same contract resolver.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new IncludePrivateStateContractResolver()
        };

        /// <summary>
        /// Raised only after a merge has been saved, so listeners see the merged progression.
        /// </summary>
        public Action UserDataUpdatedAction;

        protected GeneralController _controllers;
        protected List<PackProgression> _packProgressionList;

        public UserDataController(GeneralController controllers)
        {
            _controllers = controllers;
            // Deserialize turns a null result into an empty list, so the list is never null after
            // construction.
            _packProgressionList = Deserialize(PlayerPrefs.GetString(PackProgressionString, ""));
        }

        #region Settings

        public virtual int LastPlayedPackId { get => GetInt("LastPlayedPackId", 0); set => SetInt("LastPlayedPackId", value); }

        public virtual bool IsTrailerShown { get => GetBool("IsTrailerShown", false); set => SetBool("IsTrailerShown", value); }

        /// <summary>
        /// These counters have protected setters, so outside code changes them only through the
        /// Increase and Increment methods.
        /// </summary>
        public virtual int DieCount { get => GetInt("DieCount", 0); protected set => SetInt("DieCount", value); }

        public virtual int JumpCount { get => GetInt("JumpCount", 0); protected set => SetInt("JumpCount", value); }

        public virtual int SwitchCount { get => GetInt("SwitchCount", 0); protected set => SetInt("SwitchCount", value); }

        public virtual int SwitchCountInTheAir
        {
            get => GetInt("SwitchCountInTheAir", 0);
            protected set => SetInt("SwitchCountInTheAir", value);
        }

        public virtual int Coins { get => GetInt("Coins", 0); protected set => SetInt("Coins", value); }

        public virtual bool NoAdsBought { get => GetBool("NoAdsBought", false); set => SetBool("NoAdsBought", value); }

        public virtual bool IsSoundOn { get => GetBool("IsSoundOn", true); set => SetBool("IsSoundOn", value); }

        public virtual bool IsMusicOn { get => GetBool("IsMusicOn", true); set => SetBool("IsMusicOn", value); }

        public virtual bool IsRatePopupShown { get => GetBool("IsRatePopupShown", false); set => SetBool("IsRatePopupShown", value); }

        /// <summary>
        /// -1 means no resolution is stored yet.
        /// </summary>
        public int SelectedResolution { get => GetInt("SelectedResolution", -1); set => SetInt("SelectedResolution", value); }

        public bool IsFullScreenEnabled
        {
            // Until a value is stored, this reads the screen's current full-screen state.
            get => GetBool("IsFullScreenEnabled", Screen.fullScreen);
            set => SetBool("IsFullScreenEnabled", value);
        }

        public int SelectedLanguage { get => GetInt("SelectedLanguage", 0); set => SetInt("SelectedLanguage", value); }

        public bool IsFreeReviveShown { get => GetBool("IsFreeReviveShown", false); set => SetBool("IsFreeReviveShown", value); }

        /// <summary>
        /// Nothing in the game sets it; it lives in memory only.
        /// </summary>
        public bool IsPremiumVersion { get; set; }

        /// <summary>
        /// Not stored; GotoNextPack reads it as the bound on pack ids, so while it stays 0 no pack
        /// change happens.
        /// </summary>
        public int PackMaxCount { get; set; }

        #endregion

        #region Progression

        public virtual void Init()
        {
        }

        public virtual void InitPack(int packId, int levelCount, int lastUnlockLevelId)
        {
            // GetPack adds the pack first when it is new, so InitPack also creates packs.
            GetPack(packId).Init(levelCount, lastUnlockLevelId);
            Save();
        }

        public int GetLevelCount(int packId) => GetPack(packId).GetLevelCount();

        public int GetLastUnlockLevelId(int packId) => GetPack(packId).GetLastUnlockLevelId();

        public bool IsLevelUnlocked(int packId, int levelId) => GetPack(packId).IsLevelUnlocked(levelId);

        public bool IsLevelPassed(int packId, int levelId) => GetPack(packId).IsLevelPassed(levelId);

        public bool IsLastLevel(int packId, int levelId) => levelId == GetPack(packId).GetLevelCount() - 1;

        public int GetLastPlayedLevelId(int packId) => GetPack(packId).GetLastPlayedLevelId();

        public int GetLevelAttemptCount(int packId, int levelId) => GetPack(packId).GetAttemptCount(levelId);

        public bool IsCanUnlockLevel(int packId, int levelId)
        {
            // Levels 0 to 2 always pass; level 3 and on need IsPremiumVersion, or the application
            // not offering a premium version.
            return levelId < FreeLevelsCount || IsPremiumVersion || !_controllers.Application.IsPremiumVersionAvailable();
        }

        public void SetLevelUnlocked(int packId, int levelId)
        {
            GetPack(packId).SetLevelUnlocked(levelId);
            Save();
        }

        public void SetLastPlayedLevel(int packId, int levelId)
        {
            // Also makes this pack the last played one, which LastPlayedPackId writes to
            // PlayerPrefs separately from the progression JSON.
            LastPlayedPackId = packId;
            GetPack(packId).SetLastPlayedLevelId(levelId);
            Save();
        }

        public void GotoNextPack()
        {
            // With PackMaxCount 2, pack 0 moves to 1 and pack 1 stays; the setter writes
            // PlayerPrefs, so no progression Save is needed.
            if (LastPlayedPackId + 1 < PackMaxCount)
            {
                LastPlayedPackId++;
            }
        }

        /// <summary>
        /// Keeps the best result. At 100 the level is passed, the next one unlocks where it may,
        /// a pack 0 level reports its achievement and its attempt count as score,
        /// and the progress is sent on with SaveInServer.
        /// </summary>
        public void SetLevelPassedDistancePercent(int packId, int levelId, int percent, float distance)
        {
            var pack = GetPack(packId);
            pack.SetDistancePercent(levelId, percent, distance);
            // A partial run is only saved locally and ends here, before any unlock or score.
            if (100 > percent)
            {
                Save();
                return;
            }

            // Example: passing level 2 checks level 3, which is not below 3, so it unlocks only
            // under the premium rules of IsCanUnlockLevel.
            if (IsCanUnlockLevel(packId, levelId + 1))
            {
                pack.SetLevelUnlocked(levelId + 1);
            }

            if (0 == packId)
            {
                // Level ids are 0-based, so the reported level number is levelId + 1.
                _controllers.Achievements.UnlockCompleteLevelAchievement(levelId + 1, levelId + 1);
                _controllers.Leaderboard.SubmitCompleteLevelScore(levelId + 1, GetLevelAttemptCount(packId, levelId));
            }

            // Virtual, and in this class it just calls Save, so the unlock is written locally.
            SaveInServer();
        }

        /// <summary>
        /// Attempts are counted per pack and level and saved right away.
        /// </summary>
        public void IncrementLevelAttemptCount(int packId, int levelId)
        {
            GetPack(packId).IncrementAttemptCount(levelId);
            Save();
        }

        public void IncrementLevelDieCount(int packId, int levelId)
        {
            GetPack(packId).IncrementDieCount(levelId);
            Save();
            DieCount++;
            // DieCount is read back from PlayerPrefs after the increment, so the achievement value
            // uses the new total.
            _controllers.Achievements.IncrementDieAchievements(AchievementValue(DieCount, 1));
        }

        public void IncreaseSwitchCount(int count)
        {
            SwitchCount += count;
            _controllers.Achievements.IncrementSwitchAchievements(AchievementValue(SwitchCount, count));
        }

        public void IncreaseJumpCount(int count)
        {
            JumpCount += count;
            _controllers.Achievements.IncrementJumpAchievements(AchievementValue(JumpCount, count));
        }

        public void IncreaseAirSwitchCount(int count)
        {
            SwitchCountInTheAir += count;
            _controllers.Achievements.IncrementAirSwitchAchievements(AchievementValue(SwitchCountInTheAir, count));
        }

        #endregion

        #region Save

        public virtual void SaveInServer()
        {
            Save();
        }

        /// <summary>
        /// Rewrites the whole list as one JSON string under PackProgressionString and flushes it.
        /// </summary>
        public virtual void Save()
        {
            PlayerPrefs.SetString(PackProgressionString, SerializePackProgression());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Clears every PlayerPrefs key, settings included, then empties the list in memory; the
        /// next Save writes that empty list.
        /// </summary>
        public virtual void DeleteData()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            _packProgressionList = new List<PackProgression>();
        }

        protected string SerializePackProgression()
        {
            return JsonConvert.SerializeObject(_packProgressionList, JsonSettings);
        }

        /// <summary>
        /// Each string is a saved progression list (from the cloud); the furthest progress of it
        /// and the local one is kept level by level.
        /// </summary>
        protected void MergeDeserializePackProgressionByList(List<string> packProgressionStringList)
        {
            foreach (var packProgressionString in packProgressionStringList)
            {
                // Packs are matched by id; one the local list lacks is added by GetPack before
                // Merge.
                foreach (var packProgression in Deserialize(packProgressionString))
                {
                    GetPack(packProgression.GetPackId()).Merge(packProgression);
                }
            }

            // Saved once after all strings are merged rather than once per pack.
            Save();

            if (null != UserDataUpdatedAction)
            {
                UserDataUpdatedAction();
            }
        }

        #endregion

        #region Utils

        private static List<PackProgression> Deserialize(string packProgressionString)
        {
            // A null result from the JSON call is replaced by an empty list so callers can loop
            // without checks.
            var packProgressionList = JsonConvert.DeserializeObject<List<PackProgression>>(packProgressionString, JsonSettings);
            return null != packProgressionList ? packProgressionList : new List<PackProgression>();
        }

        /// <summary>
        /// A pack not seen yet is added with no levels (until InitPack gives it some).
        /// </summary>
        private PackProgression GetPack(int packId)
        {
            // Linear search; the first pack with that id is used.
            var pack = _packProgressionList.Find(p => p.GetPackId() == packId);
            if (null == pack)
            {
                pack = new PackProgression(packId);
                _packProgressionList.Add(pack);
            }

            return pack;
        }

        /// <summary>
        /// Game Center takes the running total, Google Play the increment (see
        /// AchievementsController.IncrementAchievement).
        /// </summary>
        private static int AchievementValue(int total, int increment)
        {
            // Example: SwitchCount 40 plus 5 sends 45 on iPhone and 5 on every other platform,
            // tvOS included.
            return Application.platform == RuntimePlatform.IPhonePlayer ? total : increment;
        }

        private static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);

        /// <summary>
        /// Stored as 1 or 0; any stored value other than 1 reads as false.
        /// </summary>
        private static bool GetBool(string key, bool defaultValue) => 1 == GetInt(key, defaultValue ? 1 : 0);

        private static void SetBool(string key, bool value) => SetInt(key, value ? 1 : 0);

        private static void SetInt(string key, int value)
        {
            // Every single setting write flushes PlayerPrefs to disk at once.
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        #endregion
    }
}

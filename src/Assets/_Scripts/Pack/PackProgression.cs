using System;
using System.Collections.Generic;

namespace Assets._Scripts.Pack
{
    /// <summary>
    /// One pack's progress, held in private fields only so that it round-trips through
    /// IncludePrivateStateContractResolver.
    /// </summary>
    public class PackProgression
    {
        private int _packId;
        private int _lastPlayedLevelId;
        private List<LevelProgression> _levels = new List<LevelProgression>();

        /// <summary>
        /// Used by the JSON deserializer.
        /// </summary>
        public PackProgression()
        {
        }

        public PackProgression(int packId)
        {
            _packId = packId;
        }

        public int GetPackId() => _packId;

        public int GetLevelCount() => _levels.Count;

        public int GetLastPlayedLevelId() => _lastPlayedLevelId;

        public void SetLastPlayedLevelId(int levelId) => _lastPlayedLevelId = levelId;

        public bool IsLevelUnlocked(int levelId) => GetLevel(levelId).IsUnlocked;

        public void SetLevelUnlocked(int levelId) => GetLevel(levelId).IsUnlocked = true;

        public bool IsLevelPassed(int levelId) => GetLevel(levelId).IsPassed;

        public int GetAttemptCount(int levelId) => GetLevel(levelId).AttemptCount;

        public void IncrementAttemptCount(int levelId) => GetLevel(levelId).AttemptCount++;

        public void IncrementDieCount(int levelId) => GetLevel(levelId).DieCount++;

        /// <summary>
        /// Adds the missing levels (never removes any) and unlocks level 0 through lastUnlockLevelId.
        /// </summary>
        public void Init(int levelCount, int lastUnlockLevelId)
        {
            while (_levels.Count < levelCount)
            {
                _levels.Add(new LevelProgression());
            }

            for (int i = 0; i <= Math.Max(0, lastUnlockLevelId); i++)
            {
                SetLevelUnlocked(i);
            }
        }

        /// <summary>
        /// The highest unlocked level id, 0 when none is.
        /// </summary>
        public int GetLastUnlockLevelId()
        {
            int levelId = _levels.FindLastIndex(level => level.IsUnlocked);
            return Math.Max(0, levelId);
        }

        /// <summary>
        /// Keeps the best percent and distance; 100 percent marks the level passed.
        /// </summary>
        public void SetDistancePercent(int levelId, int percent, float distance)
        {
            var level = GetLevel(levelId);
            level.BestPercent = Math.Max(level.BestPercent, percent);
            level.BestDistance = Math.Max(level.BestDistance, distance);
            level.IsPassed |= 100 <= percent;
        }

        /// <summary>
        /// Keeps, level by level, the furthest progress of this copy and the other.
        /// </summary>
        public void Merge(PackProgression other)
        {
            for (int i = 0; i < other._levels.Count; i++)
            {
                if (i == _levels.Count)
                {
                    _levels.Add(new LevelProgression());
                }

                var level = _levels[i];
                var otherLevel = other._levels[i];
                level.IsUnlocked |= otherLevel.IsUnlocked;
                level.IsPassed |= otherLevel.IsPassed;
                level.AttemptCount = Math.Max(level.AttemptCount, otherLevel.AttemptCount);
                level.DieCount = Math.Max(level.DieCount, otherLevel.DieCount);
                level.BestPercent = Math.Max(level.BestPercent, otherLevel.BestPercent);
                level.BestDistance = Math.Max(level.BestDistance, otherLevel.BestDistance);
            }
        }

        /// <summary>
        /// An id outside the pack gives a detached blank level: it reads as locked and unplayed,
        /// and changes to it are dropped (so unlocking past the last level does nothing).
        /// </summary>
        private LevelProgression GetLevel(int levelId)
        {
            return 0 <= levelId && levelId < _levels.Count ? _levels[levelId] : new LevelProgression();
        }

        private class LevelProgression
        {
            public bool IsUnlocked;
            public bool IsPassed;
            public int AttemptCount;
            public int DieCount;
            public int BestPercent;
            public float BestDistance;
        }
    }
}

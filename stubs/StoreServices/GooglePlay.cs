// Stand-in for the Google Play games services plug-in (not available here): connection, achievements and scores in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GP_GamesStatusCodes
{
    STATUS_OK,
    STATUS_ACHIEVEMENT_UNLOCKED
}

public enum GPAchievementState
{
    STATE_UNLOCKED,
    STATE_REVEALED
}

public class GooglePlayResult
{
    public GooglePlayResult(bool isSucceeded, string message)
    {
        IsSucceeded = isSucceeded;
        Message = message;
    }

    public bool IsSucceeded { get; }
    public string Message { get; }
}

public class GP_AchievementResult : GooglePlayResult
{
    public GP_AchievementResult(string id, GP_GamesStatusCodes response) : base(true, response.ToString())
    {
        achievementId = id;
        Response = response;
    }

    public string achievementId { get; }
    public GP_GamesStatusCodes Response { get; }
}

public class GPAchievement
{
    public GPAchievement(string id)
    {
        Id = id;
    }

    public string Id { get; }
    public GPAchievementState State { get; internal set; } = GPAchievementState.STATE_REVEALED;
    public int CurrentSteps { get; internal set; }
}

public class GooglePlayConnection
{
    public static event Action ActionPlayerConnected;

    public static GooglePlayConnection Instance { get; private set; } = new GooglePlayConnection();

    // Every call connects (again) and raises ActionPlayerConnected on a later frame.
    public void Connect()
    {
        // The connection here always succeeds on a later frame; a real Google Play sign-in can
        // fail or be cancelled, which this stub never reports.
        StoreServicesHost.Later(() =>
        {
            Debug.Log("[GooglePlay] player connected");
            ActionPlayerConnected?.Invoke();
        });
    }

    internal static void ResetStub()
    {
        Instance = new GooglePlayConnection();
        ActionPlayerConnected = null;
    }
}

public class GooglePlayManager
{
    public static event Action<GooglePlayResult> ActionAchievementsLoaded;
    public static event Action<GP_AchievementResult> ActionAchievementUpdated;
    public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;

    public static GooglePlayManager Instance { get; private set; } = new GooglePlayManager();

    private readonly Dictionary<string, GPAchievement> _achievements = new Dictionary<string, GPAchievement>();
    private readonly Dictionary<string, long> _scores = new Dictionary<string, long>();
    private bool _isAchievementsLoaded;

    public void LoadAchievements()
    {
        StoreServicesHost.Later(() =>
        {
            _isAchievementsLoaded = true;
            ActionAchievementsLoaded?.Invoke(new GooglePlayResult(true, "Achievements loaded"));
        });
    }

    // null until the achievements are loaded, and for an achievement the service does not know.
    public GPAchievement GetAchievement(string id) =>
        _isAchievementsLoaded && null != id && _achievements.TryGetValue(id, out GPAchievement achievement) ? achievement : null;

    public void UnlockAchievementById(string id)
    {
        Report(Find(id));
    }

    // The totals live in the store's console, which is not here: the steps add up and the
    // achievement stays revealed.
    public void IncrementAchievementById(string id, int steps)
    {
        GPAchievement achievement = Find(id);
        if (GPAchievementState.STATE_UNLOCKED != achievement.State)
        {
            achievement.CurrentSteps += steps;
        }

        Report(achievement, false);
    }

    public void LoadLeaderBoards()
    {
        StoreServicesHost.Later(() => ActionLeaderboardsLoaded?.Invoke(new GooglePlayResult(true, "Leaderboards loaded")));
    }

    // The leaderboard keeps the best score.
    public void SubmitScoreById(string leaderboardId, long score)
    {
        Debug.Log("[GooglePlay] score " + score + " -> " + leaderboardId);
        if (!_scores.TryGetValue(leaderboardId, out long best) || score > best)
        {
            _scores[leaderboardId] = score;
        }
    }

    // Stub-only: the best score of a leaderboard, 0 when none was submitted.
    public long GetScore(string leaderboardId) => _scores.TryGetValue(leaderboardId, out long best) ? best : 0;

    internal void ResetAchievements()
    {
        foreach (GPAchievement achievement in _achievements.Values)
        {
            achievement.State = GPAchievementState.STATE_REVEALED;
            achievement.CurrentSteps = 0;
        }
    }

    internal static void ResetStub()
    {
        Instance = new GooglePlayManager();
        ActionAchievementsLoaded = null;
        ActionAchievementUpdated = null;
        ActionLeaderboardsLoaded = null;
    }

    private GPAchievement Find(string id)
    {
        // Any id is accepted and created on first use, and every result reports success; Google
        // Play knows only achievements defined for the game and returns errors for others.
        if (!_achievements.TryGetValue(id, out GPAchievement achievement))
        {
            achievement = new GPAchievement(id);
            _achievements[id] = achievement;
        }

        return achievement;
    }

    private void Report(GPAchievement achievement, bool unlock = true)
    {
        GP_GamesStatusCodes response = GP_GamesStatusCodes.STATUS_OK;
        if (unlock && GPAchievementState.STATE_UNLOCKED != achievement.State)
        {
            achievement.State = GPAchievementState.STATE_UNLOCKED;
            response = GP_GamesStatusCodes.STATUS_ACHIEVEMENT_UNLOCKED;
            Debug.Log("[GooglePlay] achievement unlocked: " + achievement.Id);
        }

        StoreServicesHost.Later(() => ActionAchievementUpdated?.Invoke(new GP_AchievementResult(achievement.Id, response)));
    }
}

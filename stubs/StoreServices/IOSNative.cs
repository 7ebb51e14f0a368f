// Stand-in for the iOS native plug-in (not available here): Game Center, iCloud key-value store, Twitter post, status bar.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ISN_Result
{
    public ISN_Result(bool isSucceeded)
    {
        IsSucceeded = isSucceeded;
    }

    public bool IsSucceeded { get; }
}

public class GK_AchievementTemplate
{
    // Percent, 0 to 100.
    public float Progress { get; internal set; }
}

public static class GameCenterManager
{
    private static readonly Dictionary<string, GK_AchievementTemplate> Achievements = new Dictionary<string, GK_AchievementTemplate>();
    private static readonly Dictionary<string, double> Scores = new Dictionary<string, double>();

    public static event Action<ISN_Result> OnAuthFinished;

    // Every call authenticates (again) and raises OnAuthFinished on a later frame.
    public static void Init()
    {
        // Authentication always succeeds here, with no player or network involved; Game Center
        // itself can refuse it.
        StoreServicesHost.Later(() =>
        {
            Debug.Log("[GameCenter] player authenticated");
            OnAuthFinished?.Invoke(new ISN_Result(true));
        });
    }

    public static GK_AchievementTemplate GetAchievement(string id) =>
        Achievements.TryGetValue(id, out GK_AchievementTemplate achievement) ? achievement : null;

    // Progress only goes up, capped at 100.
    public static void SubmitAchievement(float percent, string id, bool showCompleteNotification)
    {
        if (!Achievements.TryGetValue(id, out GK_AchievementTemplate achievement))
        {
            achievement = new GK_AchievementTemplate();
            Achievements[id] = achievement;
        }

        float progress = Math.Min(percent, 100f);
        if (progress > achievement.Progress)
        {
            achievement.Progress = progress;
            if (100f == progress && showCompleteNotification)
            {
                Debug.Log("[GameCenter] achievement completed: " + id);
            }
        }
    }

    // The leaderboard keeps the best score.
    public static void ReportScore(double score, string id)
    {
        Debug.Log("[GameCenter] score " + score + " -> " + id);
        if (!Scores.TryGetValue(id, out double best) || score > best)
        {
            Scores[id] = score;
        }
    }

    // Stub-only: the best score of a leaderboard, 0 when none was reported.
    public static double GetScore(string id) => Scores.TryGetValue(id, out double best) ? best : 0;

    internal static void ResetAchievements() => Achievements.Clear();

    internal static void ResetStub()
    {
        Achievements.Clear();
        Scores.Clear();
        OnAuthFinished = null;
    }
}

public class iCloudData
{
    public iCloudData(string key, string stringValue)
    {
        this.key = key;
        this.stringValue = stringValue;
    }

    public string key { get; }
    public string stringValue { get; }

    public bool IsEmpty => string.IsNullOrEmpty(stringValue);
}

public class iCloudManager
{
    public static event Action<ISN_Result> OnCloudInitAction;
    public static event Action<iCloudData> OnCloudDataReceivedAction;
    public static event Action<List<iCloudData>> OnStoreDidChangeExternally;

    public static iCloudManager Instance { get; private set; } = new iCloudManager();

    private readonly Dictionary<string, string> _store = new Dictionary<string, string>();

    public void init() => StoreServicesHost.Later(() => OnCloudInitAction?.Invoke(new ISN_Result(true)));

    public void requestDataForKey(string key) =>
        StoreServicesHost.Later(() => OnCloudDataReceivedAction?.Invoke(new iCloudData(key, GetStoredString(key))));

    /// <summary>
    /// Kept only in memory here; iCloud's key-value store also syncs the value to the player's
    /// other devices.
    /// </summary>
    public void setString(string key, string value) => _store[key] = value;

    // Stub-only: the stored value, null when none.
    public string GetStoredString(string key) => _store.TryGetValue(key, out string value) ? value : null;

    // Stub-only: another device writes the key; the change is reported at once.
    public void SimulateExternalChange(string key, string value)
    {
        _store[key] = value;
        OnStoreDidChangeExternally?.Invoke(new List<iCloudData> { new iCloudData(key, value) });
    }

    internal static void ResetStub()
    {
        Instance = new iCloudManager();
        OnCloudInitAction = null;
        OnCloudDataReceivedAction = null;
        OnStoreDidChangeExternally = null;
    }
}

public class IOSSocialManager
{
    public static event Action OnTwitterPostStart;
    public static event Action<ISN_Result> OnTwitterPostResult;

    public static IOSSocialManager Instance { get; } = new IOSSocialManager();

    // The post succeeds, on a later frame, when the GIF file exists.
    public void TwitterPostGif(string text, string gifPath)
    {
        Debug.Log("[Twitter] post \"" + text + "\" with " + gifPath);
        OnTwitterPostStart?.Invoke();
        StoreServicesHost.Later(() => OnTwitterPostResult?.Invoke(new ISN_Result(File.Exists(gifPath))));
    }

    internal static void ResetStub()
    {
        OnTwitterPostStart = null;
        OnTwitterPostResult = null;
    }
}

public static class SA_StatusBar
{
    private static string _text;

    public static string text
    {
        get => _text;
        set
        {
            _text = value;
            Debug.Log("[StatusBar] " + value);
        }
    }
}

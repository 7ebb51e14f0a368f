// Stand-in for the Google Play saved-games plug-in (not available here): snapshots and their conflicts in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GP_SnapshotMeta
{
    public string Title { get; internal set; }
    public string Description { get; internal set; }

    // Milliseconds since 1970 (UTC).
    public long LastModifiedTimestamp { get; internal set; }

    // Stub-only: the size of the screenshot saved with it (the texture itself is the caller's).
    public Vector2 ImageSize { get; internal set; }
}

public class GP_Snapshot
{
    public GP_Snapshot(string title, string description, long lastModifiedTimestamp)
    {
        meta = new GP_SnapshotMeta { Title = title, Description = description, LastModifiedTimestamp = lastModifiedTimestamp };
    }

    public GP_SnapshotMeta meta { get; }
}

public class GP_SnapshotConflict
{
    internal GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
    {
        Snapshot = snapshot;
        ConflictingSnapshot = conflictingSnapshot;
    }

    public GP_Snapshot Snapshot { get; }
    public GP_Snapshot ConflictingSnapshot { get; }

    // Keeps the chosen snapshot under the conflict's title.
    public void Resolve(GP_Snapshot snapshot) => GooglePlaySavedGamesManager.Instance.Resolve(this, snapshot);
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
    public GP_SpanshotLoadResult(bool isSucceeded, string message, GP_Snapshot snapshot) : base(isSucceeded, message)
    {
        Snapshot = snapshot;
    }

    public GP_Snapshot Snapshot { get; }
}

public class GP_DeleteSnapshotResult : GooglePlayResult
{
    public GP_DeleteSnapshotResult(bool isSucceeded, string message) : base(isSucceeded, message)
    {
    }
}

public class GooglePlaySavedGamesManager
{
    public static event Action<GP_SnapshotConflict> ActionConflict;
    public static event Action<GooglePlayResult> ActionAvailableGameSavesLoaded;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
    public static event Action<GP_DeleteSnapshotResult> ActionGameSaveRemoved;

    public static GooglePlaySavedGamesManager Instance { get; private set; } = new GooglePlaySavedGamesManager();

    private readonly List<GP_Snapshot> _snapshots = new List<GP_Snapshot>();
    private readonly List<GP_SnapshotConflict> _conflicts = new List<GP_SnapshotConflict>();

    // A fresh list of the stored snapshots' metadata.
    public List<GP_SnapshotMeta> AvailableGameSaves => _snapshots.ConvertAll(s => s.meta);

    /// <summary>
    /// Only logs here; the Google Play plug-in opens its saved-games screen.
    /// </summary>
    public void ShowSavedGamesUI(string title, int maxNumberOfSavedGamesToShow, bool allowAddButton, bool allowDelete)
    {
        Debug.Log("[GooglePlay] saved games UI: " + title + " (" + _snapshots.Count + " saves)");
    }

    // Conflicts are raised first (one event each), then the loaded event.
    public void LoadAvailableSavedGames()
    {
        StoreServicesHost.Later(() =>
        {
            foreach (GP_SnapshotConflict conflict in _conflicts.ToArray())
            {
                ActionConflict?.Invoke(conflict);
            }

            ActionAvailableGameSavesLoaded?.Invoke(new GooglePlayResult(true, _snapshots.Count + " saves loaded"));
        });
    }

    /// <summary>
    /// The data string and played time are dropped here and only the image's size is kept; the
    /// Google Play plug-in stores them with the snapshot.
    /// </summary>
    public void CreateNewSnapshot(string name, string description, Texture2D image, string data, long playedTime)
    {
        var snapshot = new GP_Snapshot(name, description, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        snapshot.meta.ImageSize = new Vector2(image.width, image.height);
        StoreServicesHost.Later(() =>
        {
            Put(snapshot);
            ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(true, "Snapshot saved: " + name, snapshot));
        });
    }

    public void DeleteSpanshotByName(string name)
    {
        StoreServicesHost.Later(() =>
        {
            bool isRemoved = 0 < _snapshots.RemoveAll(s => s.meta.Title == name);
            ActionGameSaveRemoved?.Invoke(new GP_DeleteSnapshotResult(isRemoved, (isRemoved ? "Removed: " : "Not found: ") + name));
        });
    }

    // Stub-only: a save made on another device; one with a title already stored becomes a conflict.
    public void AddRemoteSnapshot(string title, string description, long lastModifiedTimestamp)
    {
        var remote = new GP_Snapshot(title, description, lastModifiedTimestamp);
        GP_Snapshot local = _snapshots.Find(s => s.meta.Title == title);
        if (null == local)
        {
            _snapshots.Add(remote);
        }
        else
        {
            _conflicts.Add(new GP_SnapshotConflict(local, remote));
        }
    }

    internal void Resolve(GP_SnapshotConflict conflict, GP_Snapshot snapshot)
    {
        _conflicts.Remove(conflict);
        Put(snapshot);
    }

    internal static void ResetStub()
    {
        Instance = new GooglePlaySavedGamesManager();
        ActionConflict = null;
        ActionAvailableGameSavesLoaded = null;
        ActionGameSaveResult = null;
        ActionGameSaveRemoved = null;
    }

    private void Put(GP_Snapshot snapshot)
    {
        int index = _snapshots.FindIndex(s => s.meta.Title == snapshot.meta.Title);
        if (index < 0)
        {
            _snapshots.Add(snapshot);
        }
        else
        {
            _snapshots[index] = snapshot;
        }
    }
}

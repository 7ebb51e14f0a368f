/*
 * Loads, resolves and writes Google Play saved-game snapshots that carry serialized pack
 * progression in their description. Loading fills the progression list, and conflict resolution
 * fills the conflicted list. A dispatch then tells subscribers to read the list. Saving captures a
 * screenshot, creates a snapshot, and on success deletes the other available saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class GooglePlaySaveController : MonoBehaviour
    {
        public Action GameSaveLoadedAction;
        public Action GameSaveConflictLoadedAction;
        private List<string> _packProgressionStringList;
        private List<string> _conflictedPackProgressionStringList;

        private void Start()
        {
            // The lists are created in Start and never cleared, so each load or conflict appends
            // to what earlier ones added.
            _packProgressionStringList = new List<string>();
            _conflictedPackProgressionStringList = new List<string>();
        }

        public List<string> PackProgressionStringList
        {
            get { return _packProgressionStringList; }
        }

        public List<string> ConflictedPackProgressionStringList
        {
            get { return _conflictedPackProgressionStringList; }
        }

        public void DispatchGameSavesLoadesAction()
        {
            if (null != GameSaveLoadedAction)
            {
                GameSaveLoadedAction();
            }
        }
        public void DispatchGameSavesConflictLoadesAction()
        {
            if (null != GameSaveConflictLoadedAction)
            {
                GameSaveConflictLoadedAction();
            }
        }

        public void Show()
        {
            GooglePlaySavedGamesManager.Instance.ShowSavedGamesUI("See MY Saves", 333, true, true);
        }

        /// <summary>
        /// The conflict handler stays subscribed after use, while the load handler removes itself
        /// once it runs.
        /// </summary>
        public void Load()
        {
            GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;
            GooglePlaySavedGamesManager.Instance.LoadAvailableSavedGames();
        }

        void ActionConflict(GP_SnapshotConflict result)
        {
            Debug.Log("Conflict Detected: ");
            var a = result.Snapshot;
            var b = result.ConflictingSnapshot;

            // Keeps the snapshot with the later modification time. On a tie, the first snapshot
            // wins.
            var toRevert = a;
            if (a.meta.LastModifiedTimestamp < b.meta.LastModifiedTimestamp)
            {
                toRevert = b;
            }

            // Both descriptions are queued, whichever snapshot wins, so the listener can merge
            // progress from each.
            _conflictedPackProgressionStringList.Add(a.meta.Description);
            _conflictedPackProgressionStringList.Add(b.meta.Description);

            result.Resolve(toRevert);

            DispatchGameSavesConflictLoadesAction();
        }

        void ActionAvailableGameSavesLoaded(GooglePlayResult res)
        {
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= ActionAvailableGameSavesLoaded;

            if (res.IsSucceeded)
            {
                // Every available snapshot's description is collected before one dispatch.
                foreach (var snapshot in GooglePlaySavedGamesManager.Instance.AvailableGameSaves)
                {
                    _packProgressionStringList.Add(snapshot.Description);
                }
                DispatchGameSavesLoadesAction();
            }
            else
            {
                Debug.Log("Available Game Saves Load failed");
            }

        }

        public void CreateNewSnapshot(string userData)
        {
            StartCoroutine(MakeScreenshotAndSaveGameData(userData));
        }

        IEnumerator MakeScreenshotAndSaveGameData(string packProgression)
        {
            // Waiting for the end of the frame lets ReadPixels copy a fully rendered frame.
            yield return new WaitForEndOfFrame();

            var width = Screen.width;
            var height = Screen.height;
            var screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);

            screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            screenshot.Apply();

            // The play time is whole seconds since app start, truncated, for example 125.9 becomes
            // 125.
            var totalPlayedTime = (long) Time.realtimeSinceStartup;
            var currentSaveName = "Parralyzed";
            // The progression string serves as both the description and the snapshot data.
            var description = packProgression;

            GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
            GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(currentSaveName, description, screenshot, description, totalPlayedTime);

            Destroy(screenshot);
        }

        void ActionGameSaveResult(GP_SpanshotLoadResult result)
        {
            GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
            Debug.Log("ActionGameSaveResult: " + result.Message);

            if (result.IsSucceeded)
            {
                SA_StatusBar.text = "Games Saved: " + result.Snapshot.meta.Title;
                // After a successful save, every available save whose title differs from the new
                // one is deleted.
                RemoveAllSnapsotExceptLast(result.Snapshot.meta.Title);
            }
            else
            {
                SA_StatusBar.text = "Games Save Failed";
            }
        }

        void RemoveAllSnapsotExceptLast(string snapshotName)
        {
            foreach (var snapshot in GooglePlaySavedGamesManager.Instance.AvailableGameSaves)
            {
                if (!snapshotName.Equals(snapshot.Title))
                {
                    Remove(snapshot.Title);
                }
            }
        }

        public void Remove(string snapshotName)
        {
            // Each Remove call adds one handler, and that handler removes itself on the next
            // delete result.
            GooglePlaySavedGamesManager.ActionGameSaveRemoved += ActionGameSaveRemoved;
            GooglePlaySavedGamesManager.Instance.DeleteSpanshotByName(snapshotName);
        }

        void ActionGameSaveRemoved(GP_DeleteSnapshotResult result)
        {
            GooglePlaySavedGamesManager.ActionGameSaveRemoved -= ActionGameSaveRemoved;
        }
    }
}

/*
 * Reads and writes pack progression as one iCloud key-value string. Load registers for external
 * changes and initializes iCloud. On success it requests the key, and a non-empty value is queued
 * and announced. Externally changed values go to the conflicted list and are announced as a
 * conflict.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class ICloudSaveController : MonoBehaviour
    {
        public Action GameSaveLoadedAction;
        public Action GameSaveConflictLoadedAction;
        private const string PackProgressionString = "PackProgressionString";
        private List<string> _packProgressionStringList;
        private List<string> _conflictedPackProgressionStringList;

        private void Start()
        {
            // Both lists keep accumulating entries for the object's lifetime.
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

        public void Load()
        {
            iCloudManager.OnStoreDidChangeExternally += HandleOnStoreDidChangeExternally;
            iCloudManager.OnCloudInitAction += OnCloudInitAction;
            iCloudManager.Instance.init();
        }

        private void OnCloudInitAction(ISN_Result result)
        {
            if (result.IsSucceeded)
            {
                // The data handler is added only after a successful init, and it removes itself
                // after the first answer.
                iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
                iCloudManager.Instance.requestDataForKey(PackProgressionString);
            }
        }

        private void OnCloudDataReceivedAction(iCloudData data)
        {
            iCloudManager.OnCloudDataReceivedAction -= OnCloudDataReceivedAction;

            // An empty value is not queued, and no loaded event is raised for it.
            if (!data.IsEmpty)
            {
                _packProgressionStringList.Add(data.stringValue);
                DispatchGameSavesLoadesAction();
            }
        }

        private void HandleOnStoreDidChangeExternally(List<iCloudData> changedData)
        {
            // Every changed entry is queued whatever its key, and one conflict event follows even
            // when the list is empty.
            foreach (var data in changedData)
            {
                Debug.Log("Cloud data with key:  " + data.key + " was chnaged");
                _conflictedPackProgressionStringList.Add(data.stringValue);
            }
            DispatchGameSavesConflictLoadesAction();
        }

        /// <summary>
        /// Writes to the same key that Load requests.
        /// </summary>
        public void Save(string packProgression)
        {
            iCloudManager.Instance.setString(PackProgressionString, packProgression);
        }
    }
}

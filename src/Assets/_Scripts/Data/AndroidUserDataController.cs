/*
 * Connects user progression to the Google Play saved-games controller: it merges loaded or
 * conflicting snapshot data into the base progression, and on save it writes to PlayerPrefs and
 * uploads a new snapshot.
 */
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class AndroidUserDataController : UserDataController
    {
        public AndroidUserDataController(GeneralController controllers) : base(controllers)
        {
        }

        public override void Init()
        {
            // Removing before adding keeps repeated Init calls from subscribing a handler twice.
            _controllers.GooglePlaySave.GameSaveLoadedAction -= GameSaveLoadedListener;
            _controllers.GooglePlaySave.GameSaveConflictLoadedAction -= GameSaveConflictLoadedListener;
            _controllers.GooglePlaySave.GameSaveLoadedAction += GameSaveLoadedListener;
            _controllers.GooglePlaySave.GameSaveConflictLoadedAction += GameSaveConflictLoadedListener;
        }

        public override void InitPack(int packId, int levelCount, int lastUnlockLevelId)
        {
            base.InitPack(packId, levelCount, lastUnlockLevelId);
        }

        private void GameSaveLoadedListener()
        {
            // Each listener unsubscribes on its first call, so each list is merged once per Init.
            _controllers.GooglePlaySave.GameSaveLoadedAction -= GameSaveLoadedListener;
            MergeDeserializePackProgressionByList(_controllers.GooglePlaySave.PackProgressionStringList);
        }

        private void GameSaveConflictLoadedListener()
        {
            _controllers.GooglePlaySave.GameSaveConflictLoadedAction -= GameSaveConflictLoadedListener;
            MergeDeserializePackProgressionByList(_controllers.GooglePlaySave.ConflictedPackProgressionStringList);
        }

        public override void SaveInServer()
        {
            // The same serialized string is stored locally under the inherited key and sent as the
            // snapshot data.
            var userdata = SerializePackProgression();
            PlayerPrefs.SetString(PackProgressionString, userdata);
            PlayerPrefs.Save();
            _controllers.GooglePlaySave.CreateNewSnapshot(userdata);
        }
    }
}

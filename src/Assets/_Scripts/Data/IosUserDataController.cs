/*
 * Connects user progression to iCloud: it merges loaded and externally changed progression strings
 * into the base data, and on save writes to PlayerPrefs and iCloud.
 */
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class IosUserDataController : UserDataController
    {
        public IosUserDataController(GeneralController controllers) : base(controllers)
        {
        }

        /// <summary>
        /// An auto-property, so coins live only in this object and start at 0.
        /// </summary>
        public override int Coins { get; protected set; }

        public override void Init()
        {
            _controllers.ICloudSave.GameSaveLoadedAction -= ICloudGameSaveLoadedListener;
            _controllers.ICloudSave.GameSaveConflictLoadedAction -= ICloudGameSaveConflictLoadedListener;
            _controllers.ICloudSave.GameSaveLoadedAction += ICloudGameSaveLoadedListener;
            // The add follows the remove so repeated Init calls keep a single subscription each.
            _controllers.ICloudSave.GameSaveConflictLoadedAction += ICloudGameSaveConflictLoadedListener;
        }

        private void ICloudGameSaveLoadedListener()
        {
            _controllers.ICloudSave.GameSaveLoadedAction -= ICloudGameSaveLoadedListener;
            MergeDeserializePackProgressionByList(_controllers.ICloudSave.PackProgressionStringList);
        }

        private void ICloudGameSaveConflictLoadedListener()
        {
            // Stays subscribed, unlike the load listener, so every external change merges the
            // whole conflicted list again, including earlier entries.
            MergeDeserializePackProgressionByList(_controllers.ICloudSave.ConflictedPackProgressionStringList);
        }

        public override void SaveInServer()
        {
            var userdata = SerializePackProgression();
            PlayerPrefs.SetString(PackProgressionString, userdata);
            PlayerPrefs.Save();
            _controllers.ICloudSave.Save(userdata);
        }
    }
}

/*
 * Syncs the last unlocked level of the last played pack with a Steam integer stat. After stats
 * arrive, a higher remote value unlocks levels locally. On save, a higher local value is written
 * back, so both sides only move up.
 */
using System;
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class DesktopUserDataController : UserDataController
    {
        private const string LastUnlockLevelId = "LastLevelKey";
        private SteamworksWrapper _steamworks;

        public DesktopUserDataController(GeneralController controllers) : base(controllers)
        {
        }

        public override void Init()
        {
            _steamworks = UnityEngine.Object.FindObjectOfType<SteamworksWrapper>();
            // Without a SteamworksWrapper in the scene, _steamworks stays null and the Steam sync
            // below does nothing.
            if (null == _steamworks)
            {
                return;
            }

            _steamworks.StatsReceivedListener -= SteamStatesRecievedListener;
            _steamworks.StatsReceivedListener += SteamStatesRecievedListener;
        }

        private void SteamStatesRecievedListener()
        {
            _controllers.ChangeText("Recieved");
            // Handles only the first stats arrival after Init. A missing remote stat reads as 0,
            // which never exceeds the local value.
            _steamworks.StatsReceivedListener -= SteamStatesRecievedListener;
            var lastLevelId = _steamworks.GetInt(LastUnlockLevelId, 0);
            var currentLevelId = GetLastUnlockLevelId(LastPlayedPackId);
            if (lastLevelId > currentLevelId)
            {
                // Unlocks the last played pack's levels 0 through lastLevelId inclusive; a remote
                // value of 5 unlocks six levels.
                for (int i = 0; i <= lastLevelId; i++)
                {
                    SetLevelUnlocked(LastPlayedPackId, i);
                }

                // Subscribers are told only when levels were actually unlocked.
                if (null != UserDataUpdatedAction)
                {
                    UserDataUpdatedAction();
                }
            }
        }

        /// <summary>
        /// The Steam stat is pushed before the base save.
        /// </summary>
        public override void SaveInServer()
        {
            SaveLastUnlockLevelId();
            _controllers.ChangeText("SaveStringInFile");
            base.SaveInServer();
        }

        /// <summary>
        /// Only writes when the local level beats the remote one. For example, local 7 against
        /// remote 5 writes 7, and local 3 against remote 5 writes nothing.
        /// </summary>
        private void SaveLastUnlockLevelId()
        {
            if (null == _steamworks)
            {
                return;
            }

            var currentLevelId = GetLastUnlockLevelId(LastPlayedPackId);
            var lastLevelId = _steamworks.GetInt(LastUnlockLevelId, 0);
            Debug.Log("local " + currentLevelId + " remote " + lastLevelId);
            if (currentLevelId > lastLevelId)
            {
                _steamworks.SetInt(LastUnlockLevelId, currentLevelId, true);
            }
        }
    }
}

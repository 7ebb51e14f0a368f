/*
 * Turns game events into Unity Analytics custom events whose data is a pack and level dictionary,
 * with a percent added for level ends. Level start, win and lose come from the GameController
 * actions that the setter subscribes to; popup and video events are sent when their public methods
 * are called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Assets._Scripts
{
    /// <summary>
    /// Sends level starts, wins and losses of each game scene and the popup and video events.
    /// </summary>
    public class AnalyticsController : MonoBehaviour
    {
        /// <summary>
        /// Each game scene brings a new GameController, so its actions are subscribed here.
        /// </summary>
        public GameController GameController
        {
            set
            {
                // Only adds handlers: there is no getter, and nothing here removes them from an
                // earlier controller.
                value.LevelStartAction += LevelStartListener;
                value.LevelWinAction += LevelWinListener;
                value.LevelLoseAction += LevelLoseListener;
            }
        }

        public void SendPopupPremiumShowEvent(string sceneName)
        {
            Analytics.CustomEvent("PopupPremiumShow", new Dictionary<string, object> { { "scene", sceneName } });
        }

        public void SendVideoWatchedEvent(int packId, int levelId)
        {
            Analytics.CustomEvent("VideoWatched", LevelData(packId, levelId));
        }

        private void LevelStartListener(int packId, int levelId)
        {
            Analytics.CustomEvent("LevelStart", LevelData(packId, levelId));
        }

        private void LevelWinListener(int packId, int levelId, int percent)
        {
            SendLevelEndEvent("LevelWin", packId, levelId, percent);
        }

        private void LevelLoseListener(int packId, int levelId, int percent)
        {
            SendLevelEndEvent("LevelLose", packId, levelId, percent);
        }

        private void SendLevelEndEvent(string eventName, int packId, int levelId, int percent)
        {
            // LevelData makes a new dictionary per call, so adding percent touches only this
            // event; losing pack 1 level 4 at 37 sends LevelLose with pack 1, level 4, percent 37.
            Dictionary<string, object> data = LevelData(packId, levelId);
            data.Add("percent", percent);
            Analytics.CustomEvent(eventName, data);
        }

        private Dictionary<string, object> LevelData(int packId, int levelId)
        {
            return new Dictionary<string, object> { { "pack", packId }, { "level", levelId } };
        }
    }
}

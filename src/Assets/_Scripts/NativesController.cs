using UnityEngine;

namespace Assets._Scripts
{
    /// <summary>
    /// Signs in to the platform's game services and then loads achievements, leaderboards and
    /// saved games. Desktop and tvOS have nothing to connect.
    /// </summary>
    public class NativesController : MonoBehaviour
    {
        private GeneralController _controllers;
        private bool _isConnected;

        private void Awake()
        {
            _controllers = FindObjectOfType<GeneralController>();
        }

        /// <summary>
        /// Called on every menu start. Handlers are removed before they are added and the loads run
        /// once per session, so a reload neither subscribes twice nor loads twice.
        /// </summary>
        public void Connect()
        {
            if (_isConnected)
            {
                return;
            }

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    GooglePlayConnection.ActionPlayerConnected -= GooglePlayPlayerConnectedListener;
                    GooglePlayConnection.ActionPlayerConnected += GooglePlayPlayerConnectedListener;
                    GooglePlayConnection.Instance.Connect();
                    break;

                case RuntimePlatform.IPhonePlayer:
                    GameCenterManager.OnAuthFinished -= GameCenterAuthFinishedListener;
                    GameCenterManager.OnAuthFinished += GameCenterAuthFinishedListener;
                    GameCenterManager.Init();
                    break;
            }
        }

        private void GooglePlayPlayerConnectedListener()
        {
            GooglePlayConnection.ActionPlayerConnected -= GooglePlayPlayerConnectedListener;
            _isConnected = true;

            _controllers.Achievements.LoadGooglePlay();
            _controllers.Leaderboard.LoadGooglePlay();
            _controllers.GooglePlaySave.Load();
        }

        private void GameCenterAuthFinishedListener(ISN_Result result)
        {
            GameCenterManager.OnAuthFinished -= GameCenterAuthFinishedListener;

            if (result.IsSucceeded)
            {
                _isConnected = true;
                _controllers.ICloudSave.Load();
            }
        }
    }
}

/*
 * Runs the win scene. On Start it stops audio, hides the loading screen and waits for the media
 * player to end or report an error. Either event leads to one exit that unhooks both handlers,
 * sets LastPlayedPackId to 1, shows the loading screen and loads IntroScene asynchronously.
 */
namespace Assets._Scripts
{
    using Assets._Scripts.Data;

    using UnityEngine.SceneManagement;

    using UnityEngine;

    public class GameWinController : MonoBehaviour
    {

        #region Member Variables

        #region Serialized Fields

        /// <summary>
        /// This must be assigned in the inspector, because Start subscribes to its events without a
        /// null check.
        /// </summary>
        [SerializeField]
        private MediaPlayerCtrl _scrMedia;

        #endregion

        private AudioController _audioController;
        private LoadingScreenController _loadingScreenController;
        private UserData _userData;

        #endregion

        #region Unity Methods

        private void Awake()
        {
            _audioController = FindObjectOfType<AudioController>();
            _loadingScreenController = FindObjectOfType<LoadingScreenController>();
            _userData = FindObjectOfType<UserData>();
        }

        // Use this for initialization
        private void Start()
        {
            _audioController.StopMusicAndSound();
            _loadingScreenController.Hide(null);

            _scrMedia.OnEnd += TrailerVideoEndListener;
            _scrMedia.OnVideoError += TrailerVideoErrorListener;
        }

        #endregion

        #region Utils Methods

        private void TrailerVideoEndListener()
        {
            LoadIntroScene();
        }

        private void TrailerVideoErrorListener(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorcode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorcodeextra)
        {
            LoadIntroScene();
        }


        private void LoadIntroScene()
        {
            // Removing both handlers means a later end or error event from the same player cannot
            // start a second scene load.
            _scrMedia.OnEnd -= TrailerVideoEndListener;
            _scrMedia.OnVideoError -= TrailerVideoErrorListener;

            _userData.LastPlayedPackId = 1;
            _loadingScreenController.ShowWithoutAnimation();
            SceneManager.LoadSceneAsync("IntroScene");
        }

        #endregion



    }
}

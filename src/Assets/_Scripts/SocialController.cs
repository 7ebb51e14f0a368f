/*
 * Shares game content. It offers a general share of a localized message with a screenshot texture,
 * and Twitter posts of a GIF through IOSSocialManager that report their start and finish through
 * two Action fields.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

namespace Assets._Scripts
{
    public class SocialController : MonoBehaviour
    {
        [SerializeField] private Texture2D _textureScreenshot;

        private const string ParallyzedAndroidShortUrl = "https://links.example/android";
        private const string ParallyzedIOSShortUrl = "https://links.example/ios";

        public Action TwitterShareStared;
        public Action TwitterShareFinished;

        private void Awake()
        {
            // Kept across scene loads, so a share started in one scene can still report its start
            // and result after a scene change.
            DontDestroyOnLoad(gameObject);
        }

        public void ShareMedia()
        {
            UM_ShareUtility.ShareMedia(string.Empty, GetShareText(), _textureScreenshot);
        }

        /// <summary>
        /// Win and fail shares send the same message; only the GIF path differs.
        /// </summary>
        public void ShareLevelWinOnTwitterWithGif(string path)
        {
            ShareTwitterGif(path, GetShareText());
        }

        public void ShareLevelFailOnTwitterWithGif(string path)
        {
            ShareTwitterGif(path, GetShareText());
        }

        private void ShareTwitterGif(string path, string message)
        {
            // Handlers are attached to the static IOSSocialManager events for each share, and each
            // removes itself when it fires, so handlers do not pile up once both events have
            // arrived.
            IOSSocialManager.OnTwitterPostStart += OnTwitterPostStart;
            IOSSocialManager.OnTwitterPostResult += OnTwitterPostResult;
            IOSSocialManager.Instance.TwitterPostGif(message, path);
        }

        private void OnTwitterPostResult(ISN_Result result)
        {
            Debug.Log("OnTwitterPostResult : " + result.IsSucceeded);
            IOSSocialManager.OnTwitterPostResult -= OnTwitterPostResult;

            if (TwitterShareFinished != null)
            {
                TwitterShareFinished();
            }
        }

        private void OnTwitterPostStart()
        {
            Debug.Log("OnTwitterPostStart");

            IOSSocialManager.OnTwitterPostStart -= OnTwitterPostStart;

            if (TwitterShareStared != null)
            {
                TwitterShareStared();
            }
        }

        private string GetShareText()
        {
            string text = ScriptLocalization.Get("SocialTwitterShareMessage");

            // When the localized lookup comes back empty, a built-in English message is used
            // instead.
            if (text.Equals(string.Empty))
            {
                text = "Join me! I made it this far in #parallyzed, a unique and haunting platform runner. ";
            }

            return text;
        }
    }
}

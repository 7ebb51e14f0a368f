/*
 * Shows Unity Ads placements: a rewarded video whose result is turned into one of three caller-set
 * actions, and an interstitial that is skipped when the caller forbids it or no-ads was bought.
 * Awake looks up the scene's UserData, which ShowAd needs to read the purchase flag, so ShowAd
 * relies on Awake having run first.
 */
using Assets._Scripts.Data;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Assets._Scripts
{
    /// <summary>
    /// Rewarded videos for the revive popup and interstitials after a failed level.
    /// </summary>
    public class AdController : MonoBehaviour
    {
        private const string RewardedVideoPlacementId = "rewardedVideo";
        private const string InterstitialPlacementId = "video";

        public System.Action RewardedVideoWatchedAction;
        public System.Action RewardedVideoNotWatchedAction;
        public System.Action RewardedVideoWatchedFailedAction;

        private UserData _userData;

        private void Awake()
        {
            // Found once here; ShowAd reads the no-ads flag through it on every call.
            _userData = FindObjectOfType<UserData>();
        }

        public bool IsVideoAvailable()
        {
            return Advertisement.IsReady(RewardedVideoPlacementId);
        }

        public bool IsPopupReviveButtonVideoAvailable()
        {
            return IsVideoAvailable();
        }

        public void ShowRewardedVideo()
        {
            Advertisement.Show(RewardedVideoPlacementId, new ShowOptions { resultCallback = RewardedVideoResultListener });
        }

        /// <summary>
        /// Shows an interstitial only where the caller allows it and no-ads was not bought.
        /// </summary>
        public void ShowAd(bool isAdCanBeShown)
        {
            if (!isAdCanBeShown || _userData.GetUserData().NoAdsBought)
            {
                return;
            }

            Advertisement.Show(InterstitialPlacementId, new ShowOptions());
        }

        private void RewardedVideoResultListener(ShowResult result)
        {
            // Starts as the failed action, so any result other than Finished or Skipped, such as
            // Failed, ends here; an action left null is just skipped.
            System.Action action = RewardedVideoWatchedFailedAction;

            if (ShowResult.Finished == result)
            {
                action = RewardedVideoWatchedAction;
            }
            else if (ShowResult.Skipped == result)
            {
                action = RewardedVideoNotWatchedAction;
            }

            if (null != action)
            {
                action();
            }
        }
    }
}

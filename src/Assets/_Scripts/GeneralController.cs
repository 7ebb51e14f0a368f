/*
 * Holds one persistent object that finds the game's service controllers once and exposes them as
 * read-only properties. Awake marks the object to survive scene loads and looks up each controller
 * with FindObjectOfType, so the controllers must already be in the scene when it wakes, and any
 * that are missing stay null. In test mode, Start shows a debug text that ChangeText appends to.
 */
namespace Assets._Scripts
{
    using Assets._Scripts.Data;
    using Assets._Scripts.GameServices;
    using Assets._Scripts.Popup;
    using Assets._Scripts.Store;
    using Assets._Scripts.Util;

    using UnityEngine;
    using UnityEngine.UI;
    
    public class GeneralController : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Inside this class the name Application refers to this property rather than
        /// UnityEngine.Application, so the IsTestMode call in Start goes to the controller.
        /// </summary>
        public ApplicationController Application { get; private set; }
        public NativesController Natives { get; private set; }
        public InAppPurchaseController InAppPurchase { get; private set; }
        public AchievementsController Achievements { get; private set; }
        public TellevikController TellevikCtrl { get; private set; }
        public LeaderboardController Leaderboard { get; private set; }
        public GooglePlaySaveController GooglePlaySave { get; private set; }
        public ICloudSaveController ICloudSave { get; private set; }
        public EconomyController Economy { get; private set; }
        public PopupController Popup { get; private set; }
        public AnalyticsController Analytics { get; private set; }
        public AudioController Audio { get; private set; }
        public AdController Ad { get; private set; }


        #endregion

        

        #region Serialized Fields

        [SerializeField]
        private Text _text;

        #endregion


        #region Unity Methods

        private void Awake()
        {
            // The references below are set only in this Awake, so they are not refreshed when a
            // new scene loads.
            DontDestroyOnLoad(gameObject);

            Application = FindObjectOfType<ApplicationController>();
            Economy = FindObjectOfType<EconomyController>();
            Popup = FindObjectOfType<PopupController>();
            Analytics = FindObjectOfType<AnalyticsController>();
            Natives = FindObjectOfType<NativesController>();
            InAppPurchase = FindObjectOfType<InAppPurchaseController>();
            Achievements = FindObjectOfType<AchievementsController>();
            Leaderboard = FindObjectOfType<LeaderboardController>();
            GooglePlaySave = FindObjectOfType<GooglePlaySaveController>();
            ICloudSave = FindObjectOfType<ICloudSaveController>();
            Audio = FindObjectOfType<AudioController>();
            Ad = FindObjectOfType<AdController>();
            TellevikCtrl = FindObjectOfType<TellevikController>();
        }

        private void Start()
        {
            if (Application.IsTestMode())
            {
                _text.gameObject.SetActive(true);
            }
        }

        #endregion

        #region Utils Methods

        public void ChangeText(string txt)
        {
            _text.text += txt + " /* */ ";
        }

        #endregion
    }
}

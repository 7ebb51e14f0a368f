/*
 * Keeps all user settings and counters in memory. Each property is an auto-property override, so
 * nothing loaded or saved through the base applies, and the values reset with each new instance.
 */
using Assets._Scripts.Pack;
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class TvOsUserDataController : UserDataController
    {
        public TvOsUserDataController(GeneralController controllers) : base(controllers)
        {
            // Runs after the base constructor, so coins start at 100. The boolean flags, including
            // sound and music, start false.
            Coins = 100;
        }

        public override int LastPlayedPackId { get; set; }

        public override bool IsTrailerShown { get; set; }

        public override int DieCount { get; protected set; }

        public override int JumpCount { get; protected set; }

        public override int SwitchCount { get; protected set; }

        public override int SwitchCountInTheAir { get; protected set; }

        public override int Coins { get; protected set; }

        public override bool NoAdsBought { get; set; }

        public override bool IsSoundOn { get; set; }

        public override bool IsMusicOn { get; set; }

        public override bool IsRatePopupShown { get; set; }

        public override void DeleteData()
        {
            // Clearing progression means swapping in a new empty list.
            _packProgressionList = new System.Collections.Generic.List<PackProgression>();
        }

        /// <summary>
        /// Returns in both branches, so nothing is written.
        /// </summary>
        public override void Save()
        {
            if (null == _packProgressionList)
                return;
        }
    }
}

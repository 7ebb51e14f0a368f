/*
 * Stores the per-level settings edited on a level prefab and exposes each through a getter;
 * LevelController reads the level size from it to turn positions into a pass percent.
 */
using UnityEngine;

namespace Assets._Scripts.Level
{
    /// <summary>
    /// Sits on the root of a level prefab and holds the values the level is played with.
    /// </summary>
    public class LevelProperties : MonoBehaviour
    {
        [SerializeField] private PlayerState _playerState;
        [SerializeField] private bool _isReverseGravity;
        [SerializeField] private bool _isJumpEnabled = true;
        /// <summary>
        /// ModernLevelBackgroundController maps Left to left and any other side to right.
        /// </summary>
        [SerializeField] private MovementSide _upLevelMovementSide;
        [SerializeField] private MovementSide _downLevelMovementSide;
        /// <summary>
        /// Whole units per second; movers multiply it by Time.deltaTime each frame.
        /// </summary>
        [SerializeField] private int _speed = 5;
        [SerializeField] private Color _cameraBackgroundColor = Color.black;
        /// <summary>
        /// The x distance counted as the whole level; a position at half of it gives 50 percent in
        /// LevelController.
        /// </summary>
        [SerializeField] private float _levelSize = 100f;

        public PlayerState GetPlayerState()
        {
            return _playerState;
        }

        public bool IsReverseGravity()
        {
            return _isReverseGravity;
        }

        public bool IsJumpEnabled()
        {
            return _isJumpEnabled;
        }

        public MovementSide GetUpLevelMovementSide()
        {
            return _upLevelMovementSide;
        }

        public MovementSide GetDownLevelMovementSide()
        {
            return _downLevelMovementSide;
        }

        public int GetSpeed()
        {
            return _speed;
        }

        public Color GetCameraBackgroundColor()
        {
            return _cameraBackgroundColor;
        }

        public float GetLevelSize()
        {
            return _levelSize;
        }
    }
}

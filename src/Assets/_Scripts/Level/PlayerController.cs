/*
 * Runs two actors that trade an upper and a lower place on the track. Awake records both places
 * and attaches an ActorTrigger to each actor, whose contacts come back through ActorTriggerEnter
 * and are raised as events chosen by the other object's tag. Jumps and switches are only timers
 * plus an animation value. Update counts a jump down in scaled seconds, which stops while paused,
 * and a switch down in frames. When either timer ends, UpdateMoveAnimation picks what still runs.
 * The jump, switch and air-switch counters cover the play since the last SetState or
 * ContinuePlaying.
 */
using UnityEngine;

namespace Assets._Scripts.Level
{
    /// <summary>
    /// The two actors; their scene positions are the upper (Actor1) and lower (Actor2) places.
    /// Contacts of either actor become the Hit actions by the other object's tag.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Gets the actor that hit and the obstacle; ActorHitedObsyacleLocalPosition is already set
        /// when it is raised.
        /// </summary>
        public System.Action<GameObject, GameObject> PlayerHitObstacleAction;
        public System.Action PlayerHitExitAction;
        public System.Action PlayerHitLevelEndAction;
        public System.Action<GameObject, bool> PlayerHitTutorialPropertiesAction;
        public System.Action PlayerHitTutorialPlayerStopLineAction;
        public System.Action<Tutorial> PlayerHitTutorialEndAction;
        public System.Action LevelFailAnimationCompleteAction;
        public System.Action PlayerStateChangeStartAction;
        public System.Action PlayerStateChangeEndAction;

        [SerializeField] private GameObject _actor1;
        [SerializeField] private GameObject _actor2;
        /// <summary>
        /// Seconds a jump lasts; JumpPlayers refuses a new jump until it runs out.
        /// </summary>
        [SerializeField] private float _jumpTime = 0.6f;
        /// <summary>
        /// Counted in frames, not seconds, so a switch lasts longer in real time at a lower frame
        /// rate.
        /// </summary>
        [SerializeField] private int _switchFrames = 8;
        /// <summary>
        /// Delay before LevelFailAnimationCompleteAction; Invoke waits in scaled time.
        /// </summary>
        [SerializeField] private float _failAnimationTime = 1f;

        private AudioController _audioController;
        private Vector3 _upPosition;
        private Vector3 _downPosition;
        private PlayerState _state;
        private bool _isNormalGravity = true;
        private MovementSide _upMovementSide;
        private MovementSide _downMovementSide;
        /// <summary>
        /// Above 0 while a jump runs. This also blocks a second jump and marks a switch as an air
        /// switch.
        /// </summary>
        private float _jumpTimeLeft;
        private bool _isJumpPaused;
        private int _switchFramesLeft;

        public bool IsJumpEnabled { get; set; }
        public int SwitchCount { get; private set; }
        public int JumpCount { get; private set; }
        public int AirSwitchCount { get; private set; }
        /// <summary>
        /// The world-space offset of the hit actor from the LevelProperties object, e.g. actor at
        /// (5,2,0) and LevelProperties at (3,0,0) give (2,2,0).
        /// </summary>
        public Vector3 ActorHitedObsyacleLocalPosition { get; private set; }
        public PlayerAnimation CurrentAnimation { get; private set; }
        public bool IsBlinking { get; private set; }

        private void Awake()
        {
            // An AudioController must be in the scene: JumpPlayers, SwitchPlayers and LevelFailed
            // call it without a null check.
            _audioController = FindObjectOfType<AudioController>();
            // Read before anything moves the actors, so PlaceActors can put either actor in either
            // place later.
            _upPosition = _actor1.transform.localPosition;
            _downPosition = _actor2.transform.localPosition;
            _actor1.AddComponent<ActorTrigger>().PlayerController = this;
            _actor2.AddComponent<ActorTrigger>().PlayerController = this;
        }

        private void Update()
        {
            // The jump timer stands still while paused; the switch count below goes on regardless.
            if (0 < _jumpTimeLeft && !_isJumpPaused)
            {
                _jumpTimeLeft -= Time.deltaTime;
                // E.g. with _jumpTime 0.6 at 60 fps this ends after about 36 frames.
                if (0 >= _jumpTimeLeft)
                {
                    UpdateMoveAnimation();
                }
            }

            // With _switchFrames 8, the end event comes on the eighth Update after the switch
            // starts.
            if (0 < _switchFramesLeft)
            {
                _switchFramesLeft--;
                if (0 == _switchFramesLeft)
                {
                    UpdateMoveAnimation();
                    // Raised after the animation is settled, so handlers see Switch already
                    // replaced.
                    Raise(PlayerStateChangeEndAction);
                }
            }
        }

        #region State

        public void Restart(PlayerState state, bool isNormalGravity)
        {
            // Drops a pending LevelFailAnimationComplete, so a restart during the fail delay does
            // not raise it.
            CancelInvoke();
            _jumpTimeLeft = 0;
            _isJumpPaused = false;
            _switchFramesLeft = 0;
            IsBlinking = false;
            ActorHitedObsyacleLocalPosition = Vector3.zero;
            CurrentAnimation = PlayerAnimation.Idle;
            // Not animated, so no PlayerStateChangeStartAction is raised and no sound plays.
            SetState(state, isNormalGravity, false);
        }

        public void SetState(PlayerState state, bool isNormalGravity, bool isAnimated)
        {
            _state = state;
            _isNormalGravity = isNormalGravity;
            ResetCounters();
            // Until SetMovementSide is called both sides are Left, the enum's default.
            PlaceActors();

            if (isAnimated)
            {
                StartSwitchAnimation();
            }
        }

        public void SetMovementSide(MovementSide upSide, MovementSide downSide)
        {
            _upMovementSide = upSide;
            _downMovementSide = downSide;
            PlaceActors();
        }

        public void JumpPlayers()
        {
            // One jump at a time: a jump cannot be restarted or extended while it runs.
            if (!IsJumpEnabled || 0 < _jumpTimeLeft)
            {
                return;
            }

            JumpCount++;
            _jumpTimeLeft = _jumpTime;
            CurrentAnimation = PlayerAnimation.Jump;
            _audioController.PlayJumpSound();
        }

        public void SwitchPlayers()
        {
            // There is no guard, so a switch during a running switch restarts the frame count and
            // raises the start event again.
            SwitchCount++;
            if (0 < _jumpTimeLeft)
            {
                AirSwitchCount++;
            }

            _audioController.PlaySwipeSound();
            // Any state other than Actor1Up turns into Actor1Up.
            _state = PlayerState.Actor1Up == _state ? PlayerState.Actor2Up : PlayerState.Actor1Up;
            PlaceActors();
            StartSwitchAnimation();
        }

        public void PauseJump()
        {
            _isJumpPaused = true;
        }

        public void UnPause()
        {
            _isJumpPaused = false;
            // Replaces whatever was set before, such as Stop.
            CurrentAnimation = 0 < _jumpTimeLeft ? PlayerAnimation.Jump : PlayerAnimation.Idle;
        }

        public void LevelFailed()
        {
            // Ends the jump so a later switch is not counted as an air switch.
            _jumpTimeLeft = 0;
            CurrentAnimation = PlayerAnimation.Die;
            _audioController.PlayDeathSound();
            // Called by method name, so renaming LevelFailAnimationComplete breaks it without a
            // compile error.
            Invoke("LevelFailAnimationComplete", _failAnimationTime);
        }

        public void LevelResolved()
        {
            _jumpTimeLeft = 0;
            CurrentAnimation = PlayerAnimation.Win;
        }

        public void SetLevelEndState()
        {
            CurrentAnimation = PlayerAnimation.LevelEnd;
        }

        public void SetLastLevelEndState()
        {
            CurrentAnimation = PlayerAnimation.LastLevelEnd;
        }

        /// <summary>
        /// After a revive: the failed run's counts are already in the totals, and a switch cut off
        /// by the hit ended while nobody listened, so its end is raised here.
        /// </summary>
        public void ContinuePlaying()
        {
            ResetCounters();
            // Stays on until StopBlinkingAnimation or Restart clears it.
            IsBlinking = true;
            CurrentAnimation = PlayerAnimation.Idle;
            // Cleared so Update does not raise the end event a second time after the one raised
            // below.
            _switchFramesLeft = 0;

            Raise(PlayerStateChangeEndAction);
        }

        #endregion

        #region Animations

        public void StopAnimation()
        {
            CurrentAnimation = PlayerAnimation.Stop;
        }

        public void PlayIdleAnimation()
        {
            CurrentAnimation = PlayerAnimation.Idle;
        }

        public void StopBlinkingAnimation()
        {
            IsBlinking = false;
        }

        private void StartSwitchAnimation()
        {
            // Raised before the count and animation change, so a handler still sees the previous
            // CurrentAnimation.
            Raise(PlayerStateChangeStartAction);

            _switchFramesLeft = _switchFrames;
            CurrentAnimation = PlayerAnimation.Switch;
        }

        // A stop, death or win set meanwhile stays.
        private void UpdateMoveAnimation()
        {
            if (PlayerAnimation.Jump == CurrentAnimation || PlayerAnimation.Switch == CurrentAnimation)
            {
                // Switch wins over Jump, and Jump wins over Idle. E.g. a jump ending with 3 switch
                // frames left keeps Switch. When those frames end with the jump over, the result
                // is Idle.
                CurrentAnimation = 0 < _switchFramesLeft ? PlayerAnimation.Switch
                    : 0 < _jumpTimeLeft ? PlayerAnimation.Jump : PlayerAnimation.Idle;
            }
        }

        /// <summary>
        /// Reached only through the Invoke in LevelFailed.
        /// </summary>
        private void LevelFailAnimationComplete()
        {
            Raise(LevelFailAnimationCompleteAction);
        }

        #endregion

        private static void Raise(System.Action action)
        {
            if (null != action)
            {
                action();
            }
        }

        private void ResetCounters()
        {
            SwitchCount = 0;
            JumpCount = 0;
            AirSwitchCount = 0;
        }

        private void PlaceActors()
        {
            bool isActor1Up = PlayerState.Actor1Up == _state;
            PlaceActor(_actor1, isActor1Up);
            PlaceActor(_actor2, !isActor1Up);
        }

        // Faces the way its half runs; upside down under reverse gravity.
        private void PlaceActor(GameObject actor, bool isUp)
        {
            MovementSide side = isUp ? _upMovementSide : _downMovementSide;
            actor.transform.localPosition = isUp ? _upPosition : _downPosition;
            // E.g. an up actor whose side is Left, under reverse gravity, gets scale (-1,-1,1).
            // Any authored scale size is overwritten with 1.
            actor.transform.localScale = new Vector3(MovementSide.Left == side ? -1 : 1, _isNormalGravity ? 1 : -1, 1);
        }

        public void ActorTriggerEnter(GameObject actor, GameObject other)
        {
            // Tags are compared exactly; a contact with any other tag is ignored.
            switch (other.tag)
            {
                case "Obstacle":
                    // Needs a LevelProperties in the scene and looks it up on every obstacle hit.
                    ActorHitedObsyacleLocalPosition =
                        actor.transform.position - FindObjectOfType<LevelProperties>().transform.position;
                    if (null != PlayerHitObstacleAction)
                    {
                        PlayerHitObstacleAction(actor, other);
                    }
                    break;
                case "Exit":
                    Raise(PlayerHitExitAction);
                    break;
                case "LevelEnd":
                    Raise(PlayerHitLevelEndAction);
                    break;
                case "TutorialProperties":
                    // Read before the object is switched off below.
                    TutorialProperties properties = other.GetComponent<TutorialProperties>();
                    // Off until TutorialController.Restart, so the other actor does not fire it again.
                    other.SetActive(false);
                    if (null != PlayerHitTutorialPropertiesAction)
                    {
                        PlayerHitTutorialPropertiesAction(properties.GetTutorialScreen(), properties.IsRightButtonEnabled());
                    }
                    break;
                case "TutorialStopLine":
                    Raise(PlayerHitTutorialPlayerStopLineAction);
                    break;
                case "TutorialEnd":
                    if (null != PlayerHitTutorialEndAction)
                    {
                        // Needs a TutorialController in the scene; its serialized tutorial is
                        // passed on.
                        PlayerHitTutorialEndAction(FindObjectOfType<TutorialController>().GetTutorial());
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Added by PlayerController to both actors: hands their trigger contacts to it.
    /// </summary>
    public class ActorTrigger : MonoBehaviour
    {
        /// <summary>
        /// Set by PlayerController.Awake right after the component is added.
        /// </summary>
        public PlayerController PlayerController;

        private void OnTriggerEnter2D(Collider2D other)
        {
            // gameObject is the actor this component was added to.
            PlayerController.ActorTriggerEnter(gameObject, other.gameObject);
        }
    }
}

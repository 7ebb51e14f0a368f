/*
 * Runs one level of the game scene. Awake finds the scene-wide controllers, and the Start
 * coroutine loads the level before buttons are shown. After that, button, keyboard and swipe input
 * go to the player controller, while Update scrolls the backgrounds and level at the level's
 * speed. Player collision callbacks end the attempt as a win or a loss: they update saved user
 * data, raise the LevelStart/Win/Lose actions and ask the popup controller for win, fail, revive,
 * premium or tutorial popups. Time.timeScale carries state: 0 after an app pause, 0.3 under a
 * tutorial screen, 1 in normal play. Buttons and the back listener are re-enabled only inside the
 * loading screen's Hide callback, after a load or restart.
 */
using System.Collections;
using System.Collections.Generic;
using Assets._Scripts.Control;
using Assets._Scripts.Data;
using Assets._Scripts.Level;
using Assets._Scripts.Obstacles;
using Assets._Scripts.Popup;
using Assets._Scripts.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets._Scripts
{
	public class GameController : MonoBehaviour
	{
		/// <summary>
		/// Raised with pack id and level id when the first input of an attempt starts the level; it
		/// is null-checked before each call.
		/// </summary>
		public System.Action<int, int> LevelStartAction;
		/// <summary>
		/// Raised with pack id, level id and a distance percent; both win paths here pass 100.
		/// </summary>
		public System.Action<int, int, int> LevelWinAction;
		/// <summary>
		/// Raised from ShowPopupLevelFailed with the percent of level distance reached where the
		/// obstacle was hit.
		/// </summary>
		public System.Action<int, int, int> LevelLoseAction;

		[SerializeField]
		private PlayerController _playerController;

		[SerializeField]
		private LevelController _levelController;

		[SerializeField]
		private Button _leftButton;

		[SerializeField]
		private Button _rightButton;

		[SerializeField]
		private GameObject _immortalButton;

		[SerializeField]
		private GameObject _buttonWin;

		[SerializeField]
		private Canvas _canvas;

		/// <summary>
		/// While true, obstacle hits are ignored. The test button toggles it, and ContinuePlaying
		/// sets it for three seconds.
		/// </summary>
		private bool _isImmortalMode;
		/// <summary>
		/// False until StartLevel runs; until then a jump or switch press starts the level instead
		/// of acting.
		/// </summary>
		private bool _isGameStart;
		/// <summary>
		/// Update moves the backgrounds and level only while this is true.
		/// </summary>
		private bool _isGamePlaying;
		/// <summary>
		/// Set while the player changes state and once the level end is reached; jump and switch
		/// input is dropped while it is set.
		/// </summary>
		private bool _isBusy;
		private bool _isTutorialMode;
		private bool _isTutorialScreenShown;
		private bool _isLeftButtonDisabled;
		private bool _isRightButtonDisabled;
		/// <summary>
		/// Whether the revive offer may still be shown. ContinuePlaying clears it, so there is one
		/// revive per attempt; load and restart set it again.
		/// </summary>
		private bool _isCanCantinue;
		/// <summary>
		/// Which single button a tutorial screen accepts; EnableButtonForTutorial turns it into the
		/// two disabled flags.
		/// </summary>
		private bool _isRightButtonEnabled;
		private bool _isTutorialPopupCanBeShown;
		private GameObject _tutorialScreen;
		/// <summary>
		/// Level speed from LevelProperties, shared by level movement and both background
		/// controllers.
		/// </summary>
		private int _gameSpeed;
		private UserData _userData;
		private LevelBackgroundController _bgController;
		private ModernLevelBackgroundController _modernBgController;
		private GesturesController _gestureController;
		private AudioController _audioController;
		private AdController _adController;
		private PopupController _popupController;
		private AnalyticsController _analyticsController;
		private RecordController _recordController;
		private LoadingScreenController _loadingScreenController;
		private ApplicationController _applicationController;
		private GeneralController _controllers;
		private bool _isPausePopupShown;

		/// <summary>
		/// Set when Actor1 hits a hedgehog obstacle, which makes the fail flow prefer the hedgehog
		/// jump tutorial popup.
		/// </summary>
		private bool _isPlayer1HitBigHedgehog;

		/// <summary>
		/// Only the game time is frozen here; the next left or right press sees a time scale of 0
		/// and only restores it to 1.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus && _isGamePlaying)
			{
				Time.timeScale = 0;
			}
		}

		private void Awake()
		{
			// A previous scene may have left the time scale at 0 or 0.3.
			Time.timeScale = 1;
			_userData = FindObjectOfType<UserData>();
			_gestureController = FindObjectOfType<GesturesController>();
			_controllers = FindObjectOfType<GeneralController>();
			_audioController = FindObjectOfType<AudioController>();
			_adController = FindObjectOfType<AdController>();
			_analyticsController = FindObjectOfType<AnalyticsController>();
			_loadingScreenController = FindObjectOfType<LoadingScreenController>();
			_applicationController = FindObjectOfType<ApplicationController>();
			_popupController = FindObjectOfType<PopupController>();
			// The popup and analytics controllers get a back reference here, before Start, so they
			// can call the public methods below.
			_popupController.GameController = this;

			AnalyticsController analyticsController = FindObjectOfType<AnalyticsController>();
			analyticsController.GameController = this;
		}

		/// <summary>
		/// Runs as a coroutine so that LevelLoadComplete reads level properties only after
		/// LoadLevel finishes.
		/// </summary>
		private IEnumerator Start()
		{
			AddListeners();
			_isLeftButtonDisabled = true;
			_isRightButtonDisabled = true;

			if (_applicationController.IsTestMode())
			{
				_immortalButton.gameObject.SetActive(true);
				_buttonWin.gameObject.SetActive(true);
			}

			// Orthographic size is half the view height, so this fixes the visible width at 19.6
			// units. For example, 1920x1080 portrait gives a size of 9.8*1920/1080 ≈ 17.4.
			Camera.main.orthographicSize = 9.8f*Screen.height/Screen.width;
			_leftButton.gameObject.SetActive(false);
			_rightButton.gameObject.SetActive(false);
			yield return _levelController.LoadLevel();
			LevelLoadComplete();
			_audioController.PlayIngameMusic();
		}

		private void Update()
		{
			// These inputs act as the left button even when play is stopped, so they can also
			// start the level or dismiss a tutorial screen.
			if (Input.GetButtonDown("Jump") || Input.GetMouseButtonDown(1))
			{
				LeftButtonClick();
			}


			if (!_isGamePlaying)
			{
				return;
			}

			if (null != _bgController)
			{
				_bgController.MoveBackgrounds();
			}

			if (null != _modernBgController)
			{
				_modernBgController.MoveBackgrounds();
			}

			_levelController.Move(_gameSpeed);
		}

		/// <summary>
		/// Bound to the gesture controller's back event. Play is halted first in every case. If the
		/// pause popup is shown, hiding it runs UnPauseGame. With no popup, the game pauses. Any
		/// other popup stays up with play stopped.
		/// </summary>
		private void CheckBackButtonClick()
		{
			Debug.Log("Pause");

			Time.timeScale = 1;
			_isGamePlaying = false;

			if (null != _playerController)
			{
				_playerController.StopAnimation();
			}

			if (_popupController.IsPopupShown() && _isPausePopupShown)
			{
				_popupController.HidePopup(UnPauseGame);
			}
			else if (!_popupController.IsPopupShown())
			{
				PauseGame();
			}
		}

		/// <summary>
		/// True only when the current popup carries a tutorial or an end-of-tutorial component.
		/// </summary>
		private bool IsTutorialPopupShown()
		{
			return _popupController.IsPopupShown() &&
				   (null != _popupController.CurrentPopup().GetComponent<PopupTutorialController>() ||
					null != _popupController.CurrentPopup().GetComponent<PopupEndTutorialController>());
		}

		/// <summary>
		/// Player callbacks are assigned with =, so a repeat call replaces the handlers. The swipe
		/// handler uses +=, so each call adds one subscription unless it was removed first.
		/// </summary>
		private void AddListeners()
		{
			_gestureController.SwipeListener += SwipeListener;
			_playerController.PlayerHitObstacleAction = PlayerHitObstacleListener;
			_playerController.PlayerHitExitAction = PlayerHitExitListener;
			_playerController.PlayerHitLevelEndAction = PlayerHitLevelEndListener;
			_playerController.PlayerHitTutorialPropertiesAction = PlayerHitTutorialActionListener;
			_playerController.PlayerHitTutorialPlayerStopLineAction = PlayerHitTutorialPlayerStopLineActionListener;
			_playerController.PlayerHitTutorialEndAction = PlayerHitTutorialEndActionListener;

			// RemovePlayersListeners leaves this one attached;
			// LevelFailedAnimationCompleteListener detaches itself when it runs.
			_playerController.LevelFailAnimationCompleteAction = LevelFailedAnimationCompleteListener;

			_playerController.PlayerStateChangeStartAction = PlayerStateChangeStartActionListener;
			_playerController.PlayerStateChangeEndAction = PlayerStateChangeEndActionListener;
		}

		/// <summary>
		/// Detaches swipe, back and player callbacks, so input and collisions stop reaching this
		/// controller once an attempt ends or the scene changes.
		/// </summary>
		private void RemovePlayersListeners()
		{
			if (null != _gestureController)
			{
				_gestureController.SwipeListener -= SwipeListener;
				_gestureController.BackListener -= CheckBackButtonClick;
			}

			_playerController.PlayerHitObstacleAction -= PlayerHitObstacleListener;
			_playerController.PlayerHitExitAction -= PlayerHitExitListener;
			_playerController.PlayerHitLevelEndAction -= PlayerHitLevelEndListener;
			_playerController.PlayerHitTutorialPropertiesAction -= PlayerHitTutorialActionListener;
			_playerController.PlayerHitTutorialPlayerStopLineAction -= PlayerHitTutorialPlayerStopLineActionListener;
			_playerController.PlayerHitTutorialEndAction -= PlayerHitTutorialEndActionListener;

			_playerController.PlayerStateChangeStartAction -= PlayerStateChangeStartActionListener;
			_playerController.PlayerStateChangeEndAction -= PlayerStateChangeEndActionListener;
		}

		/// <summary>
		/// Resets the per-attempt flags; the rest of the restart runs in ReInitParamas once the
		/// loading screen is shown.
		/// </summary>
		public void RestartLevel()
		{
			Time.timeScale = 1;
			_isGameStart = false;
			_isPausePopupShown = false;
			_isCanCantinue = true;
			_isPlayer1HitBigHedgehog = false;

			_popupController.HidePopup();
			_loadingScreenController.Show(ReInitParamas);
		}

		/// <summary>
		/// Puts the player, backgrounds, level and any tutorial back to their start state under the
		/// loading screen, then hides it and re-enables input.
		/// </summary>
		private void ReInitParamas()
		{
			LevelProperties levelProperties = _levelController.GetLevelProperties();
			// The second argument is true when gravity is not reversed.
			_playerController.Restart(levelProperties.GetPlayerState(), !levelProperties.IsReverseGravity());
			_playerController.IsJumpEnabled = levelProperties.IsJumpEnabled();
			_playerController.SetMovementSide(levelProperties.GetUpLevelMovementSide(), levelProperties.GetDownLevelMovementSide());
			_playerController.SetState(levelProperties.GetPlayerState(), !levelProperties.IsReverseGravity(), false);

			// The back listener is detached during the reload; the hide callback removes it again
			// before adding it, so only one subscription remains.
			if (null != _gestureController)
			{
				_gestureController.BackListener -= CheckBackButtonClick;
			}

			AddListeners();

			if (null != _bgController)
			{
				_bgController.Restart();
			}

			if (null != _modernBgController)
			{
				_modernBgController.Restart();
			}

			_levelController.Restart();

			TutorialController tc = FindObjectOfType<TutorialController>();
			if (null != tc)
			{
				tc.Restart();
			}

			_loadingScreenController.Hide(delegate
			{
				if (null != _gestureController)
				{
					_gestureController.BackListener -= CheckBackButtonClick;
					_gestureController.BackListener += CheckBackButtonClick;
				}

				// Clears a busy flag left over from a reached level end, so the new attempt
				// accepts input.
				_isBusy = false;
				_isLeftButtonDisabled = false;
				_isRightButtonDisabled = false;
				_leftButton.gameObject.SetActive(true);
				_rightButton.gameObject.SetActive(true);

				if (_isTutorialMode)
				{
					StartTutorial();
				}
			});
		}

		public void LoadIntroScene()
		{
			RemovePlayersListeners();
			// The scene is loaded only after the loading screen has been shown.
			_loadingScreenController.Show(() => SceneManager.LoadSceneAsync("IntroScene"));
		}

		public void LoadCreditsScene()
		{
			RemovePlayersListeners();
			_loadingScreenController.Show(() => SceneManager.LoadSceneAsync("CreditsScene"));
		}

		/// <summary>
		/// Checks run in order. The last level of pack 1 advances the pack and goes to intro. With
		/// no next level, it goes to intro. A locked next level goes to intro with GoToLockedLevel
		/// set. Otherwise the next level is recorded and GameScene loads.
		/// </summary>
		public void LoadNextScene()
		{
			int numberNextLevel = GetNextLevel();

			if (PackId() == 1 && _userData.IsLastLevel(PackId(), LevelId()))
			{
				_userData.GotoNextPack();
				LoadIntroScene();
				return;
			}

			if (numberNextLevel == -1)
			{
				LoadIntroScene();
				return;
			}

			if (!_userData.IsLevelUnlocked(PackId(), numberNextLevel))
			{
				_applicationController.GoToLockedLevel = true;
				LoadIntroScene();
				return;
			}

			_userData.SetLastPlayedLevel(PackId(), numberNextLevel);

			// Read after SetLastPlayedLevel and passed to the loading screen text together with
			// the next level number.
			int nextSceneId = _userData.LastPlayedPackId;
			RemovePlayersListeners();
			_loadingScreenController.ShowWithText(nextSceneId, numberNextLevel, () => SceneManager.LoadSceneAsync("GameScene"));
		}

		/// <summary>
		/// Returns the next level id, or -1 when the current level is the last of its pack; for
		/// example, a non-last level 4 gives 5.
		/// </summary>
		private int GetNextLevel()
		{
			if (!_userData.IsLastLevel(PackId(), LevelId()))
			{
				return LevelId() + 1;
			}

			return -1;
		}

		public void ImmortalButtonPressHandler()
		{
			_isImmortalMode = !_isImmortalMode;
		}

		public void LeftButtonClick()
		{
			// A frozen time scale makes this press only resume time. The threshold avoids an exact
			// float comparison with 0.
			if (System.Math.Abs(Time.timeScale) < 0.00001)
			{
				Time.timeScale = 1;
				return;
			}

			if (_isLeftButtonDisabled)
			{
				return;
			}

			// While a tutorial screen is up, the press resolves it as a jump.
			if (_isTutorialScreenShown)
			{
				HideTutorial(true);
				return;
			}

			JumpPlayers();
		}

		public void RightButtonClick()
		{
			if (System.Math.Abs(Time.timeScale) < 0.00001)
			{
				Time.timeScale = 1;
				return;
			}

			if (_isRightButtonDisabled)
			{
				return;
			}

			if (_isTutorialScreenShown)
			{
				HideTutorial(false);
				return;
			}

			SwitchPlayer();
		}

		/// <summary>
		/// The first switch or jump of an attempt starts the level instead of acting.
		/// </summary>
		private void SwitchPlayer()
		{
			if (!_isGameStart)
			{
				StartLevel();
				return;
			}

			// In tutorial mode, the player acts only through HideTutorial.
			if (_isTutorialMode || _isBusy)
			{
				return;
			}

			_playerController.SwitchPlayers();
		}

		private void JumpPlayers()
		{
			if (!_isGameStart)
			{
				StartLevel();
				return;
			}

			if (_isTutorialMode || _isBusy)
			{
				return;
			}

			_playerController.JumpPlayers();
		}

		private void ShowPopupRate()
		{
		}

		/// <summary>
		/// Trigger from the player hitting a tutorial area; it is ignored unless CheckTutorial
		/// turned tutorial mode on.
		/// </summary>
		private void PlayerHitTutorialActionListener(GameObject tutorialScreen, bool isRightButtonEnabled)
		{
			if (!_isTutorialMode)
			{
				return;
			}

			ShowTutorial(tutorialScreen, isRightButtonEnabled);
		}

		/// <summary>
		/// Slows time to 0.3, disables both buttons and places the screen as the canvas's first
		/// child, behind its other children.
		/// </summary>
		private void ShowTutorial(GameObject tutorialScreen, bool isRightButtonEnabled)
		{
			_isTutorialScreenShown = true;
			Time.timeScale = 0.3f;
			_isLeftButtonDisabled = true;
			_isRightButtonDisabled = true;
			_isRightButtonEnabled = isRightButtonEnabled;
			_tutorialScreen = Instantiate(tutorialScreen);
			_tutorialScreen.transform.SetParent(_canvas.transform, false);
			_tutorialScreen.transform.SetSiblingIndex(0);
			// Invoke counts scaled time: at a scale of 0.3, the 0.21 scaled seconds take 0.7 real
			// seconds before one button is re-enabled.
			Invoke("EnableButtonForTutorial", Time.timeScale * 0.7f);
		}

		/// <summary>
		/// Leaves exactly one button usable: the right one when _isRightButtonEnabled is true,
		/// otherwise the left one.
		/// </summary>
		private void EnableButtonForTutorial()
		{
			_isLeftButtonDisabled = _isRightButtonEnabled;
			_isRightButtonDisabled = !_isRightButtonEnabled;
		}

		/// <summary>
		/// Restores full speed, applies the chosen action and deactivates the screen instance
		/// without destroying it.
		/// </summary>
		private void HideTutorial(bool isLeftButton)
		{
			_isGamePlaying = true;
			Time.timeScale = 1;
			_playerController.PlayIdleAnimation();

			if (isLeftButton)
			{
				_playerController.JumpPlayers();
			}
			else
			{
				_playerController.SwitchPlayers();
			}

			_tutorialScreen.SetActive(false);
			_isLeftButtonDisabled = false;
			_isRightButtonDisabled = false;
			_isTutorialScreenShown = false;
		}

		private void CheckPlatinumAcheivments()
		{
			_controllers.Achievements.UnlockPlatinumAchievement();
		}

		/// <summary>
		/// In immortal mode, the hit is ignored and all listeners stay attached.
		/// </summary>
		private void PlayerHitObstacleListener(GameObject player, GameObject obstacle)
		{
			if (_isImmortalMode)
			{
				return;
			}

			RemovePlayersListeners();

			LevelFail(player, obstacle);
		}

		private void PlayerHitExitListener()
		{
			RemovePlayersListeners();
			LevelResolve();
			ShowPopupWin();
		}

		/// <summary>
		/// Detaches its own and the state-change callbacks and sets busy, so input stops. On the
		/// last level of pack 0, it records a full pass, raises the win action and loads the
		/// game-win scene; otherwise it only sets the player's level-end state.
		/// </summary>
		private void PlayerHitLevelEndListener()
		{
			_playerController.PlayerHitLevelEndAction -= PlayerHitLevelEndListener;
			_playerController.PlayerStateChangeStartAction -= PlayerStateChangeStartActionListener;
			_playerController.PlayerStateChangeEndAction -= PlayerStateChangeEndActionListener;

			_isBusy = true;

			if (PackId() == 0 && _userData.IsLastLevel(PackId(), LevelId()))
			{
				RemovePlayersListeners();
				_playerController.SetLastLevelEndState();
				_userData.SetLevelPassedDistancePercent(PackId(), LevelId(), 100, _levelController.LevelSize);

				if (null != LevelWinAction)
				{
					LevelWinAction(PackId(), LevelId(), 100);
				}

				LevelComplete();
				_loadingScreenController.ShowGameWin(ShowGameWinScene);
			}
			else
			{
				_playerController.SetLevelEndState();
			}
		}

		private void ShowGameWinScene()
		{
			SceneManager.LoadSceneAsync("StandaloneGameWinScene");
		}

		/// <summary>
		/// Halts movement while a tutorial screen is shown; HideTutorial resumes it.
		/// </summary>
		private void PlayerHitTutorialPlayerStopLineActionListener()
		{
			if (!_isTutorialMode || !_isTutorialScreenShown)
			{
				return;
			}

			_isGamePlaying = false;
			_playerController.StopAnimation();
		}

		/// <summary>
		/// Turns on tutorial mode only for a level that is not passed and has fewer than two
		/// recorded attempts; for example, an attempt count of 2 skips it. tutorialName is not
		/// read.
		/// </summary>
		public void CheckTutorial(Tutorial tutorialName)
		{
			if (_userData.IsLevelPassed(PackId(), LevelId()) || 2 <= _userData.GetLevelAttemptCount(PackId(), LevelId()))
			{
				return;
			}

			_isTutorialMode = true;

			_isTutorialPopupCanBeShown = true;
		}

		private void ShowTutorialPopup()
		{
			_isTutorialPopupCanBeShown = false;
			_popupController.ShowPopupTutorial();
		}

		/// <summary>
		/// Re-enables both buttons. Before the level starts, SwitchPlayer starts it; after that,
		/// movement resumes.
		/// </summary>
		public void ContinueTutorial()
		{
			_isLeftButtonDisabled = false;
			_isRightButtonDisabled = false;

			if (_isGameStart)
			{
				StartMove();
			}
			else
			{
				SwitchPlayer();
			}
		}

		/// <summary>
		/// Shows the end popup, halts movement, leaves tutorial mode and restores normal time;
		/// ContinuePlayingAfterTutorialPopupEndClose resumes play.
		/// </summary>
		private void PlayerHitTutorialEndActionListener(Tutorial tutorialName)
		{
			if (!_isTutorialMode)
			{
				return;
			}

			_popupController.ShowPopupTutorialEnd();
			_isGamePlaying = false;
			_playerController.StopAnimation();
			_isTutorialMode = false;
			Time.timeScale = 1;
		}

		public void ContinuePlayingAfterTutorialPopupEndClose()
		{
			_isGamePlaying = true;
			_playerController.PlayIdleAnimation();
		}

		private void PlayerStateChangeStartActionListener()
		{
			_isBusy = true;
		}

		private void PlayerStateChangeEndActionListener()
		{
			_isBusy = false;
		}

		/// <summary>
		/// Runs once per failure, since it detaches itself. It picks the hedgehog jump tutorial
		/// popup first. Next comes revive, if revive is available, not yet used, the level is pack
		/// 1 or a pack 0 level id above 1, and coins or a revive video exist. Otherwise it shows
		/// the fail popup. For example, pack 0 level 1 never gets revive.
		/// </summary>
		private void LevelFailedAnimationCompleteListener()
		{
			_playerController.LevelFailAnimationCompleteAction -= LevelFailedAnimationCompleteListener;

			if (_isPlayer1HitBigHedgehog && _popupController.IsPopupTutorialHedgehogJumpCanBeShown())
			{
				_popupController.ShowPopupTutorialHedgehogJump();
			}
			else if (_applicationController.IsPopupReviveAvailable() && _isCanCantinue &&
					 (
						 (0 == PackId() && 1 < _userData.GetLastPlayedLevelId(PackId())) || 1 == PackId()
					 ) &&
					 (
						 _applicationController.IsCoinsAvailable() ||
						 (!_applicationController.IsCoinsAvailable() && _adController.IsPopupReviveButtonVideoAvailable())
					 )
				)
			{
				ShowPopupRevive();
			}
			else
			{
				ShowPopupLevelFailed();
			}
		}

		/// <summary>
		/// The popup gets the remaining distance: a hit at 30% passed shows 70.
		/// </summary>
		public void ShowPopupRevive()
		{
			RemovePlayersListeners();
			int passDistancePercent = _levelController.PassDistancePercent(
												_playerController.ActorHitedObsyacleLocalPosition);
			int passDistancePercentRevers = 100 - passDistancePercent;
			_popupController.ShowPopupRevive(passDistancePercentRevers);
		}

		/// <summary>
		/// The popup gets the attempt count before the die count is incremented. The ad flag is
		/// true only while a continue is still allowed and the level id is above 1.
		/// </summary>
		public void ShowPopupLevelFailed()
		{
			RemovePlayersListeners();
			int passDistancePercent = _levelController.PassDistancePercent(
												_playerController.ActorHitedObsyacleLocalPosition);
			_popupController.ShowPopupLevelFailed(passDistancePercent,
				_userData.GetLevelAttemptCount(PackId(), LevelId()));
			_userData.IncrementLevelDieCount(PackId(), LevelId());

			if (null != LevelLoseAction)
			{
				LevelLoseAction(PackId(), LevelId(),
					_levelController.PassDistancePercent(_playerController.ActorHitedObsyacleLocalPosition));
			}

			_adController.ShowAd(_isCanCantinue && 1 < LevelId());
		}

		/// <summary>
		/// Stores the distance reached at the hit, then starts the fail animation, whose completion
		/// leads to LevelFailedAnimationCompleteListener.
		/// </summary>
		private void LevelFail(GameObject player, GameObject obstacle)
		{
			HedgehogObstacleCantroller ho = obstacle.GetComponent<HedgehogObstacleCantroller>();

			if (player.CompareTag("Actor1") && null != ho)
			{
				_isPlayer1HitBigHedgehog = true;
			}

			_userData.SetLevelPassedDistancePercent(PackId(), LevelId(),
				_levelController.PassDistancePercent(_playerController.ActorHitedObsyacleLocalPosition),
				_levelController.PassDistance(_playerController.ActorHitedObsyacleLocalPosition));
			_playerController.LevelFailed();
			LevelComplete();
		}

		/// <summary>
		/// A win always records 100 percent and the full level size as the passed distance.
		/// </summary>
		private void LevelResolve()
		{
			_userData.SetLevelPassedDistancePercent(PackId(), LevelId(), 100, _levelController.LevelSize);
			_playerController.LevelResolved();

			if (null != LevelWinAction)
			{
				LevelWinAction(PackId(), LevelId(), 100);
			}

			LevelComplete();
			_playerController.StopAnimation();
		}

		/// <summary>
		/// Adds the premium popup over the win popup when a next level exists but is neither
		/// passed, unlocked nor unlockable.
		/// </summary>
		public void ShowPopupWin()
		{
			_popupController.ShowPopupLevelWin(_userData.GetLevelAttemptCount(PackId(), LevelId()));

			int numberNextLevel = GetNextLevel();

			if (numberNextLevel != -1 &&
				!_userData.IsLevelPassed(PackId(), numberNextLevel) &&
				!_userData.IsLevelUnlocked(PackId(), numberNextLevel) &&
				!_userData.IsCanUnlockLevel(PackId(), numberNextLevel))
			{
				_popupController.ShowPopupPremium();
			}
		}

		/// <summary>
		/// Shared by win and fail: hides and disables the buttons, stops movement and adds this
		/// attempt's switch, jump and air-switch counts to the user totals before the achievement
		/// check.
		/// </summary>
		private void LevelComplete()
		{
			_rightButton.gameObject.SetActive(false);
			_leftButton.gameObject.SetActive(false);
			_isLeftButtonDisabled = true;
			_isRightButtonDisabled = true;
			_isGamePlaying = false;

			_userData.IncreaseSwitchCount(_playerController.SwitchCount);
			_userData.IncreaseJumpCount(_playerController.JumpCount);
			_userData.IncreaseAirSwitchCount(_playerController.AirSwitchCount);
			CheckPlatinumAcheivments();
		}

		/// <summary>
		/// CancelInvoke drops any pending EnableButtonForTutorial or StopPlayerBlinking call.
		/// </summary>
		private void LevelLoadComplete()
		{
			CancelInvoke();
			_isCanCantinue = true;
			LevelProperties levelProperties = _levelController.GetLevelProperties();
			_playerController.IsJumpEnabled = levelProperties.IsJumpEnabled();
			_playerController.SetMovementSide(levelProperties.GetUpLevelMovementSide(), levelProperties.GetDownLevelMovementSide());
			_playerController.SetState(levelProperties.GetPlayerState(), !levelProperties.IsReverseGravity(), false);
			_gameSpeed = levelProperties.GetSpeed();
			Camera.main.backgroundColor = levelProperties.GetCameraBackgroundColor();
			_bgController = FindObjectOfType<LevelBackgroundController>();

			if (null != _bgController)
			{
				_bgController.SetSpeed(_gameSpeed);
			}

			_modernBgController = FindObjectOfType<ModernLevelBackgroundController>();

			if (null != _modernBgController)
			{
				_modernBgController.SetParams(_gameSpeed, levelProperties.GetUpLevelMovementSide(),
					levelProperties.GetDownLevelMovementSide());
			}

			_popupController.HidePopup();

			_loadingScreenController.Hide(
				delegate
				{
					if (null != _gestureController)
					{
						_gestureController.BackListener -= CheckBackButtonClick;
						_gestureController.BackListener += CheckBackButtonClick;
					}

					_isLeftButtonDisabled = false;
					_isRightButtonDisabled = false;
					_leftButton.gameObject.SetActive(true);
					_rightButton.gameObject.SetActive(true);

					if (_isTutorialMode)
					{
						StartTutorial();
					}
				});
		}

		/// <summary>
		/// Both buttons stay disabled until the tutorial popup or screen re-enables them.
		/// </summary>
		private void StartTutorial()
		{
			_isLeftButtonDisabled = true;
			_isRightButtonDisabled = true;

			// The tutorial popup comes first, once per level load; closing it continues the tutorial.
			if (_isTutorialPopupCanBeShown)
			{
				ShowTutorialPopup();
				return;
			}

			SwitchPlayer();
		}

		/// <summary>
		/// The attempt count is incremented here, so CheckTutorial sees 2 after two started
		/// attempts.
		/// </summary>
		private void StartLevel()
		{
			_userData.IncrementLevelAttemptCount(PackId(), LevelId());
			_isGameStart = true;
			StartMove();

			if (null != LevelStartAction)
			{
				LevelStartAction(PackId(), LevelId());
			}
		}

		private void StartMove()
		{
			_isGamePlaying = true;
			_playerController.PlayIdleAnimation();
		}

		public void SwipeListener(SwipeDirection direction)
		{
			RightButtonClick();
		}

		/// <summary>
		/// Removing the swipe listener keeps swipes from switching players while paused;
		/// UnPauseGame adds it back.
		/// </summary>
		private void PauseGame()
		{
			if (_isGamePlaying)
			{
				_isGamePlaying = false;
				_playerController.StopAnimation();
			}

			_playerController.PauseJump();
			_popupController.ShowPopupPause();
			_gestureController.SwipeListener -= SwipeListener;
			_isPausePopupShown = true;
		}

		/// <summary>
		/// A level that has not started yet, or is halted under a tutorial screen, stays still.
		/// </summary>
		public void UnPauseGame()
		{
			// A level not started yet, or halted under a tutorial screen, stays still.
			_isGamePlaying = _isGameStart && !_isTutorialScreenShown;
			_isPausePopupShown = false;
			_playerController.UnPause();
			_gestureController.SwipeListener -= SwipeListener;
			_gestureController.SwipeListener += SwipeListener;
		}

		/// <summary>
		/// Without an available video, it goes straight to the fail popup. The three result
		/// handlers are assigned with =, replacing earlier ones.
		/// </summary>
		public void ShowHeyzapRewardVideo()
		{
			if (!_adController.IsVideoAvailable())
			{
				ShowPopupLevelFailed();
				return;
			}

			_adController.RewardedVideoWatchedAction = RewardedVideoWatchedActionListener;
			_adController.RewardedVideoWatchedFailedAction = RewardedVideoWatchedFailActionListener;
			_adController.RewardedVideoNotWatchedAction = RewardedVideoNotWatchedActionListener;
			_adController.ShowRewardedVideo();
		}

		private void RemoveReviveVideoListeners()
		{
			_adController.RewardedVideoWatchedAction -= RewardedVideoWatchedActionListener;
			_adController.RewardedVideoNotWatchedAction -=
				RewardedVideoNotWatchedActionListener;
			_adController.RewardedVideoWatchedFailedAction -=
				RewardedVideoWatchedFailActionListener;
		}

		/// <summary>
		/// A watched video continues the same attempt from the hit point.
		/// </summary>
		private void RewardedVideoWatchedActionListener()
		{
			RemovePlayersListeners();
			_analyticsController.SendVideoWatchedEvent(PackId(), LevelId());
			ContinuePlaying();
		}

		private void RewardedVideoWatchedFailActionListener()
		{
			RemovePlayersListeners();
			ShowPopupLevelFailed();
		}

		private void RewardedVideoNotWatchedActionListener()
		{
			RemovePlayersListeners();
			ShowPopupLevelFailed();
		}

		/// <summary>
		/// Removes then re-adds the listeners and the back handler, so each has one subscription.
		/// It clears _isCanCantinue and turns on immortal mode; with the time scale set to 1 above,
		/// StopPlayerBlinking runs 3 seconds later.
		/// </summary>
		public void ContinuePlaying()
		{
			RemovePlayersListeners();

			Time.timeScale = 1;

			_popupController.HidePopup();

			if (null != _gestureController)
			{
				_gestureController.BackListener -= CheckBackButtonClick;
				_gestureController.BackListener += CheckBackButtonClick;
			}

			AddListeners();
			_isCanCantinue = false;
			_isPlayer1HitBigHedgehog = false;
			_isGamePlaying = true;
			_playerController.ContinuePlaying();
			_isLeftButtonDisabled = false;
			_isRightButtonDisabled = false;
			_leftButton.gameObject.SetActive(true);
			_rightButton.gameObject.SetActive(true);

			_isImmortalMode = true;
			Invoke("StopPlayerBlinking", 3 * Time.timeScale);
		}

		private void StopPlayerBlinking()
		{
			_isImmortalMode = false;
			_playerController.StopBlinkingAnimation();
		}

		/// <summary>
		/// Pack and level come from user data's last-played entries, so they follow whatever
		/// SetLastPlayedLevel last stored.
		/// </summary>
		private int PackId()
		{
			return _userData.LastPlayedPackId;
		}

		private int LevelId()
		{
			return _userData.GetLastPlayedLevelId(PackId());
		}

		/// <summary>
		/// The test-mode win button does nothing on the last level of pack 0; elsewhere it runs the
		/// exit win path.
		/// </summary>
		public void ButtonWinGamePressedAction()
		{
			if (PackId() == 0 && _userData.IsLastLevel(PackId(), _userData.GetLastPlayedLevelId(PackId())))
			{
				return;
			}

			PlayerHitExitListener();
		}
	}
}

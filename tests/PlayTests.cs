using System.Collections.Generic;
using System.Linq;
using Assets._Scripts;
using Assets._Scripts.Control;
using Assets._Scripts.Data;
using UnityEngine;
using Xunit;

/// <summary>Play jobs (GameScene, GameController) typed as a user plays them.</summary>
public class PlayTests : GameTest
{
    private const string Failed = "popups: PopupLevelFailed(Clone)";
    private const string NoPopup = "popups: none";

    private UserData Data => Find<UserData>();

    private UserDataController Stored => Data.GetUserData();

    // Opens a pack 0 level with the levels up to it unlocked (a Steam stat from another device).
    private void Play(int level, params string[] args)
    {
        Run("cloud steam " + level);
        Start(args.Prepend("--test").ToArray());
        Run("click Level" + level, "frames 60");
    }

    // Ends the last level of pack 0 and sits out the game-win video: IntroScene with pack 1.
    private void WinPack0(params string[] args)
    {
        Play(5, args);
        Tap();
        Run("contact Actor1 LevelEnd", "frames 30");
        Assert.StartsWith("scene: StandaloneGameWinScene", Line("scene"));
        Run("frames 300");
    }

    private void Tap() => Run("mouse 0 0", "release");

    private void Hit(string obstacle = "Obstacle1") => Run("contact Actor1 " + obstacle, "frames 70");

    private void Win() => Run("mouse 0 0", "release", "contact Actor1 Exit");

    private string Line(string start) => Run("state").Split('\n').First(l => l.StartsWith(start));

    private string Show(string name) => Run("show " + name);

    private static float X(string name) => UnityHost.Objects.Last(o => o.name == name).transform.localPosition.x;

    // Job 11: the level's speed, camera colour, backgrounds and pack music; the first tap starts it once.
    [Fact]
    public void LevelLoad_AppliesLevelPropertiesAndFirstTapStartsWithOneAttempt()
    {
        Play(2);
        Assert.Contains("background rgba(0.5 0.5 0.5 1)", Show("Main Camera"));
        Assert.Equal("playing: BackgroundInGameMusicPack1", Line("playing"));
        Assert.Equal(0f, X("Pack0Level2(Clone)"));
        Assert.Equal(0, Data.GetLevelAttemptCount(0, 2));
        Tap();
        Run("frames 58");
        Assert.Equal(1, Data.GetLevelAttemptCount(0, 2));
        Assert.Equal(-6f, X("Pack0Level2(Clone)"), 0.01f);
        Assert.Equal(-3f, X("Layer0"), 0.01f);
        Assert.Equal(-1.5f, X("Layer1"), 0.01f);
        Assert.Contains("[Analytics] LevelStart {pack=0, level=2}", Log);
    }

    // Job 12: Jump key, left button and right mouse jump, tap and right button switch; totals kept after the level.
    [Fact]
    public void JumpAndSwitch_CountersAddedToUserDataWhenLevelEnds()
    {
        Play(1);
        Run("button Jump", "click LeftButton", "frames 2");
        Tap();
        Run("frames 40", "mouse 0 0 1", "release 1", "frames 40", "click RightButton", "frames 10");
        Assert.StartsWith("player: Idle, jumps 2, switches 2, air switches 1", Line("player"));
        Assert.Equal(0, Stored.JumpCount);
        Run("contact Actor1 Exit");
        Assert.Equal(new[] { 2, 2, 1 }, new[] { Stored.JumpCount, Stored.SwitchCount, Stored.SwitchCountInTheAir });
    }

    // Job 13: immortal mode ignores a hit; then a hit fails the level with percent and attempts.
    [Fact]
    public void ObstacleContact_ShowsLevelFailedPopupAndCountsDeathUnlessImmortal()
    {
        Play(1);
        Run("click ImmortalButton");
        Tap();
        Run("frames 58", "contact Actor1 Obstacle1");
        Assert.StartsWith("player: Idle", Line("player"));
        Run("click ImmortalButton", "frames 57", "contact Actor1 Obstacle2", "frames 70");
        Assert.Equal(Failed, Line("popups"));
        Assert.Contains("text \"25%\"", Show("TextPercent"));
        Assert.Contains("text \"1\"", Show("TextAttempts"));
        Assert.Equal(1, Stored.DieCount);
        Assert.Contains("[Analytics] LevelLose {pack=0, level=1, percent=25}", Log);
    }

    // Job 14: free revive first; later the video, close or time-over choice.
    [Theory]
    [InlineData("free", true)]
    [InlineData("free after countdown", true)]
    [InlineData("finished", true)]
    [InlineData("skipped", false)]
    [InlineData("failed", false)]
    [InlineData("close", false)]
    [InlineData("timeover", false)]
    public void RevivePopup_ContinuesWithThreeSecondImmunityOrShowsFailedPopup(string choice, bool continues)
    {
        Play(2);
        Tap();
        Hit();
        Assert.Contains(": active", Show("ButtonReviveFree"));
        if (!choice.StartsWith("free"))
        {
            FailAgainAfterFreeRevive();
            Assert.Equal("popups: PopupRevive(Clone)", Line("popups"));
            Assert.Contains(": inactive", Show("ButtonReviveFree"));
            Assert.Contains(": active", Show("ButtonWatchVideo"));
        }

        var choices = new Dictionary<string, string[]>
        {
            { "free", new[] { "click ButtonReviveFree" } },
            { "free after countdown", new[] { "frames 300", "click ButtonReviveFree" } },
            { "close", new[] { "frames 125", "click ButtonClose" } },
            { "timeover", new[] { "frames 250" } }
        };
        Run(choices.GetValueOrDefault(choice, new[] { "ad " + choice, "click ButtonWatchVideo", "frames 2" }));
        Assert.Equal(continues ? NoPopup : Failed, Line("popups"));
        if (continues)
        {
            Run("frames 170");
            Hit("Obstacle2");
            Assert.Equal(NoPopup, Line("popups"));
            Hit();
            Assert.Equal(Failed, Line("popups"));
        }
    }

    // Job 14: with coins and no video ready, the coins button takes the video button's place.
    [Fact]
    public void RevivePopup_WithCoinsAndNoVideo_ShowsCoinsButtonInVideoPlace()
    {
        Play(2, "--coins");
        Run("ad none");
        Tap();
        Hit();
        FailAgainAfterFreeRevive();
        Assert.StartsWith("ButtonCoins: active at (-5 ", Show("ButtonCoins"));
        Assert.Contains(": inactive", Show("ButtonWatchVideo"));
    }

    // The free revive taken, a second death ends the attempt; the restarted level fails again.
    private void FailAgainAfterFreeRevive()
    {
        Run("click ButtonReviveFree", "frames 200");
        Hit("Obstacle2");
        Run("click ButtonRestart", "frames 60");
        Tap();
        Hit();
    }

    // Job 15: Actor1 on the hedgehog shows the jump hint, once; OK leads to the failed popup.
    [Fact]
    public void HedgehogHit_ShowsJumpHintOnlyOnce()
    {
        Play(1);
        Tap();
        Hit("Hedgehog");
        Assert.Equal("popups: PopupTutorialHedgehogJump(Clone)", Line("popups"));
        Run("click ButtonOk");
        Assert.Equal(Failed, Line("popups"));
        Run("click ButtonRestart", "frames 60");
        Tap();
        Hit("Hedgehog");
        Assert.Equal(Failed, Line("popups"));
    }

    // Job 16: exit passes the level and unlocks the next; next loads it; premium offered at the locked one.
    [Fact]
    public void Exit_PassesLevelShowsWinPopupAndNextLoadsNextLevelOrOffersPremium()
    {
        Play(1, "--premium");
        Win();
        Assert.True(Data.IsLevelPassed(0, 1));
        Assert.True(Data.IsLevelUnlocked(0, 2));
        Assert.Equal("popups: PopupLevelWin(Clone)", Line("popups"));
        Assert.Contains("text \"1\"", Show("TextAttempts"));
        Run("click ButtonNext", "frames 60");
        Assert.Contains("level: 2, attempts: 0", Line("coins"));
        Assert.NotNull(UnityHost.Objects.FirstOrDefault(o => o.name == "Pack0Level2(Clone)"));
        Win();
        Assert.False(Data.IsLevelUnlocked(0, 3));
        Assert.Equal("popups: PopupLevelWin(Clone), PopupPremium(Clone)", Line("popups"));
    }

    // Job 17: the end of pack 0's last level plays the game-win video, then IntroScene opens pack 1.
    [Fact]
    public void LastLevelOfPack0_LevelEndPlaysGameWinVideoThenIntroWithPack1()
    {
        WinPack0();
        Assert.Contains("[MediaPlayer] play GameWin.mp4", Log);
        Assert.True(Data.IsLevelPassed(0, 5));
        Assert.StartsWith("scene: IntroScene", Line("scene"));
        Assert.Equal(1, Data.LastPlayedPackId);
    }

    // Job 18: Back pauses and resumes, app pause freezes until a tap, restart and menu from the pause popup.
    [Fact]
    public void Pause_BackTogglesPausePopupAppPauseFreezesRestartAndMenuWork()
    {
        Play(1);
        Tap();
        Run("frames 58", "button Back", "frames 60");
        Assert.Equal("popups: PopupPause(Clone)", Line("popups"));
        Assert.Equal(-5f, X("Pack0Level1(Clone)"), 0.01f);
        Run("button Back", "frames 59");
        Assert.Equal(-10f, X("Pack0Level1(Clone)"), 0.01f);
        Assert.Equal(NoPopup, Line("popups"));
        Run("pause on", "pause off", "frames 30");
        Assert.Contains("timeScale: 0", Line("scene"));
        Assert.Equal(-10.08f, X("Pack0Level1(Clone)"), 0.01f);
        Tap();
        Assert.Contains("timeScale: 1", Line("scene"));
        Assert.StartsWith("player: Idle, jumps 0, switches 0", Line("player"));
        Run("button Back", "click ButtonRestart", "frames 60");
        Assert.Equal(0f, X("Pack0Level1(Clone)"));
        Run("button Back", "click ButtonMenu", "frames 60");
        Assert.StartsWith("scene: IntroScene", Line("scene"));
    }

    // Job 18: Back before the first tap pauses and resumes a level that stays still until the tap.
    [Fact]
    public void Pause_BeforeFirstTap_LevelStaysStillUntilTheTapStartsIt()
    {
        Play(1);
        Run("button Back", "frames 30", "button Back", "frames 60");
        Assert.Equal(0f, X("Pack0Level1(Clone)"));
        Assert.DoesNotContain("LevelStart", Log);
        Tap();
        Run("frames 58");
        Assert.Equal(-5f, X("Pack0Level1(Clone)"), 0.01f);
        Assert.Equal(1, Data.GetLevelAttemptCount(0, 1));
    }

    // Job 19: tutorial popup, a tutorial screen at 0.3 time that a tap ends (a pause at the stop line keeps it halted), tutorial end popup.
    [Fact]
    public void Tutorial_PopupThenSlowedScreenThenEndPopup()
    {
        Play(0);
        Assert.Equal("popups: PopupTutorial(Clone)", Line("popups"));
        Run("click ButtonOk", "contact Actor1 TutorialSwitch", "frames 60");
        Assert.Contains("timeScale: 0.3", Line("scene"));
        Assert.Contains(": active", Show("TutorialSwitchScreen(Clone)"));
        Run("contact Actor1 TutorialStopLine", "frames 10");
        float halted = X("Pack0Level0(Clone)");
        Run("button Back", "frames 10", "button Back", "frames 30");
        Assert.Equal(halted, X("Pack0Level0(Clone)"));
        Tap();
        Assert.Contains("timeScale: 1", Line("scene"));
        Assert.Contains(": inactive", Show("TutorialSwitchScreen(Clone)"));
        Assert.StartsWith("player: Switch, jumps 0, switches 1", Line("player"));
        Run("contact Actor1 TutorialEnd");
        Assert.Equal("popups: PopupTutorialEnd(Clone)", Line("popups"));
        Run("click ButtonOk");
        Assert.Equal(NoPopup, Line("popups"));
        Assert.Equal(1, Data.GetLevelAttemptCount(0, 0));
    }

    // Job 21: intro and per-pack in-game music; the jump sound follows the sound setting.
    [Fact]
    public void Audio_MusicPerSceneAndPackEffectsGatedBySoundSetting()
    {
        Run("cloud steam 5");
        Start("--test");
        Assert.Equal("playing: BackgroundIntroMusic", Line("playing"));
        Run("click SettingsButton", "frames 2", "click ToggleSound", "click ButtonApply", "click ButtonClose");
        Run("click Level5", "frames 60", "mouse 0 0", "release", "button Jump");
        Assert.Contains("jumps 1", Line("player"));
        Assert.Equal("playing: BackgroundInGameMusicPack1", Line("playing"));
        Run("contact Actor1 LevelEnd", "frames 330");
        Assert.Equal("playing: BackgroundIntroMusic", Line("playing"));
        Run("click SettingsButton", "frames 2", "click ToggleSound", "click ButtonApply", "click ButtonClose");
        Run("click Level0", "frames 60", "mouse 0 0", "release", "button Jump");
        Assert.Equal("playing: BackgroundInGameMusicPack2, JumpSound", Line("playing"));
    }

    // Job 22: drags (rotated 15°), Click, Back and arrow keys reach GesturesController's listeners.
    [Fact]
    public void Gestures_DragsClickBackAndArrowKeysRaiseListeners()
    {
        Start("--test");
        var heard = new List<string>();
        GesturesController gestures = Find<GesturesController>();
        gestures.SwipeListener += d => heard.Add(d.ToString());
        gestures.ClickListener += () => heard.Add("Click");
        gestures.BackListener += () => heard.Add("Back");
        Run("mouse 100 100", "drag 130 136", "release", "mouse 100 100", "drag 107 140", "drag 200 200", "release");
        Run("mouse 100 100", "drag 60 80", "release", "mouse 0 0", "drag 10 10", "release");
        Run("button Click", "key LeftArrow", "key RightArrow", "key UpArrow", "key DownArrow", "button Back");
        Assert.Equal("Tap Right Tap Up Tap Left Tap Click Left Right Up Down Back", string.Join(" ", heard));
    }

    // Rule: an attempt is counted once per start, whichever input starts the level.
    [Fact]
    public void AttemptCount_RaisedOncePerStartOnly()
    {
        Play(1);
        Run("button Jump");
        Tap();
        Run("button Back", "button Back", "button Back", "click ButtonRestart", "frames 60");
        Assert.Equal(1, Data.GetLevelAttemptCount(0, 1));
        Tap();
        Tap();
        Assert.Equal(2, Data.GetLevelAttemptCount(0, 1));
    }

    // Rule: revive needs the flag, pack 0 past level 1 or pack 1, and coins or a video.
    [Theory]
    [InlineData(0, "--no-revive", "finished", false)]
    [InlineData(0, "--test", "none", false)]
    [InlineData(0, "--coins", "none", true)]
    [InlineData(1, "--test", "finished", true)]
    public void Failure_OffersReviveOnlyWhereAllowed(int pack, string flag, string ad, bool revive)
    {
        if (0 == pack)
        {
            Play(2, flag);
        }
        else
        {
            WinPack0(flag);
            Run("click Level0", "frames 60");
        }

        Run("ad " + ad);
        Tap();
        Hit();
        Assert.Equal(revive ? "popups: PopupRevive(Clone)" : Failed, Line("popups"));
    }

    // Rule: Next on the last level of a pack returns to IntroScene.
    [Fact]
    public void NextOnLastLevel_ReturnsToIntroScene()
    {
        Play(5);
        Win();
        Run("click ButtonNext", "frames 60");
        Assert.StartsWith("scene: IntroScene", Line("scene"));
        Assert.Equal(0, Data.LastPlayedPackId);
    }

    // Rule: Next before a premium-locked level flags GoToLockedLevel and returns to IntroScene.
    [Fact]
    public void NextBeforeLockedLevel_SetsGoToLockedLevelAndReturnsToIntro()
    {
        Play(2, "--premium");
        Win();
        Run("click ButtonNext");
        Assert.True(Find<ApplicationController>().GoToLockedLevel);
        Run("frames 60");
        Assert.StartsWith("scene: IntroScene", Line("scene"));
        Assert.Equal(2, Data.GetLastPlayedLevelId(0));
    }

    // Rule: Next at the end of pack 1 moves to the next pack (as a build with a third pack).
    [Fact]
    public void NextAtEndOfPack1_MovesToNextPack()
    {
        WinPack0();
        Run("click Level0", "frames 60");
        for (int i = 0; i < 5; i++)
        {
            Win();
            Run("click ButtonNext", "frames 60");
        }

        Win();
        Assert.True(Data.IsLastLevel(1, Data.GetLastPlayedLevelId(1)));
        Data.PackMaxCount = 3;
        Run("click ButtonNext", "frames 60");
        Assert.StartsWith("scene: IntroScene", Line("scene"));
        Assert.Equal(2, Data.LastPlayedPackId);
    }

    // Rule: a failure shows an interstitial only while revive is still possible and past level 1.
    [Theory]
    [InlineData(2, "--no-revive", false, true)]
    [InlineData(1, "--test", false, false)]
    [InlineData(2, "--test", true, false)]
    public void FailedPopup_ShowsAdOnlyWhereRuleAllows(int level, string flag, bool reviveFirst, bool ad)
    {
        Play(level, flag);
        Tap();
        Hit();
        if (reviveFirst)
        {
            Run("click ButtonReviveFree", "frames 200");
            Hit();
        }

        Assert.Equal(Failed, Line("popups"));
        Assert.Equal(ad, Log.Contains("[Advertisement] Show video"));
    }
}

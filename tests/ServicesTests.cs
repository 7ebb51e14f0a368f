/*
 * Drives the game through scripted command strings and checks what it reports to Game Center,
 * Google Play, iCloud and Steam, and how it handles saves, sharing, GIF recording, user data and
 * ads. Host.Run seeds cloud state before a test calls Start with a platform and flags. Run then
 * plays the game: clicks, held buttons, key presses, collider contacts and waits counted in
 * frames. The private helpers build the usual sequences: open a level, pass it, die, go to the
 * next level. Some helpers take a delegate so a test can run checks at a fixed point mid-sequence.
 * User and Log are read fresh on each use, so checks made after a second Start see that run's
 * state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets._Scripts;
using Assets._Scripts.Data;
using Assets._Scripts.GameServices;
using I2.Loc;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest
{
    /// <summary>
    /// PlayerPrefs key of the local progress string; tests compare it with the cloud copies.
    /// </summary>
    private const string Progress = "PackProgressionString";

    /// <summary>
    /// Each read calls Find again rather than caching, so after a new Start it returns the current
    /// run's object.
    /// </summary>
    private UserData User => Find<UserData>();

    /// <summary>
    /// Returns the menu text for one level; tests look for "Locked (inactive)" or "Passed" in it.
    /// </summary>
    private string Menu(int level) => Run("show Level" + level);

    /// <summary>
    /// Leaves the level in progress; callers choose how it ends, by an exit, an obstacle or the
    /// level end.
    /// </summary>
    private void Play(int level)
    {
        Run("click Level" + level, "frames 120", "button Jump", "frames 10");
    }

    /// <summary>
    /// Touching the exit and waiting 60 frames is what counts the level as passed.
    /// </summary>
    private void Pass(int level)
    {
        Play(level);
        Run("contact Actor1 Exit", "frames 60");
    }

    /// <summary>
    /// Runs from the result screen of a passed level: it opens the next level and passes it the
    /// same way as Pass.
    /// </summary>
    private void PassNext()
    {
        Run("click ButtonNext", "frames 120", "button Jump", "frames 10", "contact Actor1 Exit", "frames 60");
    }

    /// <summary>
    /// Uses LevelEnd rather than Exit and waits 600 frames; from level 5 this moves the player to
    /// pack 1, as the GotoNextPack test asserts.
    /// </summary>
    private void ReachPackOneFromLevel(int level)
    {
        Play(level);
        Run("contact Actor1 LevelEnd", "frames 600");
    }

    /// <summary>
    /// Opens the test popup, then clicks each named button in order; for example
    /// TestPopup("Achievements", "Close") clicks TestButtonAchievements, then TestButtonClose.
    /// </summary>
    private void TestPopup(params string[] buttons)
    {
        Run("click TestButton", "frames 10");
        Run(buttons.Select(b => "click TestButton" + b).ToArray());
        Run("frames 10");
    }

    // Level 2 played with two jumps, two switches (one in the air), then a death; then one jump and a second death.
    private void DieTwiceOnLevelTwo(System.Action betweenDeaths)
    {
        Play(2);
        Run("button Jump", "frames 60", "key RightArrow", "frames 60", "button Jump", "frames 5", "key RightArrow", "frames 60");
        Run("contact Actor1 Obstacle1", "frames 120");
        // Runs after the first death and before the restart, so checks here see the counts after
        // one death only.
        betweenDeaths();
        Run("click ButtonRestart", "frames 120", "button Jump", "frames 30", "button Jump", "frames 60", "contact Actor1 Obstacle1", "frames 120");
    }

    // The tutorial, then level 1 after a death (two attempts), then level 2 (one attempt); no revive offered.
    private void PassTutorialThenLevelsOneAndTwo(System.Action afterTutorial)
    {
        Run("click Level0", "frames 120", "click ButtonOk", "frames 30", "contact Actor1 Exit", "frames 60", "click ButtonMenu", "frames 120");
        // Runs after the tutorial but before any numbered level is played, so checks here see
        // nothing reported for level 1 yet.
        afterTutorial();
        Play(1);
        // The obstacle death and restart give level 1 two attempts; PassNext then passes level 2
        // in one.
        Run("contact Actor1 Obstacle1", "frames 120", "click ButtonRestart", "frames 120", "button Jump", "frames 10", "contact Actor1 Exit", "frames 60");
        PassNext();
    }

    private static object Field(object target, string name)
    {
        // Reads a private instance field by name through reflection; a wrong name makes GetField
        // return null and the call throw.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    // Job 23: achievements UI and reset; passed levels unlock theirs, Game Center running totals and platinum, Google Play increments.
    [Fact]
    public void Achievements_AreShownCountedUnlockedAndReset_OnIosAndAndroid()
    {
        Host.Run("cloud android 3");
        Host.Run("cloud ios 3");
        Start("--platform", "ios", "--test", "--no-revive");
        TestPopup("Achievements", "Close");
        Assert.Contains("[GameServices] achievements UI", Log);
        var ids = new AchievementsId();
        // Returns -1 when no achievement is recorded, so "never reported" can be told apart from
        // zero progress.
        float Gc(string id) => GameCenterManager.GetAchievement(id)?.Progress ?? -1;
        PassTutorialThenLevelsOneAndTwo(() => Assert.Equal(-1, Gc(ids.CompleteLevel1)));
        Assert.Equal(100, Gc(ids.CompleteLevel1));
        Assert.Equal(100, Gc(ids.CompleteLevel2));
        // Level 3 is never played, so nothing is reported for it.
        Assert.Equal(-1, Gc(ids.CompleteLevel3));
        Run("click ButtonMenu", "frames 120");
        DieTwiceOnLevelTwo(() =>
        {
            // Platinum is still absent here; the remaining level and counter achievements are then
            // forced to 100, and after the second death platinum reads 100.
            Assert.Equal(-1, Gc(ids.Platinum));
            // The level achievements beyond the example's six levels, and the counters' last ones.
            foreach (string id in ids.CompleteLevelList.Skip(2).Concat(new[] { ids.Airswitch50, ids.Switch1000, ids.Die100, ids.Jump300 }))
            {
                GameCenterManager.SubmitAchievement(100, id, false);
            }
        });
        Assert.Equal(100, Gc(ids.Platinum));
        Assert.Equal(100, Gc(ids.Die1));
        // Game Center gets running totals as a percentage of the goal: 3 jumps of 100 give 3, 3 of
        // 200 give 1.5, and 2 switches of 250 give 0.8.
        Assert.Equal(3, Gc(ids.Jump100));
        Assert.Equal(1.5f, Gc(ids.Jump200));
        Assert.Equal(0.8f, Gc(ids.Switch250));

        Start("--platform", "android", "--test", "--no-revive");
        ids = new AchievementsId();
        GPAchievement Gp(string id) => GooglePlayManager.Instance.GetAchievement(id);
        // Before any level is passed, the achievement is not known to Google Play at all.
        PassTutorialThenLevelsOneAndTwo(() => Assert.Null(Gp(ids.CompleteLevel1)));
        Assert.Equal(GPAchievementState.STATE_UNLOCKED, Gp(ids.CompleteLevel2).State);
        Run("click ButtonMenu", "frames 120");
        DieTwiceOnLevelTwo(() => { });
        Assert.Equal(GPAchievementState.STATE_UNLOCKED, Gp(ids.Die1).State);
        // Three deaths in total: one on level 1 and two on level 2.
        Assert.Equal(3, Gp(ids.Die100).CurrentSteps);
        Assert.Equal(3, Gp(ids.Jump100).CurrentSteps);
        Assert.Equal(2, Gp(ids.Switch250).CurrentSteps);
        Assert.Equal(1, Gp(ids.Airswitch50).CurrentSteps);

        Run("click ButtonMenu", "frames 120");
        // The reset puts an unlocked achievement back to revealed and sets incremental steps back
        // to 0.
        TestPopup("ResetAchievements");
        Assert.Equal(GPAchievementState.STATE_REVEALED, Gp(ids.Die1).State);
        Assert.Equal(0, Gp(ids.Die100).CurrentSteps);
    }

    // Job 24: leaderboards UI; a passed level's attempt count goes to Game Center divided by 100, to Google Play as is.
    [Fact]
    public void Leaderboards_AreShown_AndLevelScoreIsReportedPerService()
    {
        Start("--platform", "ios", "--test", "--no-revive");
        TestPopup("Leaderboards");
        Assert.Contains("[GameServices] leaderboards UI", Log);
        var ids = new LeaderboardId();
        // The tutorial submits no score.
        PassTutorialThenLevelsOneAndTwo(() => Assert.DoesNotContain("[GameCenter] score", Log));
        // Two attempts on level 1 give 2 / 100 = 0.02, and one attempt on level 2 gives 0.01; the
        // last argument is the decimal precision.
        Assert.Equal(0.02, GameCenterManager.GetScore(ids.CompleteLevel1), 3);
        Assert.Equal(0.01, GameCenterManager.GetScore(ids.CompleteLevel2), 3);

        Start("--platform", "android", "--no-revive");
        ids = new LeaderboardId();
        PassTutorialThenLevelsOneAndTwo(() => Assert.DoesNotContain("[GooglePlay] score", Log));
        Assert.Equal(4, GooglePlayManager.Instance.GetScore(ids.CompleteLevel1));
        Assert.Equal(2, GooglePlayManager.Instance.GetScore(ids.CompleteLevel2));
    }

    // Job 25: snapshots merged into the menu, the conflict kept as the newer copy, a passed level saved alone.
    [Fact]
    public void AndroidCloudSave_MergesSnapshotsResolvesByNewer_AndSavesOnlyTheNewSnapshot()
    {
        Host.Run("cloud android 4 old");
        Host.Run("cloud android 2");
        Host.Run("cloud android 1 other");
        Start("--platform", "android", "--test");
        // Level 4's menu text shows the lock as inactive and level 5's does not, so the merged
        // progress reaches level 4 out of the seeded 4, 2 and 1.
        Assert.Contains("Locked (inactive)", Menu(4));
        Assert.DoesNotContain("Locked (inactive)", Menu(5));
        List<GP_SnapshotMeta> saves = GooglePlaySavedGamesManager.Instance.AvailableGameSaves;
        Assert.True(saves.Single(s => s.Title == "RemoteSave").LastModifiedTimestamp > 0);
        TestPopup("Saves", "Close");
        // Three seeded snapshots appear as two saves once the conflict is settled.
        Assert.Contains("saved games UI: See MY Saves (2 saves)", Log);

        Pass(4);
        Assert.Equal(5, User.GetLastUnlockLevelId(0));
        // After a passed level only the new snapshot is left; its description is the local
        // progress string, and its image is sized to the screen.
        GP_SnapshotMeta saved = GooglePlaySavedGamesManager.Instance.AvailableGameSaves.Single();
        Assert.Equal(PlayerPrefs.GetString(Progress), saved.Description);
        Assert.Equal(new Vector2(Screen.width, Screen.height), saved.ImageSize);
        Assert.Equal("Games Saved: " + saved.Title, SA_StatusBar.text);
    }

    // Job 26: the iCloud value and a later external change are merged; a passed level is written back.
    [Fact]
    public void IosCloudSave_MergesStoredAndExternalValues_AndSavesAfterAPassedLevel()
    {
        Host.Run("cloud ios 2");
        Start("--platform", "ios");
        Assert.Contains("Locked (inactive)", Menu(2));
        Assert.DoesNotContain("Locked (inactive)", Menu(3));
        // An external iCloud change to 3 opens level 3 within two frames, with no restart.
        Run("cloud ios 3", "frames 2");
        Assert.Contains("Locked (inactive)", Menu(3));

        Pass(3);
        Assert.True(User.IsLevelPassed(0, 3));
        // The stored iCloud string is the same as the local progress string after the pass.
        Assert.Equal(PlayerPrefs.GetString(Progress), iCloudManager.Instance.GetStoredString(Progress));
    }

    // Job 27: a higher Steam stat unlocks the last played pack's levels; a save raises the stat, a pack-1 save never lowers it.
    [Fact]
    public void SteamStat_UnlocksLastPlayedPackLevels_AndIsRaisedButNeverLowered()
    {
        Host.Run("cloud steam 4");
        Start();
        Assert.Contains("Locked (inactive)", Menu(4));
        Assert.Equal(4, User.GetLastUnlockLevelId(0));

        Pass(4);
        // Passing level 4 raises the stat to 5.
        Assert.Equal(5, SteamworksWrapper.GetServerStat("LastLevelKey"));
        Run("click ButtonMenu", "frames 120");
        ReachPackOneFromLevel(5);
        // A pass in pack 1 unlocks up to level 1 there but leaves the stat at 5.
        Pass(0);
        Assert.Equal(1, User.GetLastUnlockLevelId(1));
        Assert.Equal(5, SteamworksWrapper.GetServerStat("LastLevelKey"));

        // At the next start the stat, 4 again, reaches pack 1, the last played pack.
        Start();
        Assert.Equal(4, User.GetLastUnlockLevelId(1));
    }

    // Job 28: tvOS settings live in memory only, 100 coins, delete clears progress only.
    [Fact]
    public void TvOsData_KeepsSettingsInMemory_GivesCoins_AndDeleteResetsProgressOnly()
    {
        Start("--platform", "tvos", "--test");
        Assert.False(User.IsMusicOn);
        Assert.Equal(100, User.Coins);
        // Turns music on; the delete below keeps it on.
        Run("click SettingsButton", "frames 30", "click ButtonMusic", "click ButtonClose", "frames 60");
        Run("click Level0", "frames 120", "click ButtonOk", "frames 30", "contact Actor1 Exit", "frames 60", "click ButtonMenu", "frames 120");
        Assert.Equal(1, User.GetLastUnlockLevelId(0));

        Run("click DeleteProgressButton", "frames 120");
        Assert.Equal(0, User.GetLastUnlockLevelId(0));
        Assert.True(User.IsMusicOn);
        Assert.Equal(100, User.Coins);

        // A fresh start shows music off again, since the setting was never written.
        Start("--platform", "tvos");
        Assert.False(User.IsMusicOn);
    }

    // Job 29: ShareMedia with the screenshot and localized text; the iOS Twitter GIF share raises start and finish.
    [Fact]
    public void Sharing_SharesScreenshotWithLocalizedText_AndTwitterGifRaisesStartAndFinish()
    {
        Start("--platform", "ios", "--test");
        LocalizationManager.CurrentLanguage = "Spanish";
        TestPopup("Share");
        Assert.Contains("[Share]  \"¡Únete! Mira hasta dónde llegué", Log);
        Assert.Contains("1920x1080 image", Log);

        var raised = new List<string>();
        SocialController social = Find<SocialController>();
        // Both callbacks are set before the share, so the list records the order in which they
        // fire.
        social.TwitterShareStared = () => raised.Add("start");
        social.TwitterShareFinished = () => raised.Add("finish");
        Run("click TestButtonRecord", "frames 10", "click TestButtonSaveGif", "frames 30", "click TestButtonShareGif", "frames 2");
        Assert.Equal(new[] { "start", "finish" }, raised);
        Assert.Contains("OnTwitterPostResult : True", Log);
        // The shared file is the GIF that was just saved.
        Assert.Contains("with " + Find<RecordController>().LastFile, Log);
    }

    // Job 30: recording captures frames only between start and stop; saving reports progress and the file.
    [Fact]
    public void GifRecording_CapturesBetweenStartAndStop_AndSavesWithProgressAndPath()
    {
        Start("--platform", "android", "--test");
        RecordController record = Find<RecordController>();
        // Nothing is captured before recording starts.
        Assert.Empty(record.GetGifPreview());
        TestPopup("Record");
        Run("frames 20", "click TestButtonStopRecord", "frames 20");
        int frames = record.GetGifPreview().Count;
        // After the record click, the 10 frames that close TestPopup plus 20 more give 30 frames
        // before the stop, and the preview then holds 31 frames.
        Assert.Equal(31, frames);

        Run("click TestButtonSaveGif", "frames 60");
        // IsSaving is still true with progress at 100 after 60 frames.
        Assert.True(record.IsSaving);
        Assert.Equal(100f, (float)Field(record, "_mProgress"));
        Assert.StartsWith(DataPath, record.LastFile);
        // The saved file starts with the captured frame count.
        Assert.StartsWith("FRAMES " + frames, File.ReadAllText(record.LastFile));
    }

    // Rules D: settings and progress outlive a run; the cloud copy behind the local one does not lower it.
    [Fact]
    public void UserData_KeepsSettingsAndProgressAcrossRuns_AndMergeKeepsTheFurthestProgress()
    {
        Host.Run("cloud android 2");
        Start("--platform", "android");
        // Turns music off; the check after the restart shows the setting was kept.
        Run("click SettingsButton", "frames 30", "click ButtonMusic", "click ButtonClose", "frames 60");
        Pass(2);

        Start("--platform", "android");
        // The restored local and cloud progress give a single list entry.
        Assert.Single(Find<GooglePlaySaveController>().PackProgressionStringList);
        Assert.False(User.IsMusicOn);
        Assert.True(User.IsLevelPassed(0, 2));
        Assert.Equal(3, User.GetLastUnlockLevelId(0));
        // Adding a comma lets "Passed," match when "Passed" is the last word of the menu text.
        Assert.Contains("Passed,", Menu(2) + ",");
    }

    // Rules D: past the free levels only a premium user unlocks where premium is offered; elsewhere all unlock.
    [Fact]
    public void UserData_PremiumCheck_LocksLevelsPastTheFreeCountOnlyWithoutPremium()
    {
        Host.Run("cloud android 2");
        Start("--platform", "android", "--premium");
        Pass(2);
        // Level 3 stays locked and the premium popup is shown instead.
        Assert.False(User.IsLevelUnlocked(0, 3));
        Assert.Contains("PopupPremium", Run("state"));

        // With premium set, passing level 2 again unlocks level 3.
        User.IsPremiumVersion = true;
        Run("click ButtonClose", "frames 30", "click ButtonRestart", "frames 120", "button Jump", "frames 10", "contact Actor1 Exit", "frames 60");
        Assert.True(User.IsLevelUnlocked(0, 3));

        // Without --premium the next level unlocks as usual.
        Start("--platform", "android");
        Pass(3);
        Assert.True(User.IsLevelUnlocked(0, 4));
    }

    // Rules D: finishing the last level of the last pack keeps the player in that pack.
    [Fact]
    public void UserData_GotoNextPack_StaysWithinThePackCount()
    {
        Host.Run("cloud android 5");
        Start("--platform", "android");
        ReachPackOneFromLevel(5);
        Assert.Equal(1, User.LastPlayedPackId);
        Pass(0);
        // Passes levels 1 to 5 of pack 1, one after another.
        for (int i = 1; i < 6; i++)
        {
            PassNext();
        }

        // Next after the last level goes back to the intro scene, and the last played pack stays
        // 1.
        Run("click ButtonNext", "frames 120");
        Assert.Contains("scene: IntroScene", Run("state"));
        Assert.Equal(1, User.LastPlayedPackId);
    }

    // Rules D: rewarded video results raise their actions; interstitials only where asked and without no-ads.
    [Fact]
    public void Ads_RewardedResultsRaiseTheirActions_AndInterstitialOnlyWhereAskedWithoutNoAds()
    {
        Host.Run("cloud android 3");
        Start("--platform", "android", "--no-revive");
        AdController ad = Find<AdController>();
        var raised = new List<string>();
        ad.RewardedVideoWatchedAction = () => raised.Add("watched");
        ad.RewardedVideoNotWatchedAction = () => raised.Add("not watched");
        ad.RewardedVideoWatchedFailedAction = () => raised.Add("failed");
        foreach (string result in new[] { "finished", "skipped", "failed" })
        {
            // Sets the result the next rewarded video gives; each of the three results should fire
            // exactly one action.
            Run("ad " + result);
            ad.ShowRewardedVideo();
            Run("frames 2");
        }

        Assert.Equal(new[] { "watched", "not watched", "failed" }, raised);
        // Counts the log lines that show an interstitial so far.
        int Interstitials() => Log.Split('\n').Count(l => l.Contains("[Advertisement] Show video"));
        Play(1);
        Run("contact Actor1 Obstacle1", "frames 120", "click ButtonMenu", "frames 120");
        // A death on level 1 shows no interstitial, while the death on level 2 below shows one.
        Assert.Equal(0, Interstitials());
        Play(2);
        Run("contact Actor1 Obstacle1", "frames 120");
        Assert.Equal(1, Interstitials());

        // With the no-ads purchase stored, another death on level 2 adds no interstitial.
        PlayerPrefs.SetInt("NoAdsBought", 1);
        Run("click ButtonRestart", "frames 120", "button Jump", "frames 10", "contact Actor1 Obstacle1", "frames 120");
        Assert.Equal(1, Interstitials());
    }
}

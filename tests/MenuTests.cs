using System;
using System.Linq;
using System.Text.RegularExpressions;
using Assets._Scripts;
using Assets._Scripts.Data;
using Assets._Scripts.Pack;
using Assets._Scripts.Util;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    private static string Scene => SceneManager.GetActiveScene().name;
    private static string Selected => EventSystem.current.currentSelectedGameObject?.name;
    private static int Page => Find<ScrollSnapRect>().GetCurrentPage();
    private string Popups => Regex.Match(Run("state"), "popups: (.*)").Groups[1].Value;
    private static GameObject Go(string name) => GameObject.Find(name);
    private static bool Active(string name) => null != Go(name);
    private static bool Playing(string source) => Go(source).GetComponent<AudioSource>().isPlaying;
    private static string TextOf(string name) => Go(name).GetComponentInChildren<Text>().text;
    private static Color ColorOf(string name) => Go(name).GetComponentInChildren<Text>().color;
    private static bool ChildActive(string name, string child) => Go(name).transform.Find(child).gameObject.activeSelf;

    // Job 1: IntroScene opens with the play button selected, intro music, no loading screen, Steam progress in.
    [Fact]
    public void StartOpensIntroWithPlaySelectedMusicAndSyncedProgress()
    {
        Run("cloud steam 3");
        Start("--test");
        Assert.Equal("IntroScene", Scene);
        Assert.Equal("PlayButton", Selected);
        Assert.True(Playing("BackgroundIntroMusic"));
        Assert.False(Active("LoadingScreen"));
        Assert.Equal("Content", Go("UIButtons").transform.parent.name);
        Assert.False(ChildActive("Level3", "Locked"));
        Assert.True(ChildActive("Level4", "Locked"));
    }

    // Job 2: a selected level button scrolls to its page, another selection back to 0; keys and wheel page.
    [Fact]
    public void SelectionKeysAndWheelChangeThePage()
    {
        Start();
        EventSystem.current.SetSelectedGameObject(Go("Level4"));
        Run("frames 2");
        Assert.Equal(3, Page);
        Run("click RateButton");
        Assert.Equal(0, Page);
        Run("key DownArrow", "key DownArrow", "key UpArrow");
        Assert.Equal(1, Page);
        Run("wheel -0.5");
        Assert.Equal(2, Page);
        Run("wheel 0.5");
        Assert.Equal(1, Page);
    }

    // Job 3: the play button scrolls to the last unlocked level and selects it.
    [Fact]
    public void PlayButtonGoesToLastUnlockedLevel()
    {
        Run("cloud steam 3");
        Start();
        Run("click PlayButton", "frames 30");
        Assert.Equal("Level3", Selected);
        Assert.Equal(2, Page);
    }

    // Job 4: a locked pack offers the new island; an unlocked level loads GameScene at that level.
    [Fact]
    public void LockedPackShowsNewIslandAndUnlockedLevelLoadsGame()
    {
        Run("cloud steam 2");
        Start();
        Run("click Pack1Button");
        Assert.Equal("PopupInfoNewIsland(Clone)", Popups);
        Run("click ButtonClose", "click Level2");
        Assert.Equal("Misty Island - Level 3", Go("LoadingText").GetComponent<Text>().text);
        Run("frames 60");
        Assert.Equal("GameScene", Scene);
        Assert.Equal(2, Find<UserData>().GetLastPlayedLevelId(0));
    }

    // Job 5: Back closes the secondary popup, the popup, the level page, then quits.
    [Fact]
    public void BackClosesLayersInOrderThenQuits()
    {
        Start("--premium");
        Run("click PromoButton", "click PremiumButton", "button Back");
        Assert.Equal("PopupCrossPromo(Clone)", Popups);
        Run("button Back");
        Assert.Equal("none", Popups);
        Assert.Equal("PlayButton", Selected);
        Run("key DownArrow", "button Back");
        Assert.Equal(0, Page);
        Assert.False(UnityHost.QuitRequested);
        Run("button Back");
        Assert.True(UnityHost.QuitRequested);
    }

    // Job 6: desktop settings apply and store screen, language and audio, kept at the next start; Credits and Video open their scenes.
    [Fact]
    public void DesktopSettingsApplyStoreAndOpenCreditsAndVideo()
    {
        Start();
        Run("click SettingsButton", "click ResolutionLeft", "click ToggleFullscreen", "click LanguageRight",
            "click ToggleMusic", "click ToggleSound", "click ButtonApply");
        Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
        Assert.Equal("Nivel 1", TextOf("Level0"));
        Assert.False(Playing("BackgroundIntroMusic"));
        Assert.False(Find<UserData>().IsSoundOn);
        Run("click ButtonCredits", "frames 5");
        Assert.Equal("CreditsScene", Scene);

        Start();
        Assert.Equal((1600, 900, false, "Nivel 1"), (Screen.width, Screen.height, Screen.fullScreen, TextOf("Level0")));
        Run("click SettingsButton", "frames 2");
        Assert.Equal(("1600x900", "Spanish"), (TextOf("ResolutionValue"), TextOf("LanguageValue")));
        Assert.False(Go("ToggleMusic").GetComponent<Toggle>().isOn);
        Run("click ButtonVideo", "frames 5");
        Assert.Equal("StandaloneTrailerScene", Scene);
    }

    // Job 6: a resolution stored from a longer list (the screen first at 1366x768) shows the last entry, not an error.
    [Fact]
    public void DesktopSettingsShowTheLastResolutionForAnIndexPastTheList()
    {
        Start();
        Screen.SetResolution(1366, 768, true);
        Run("click SettingsButton", "click ResolutionRight", "click ResolutionRight", "click ButtonApply", "click ButtonClose");
        Assert.Equal(1920, Screen.width);
        Run("click SettingsButton", "frames 2");
        Assert.Equal("1920x1080", TextOf("ResolutionValue"));
    }

    // Job 7: Android settings switch music and sound with their visuals; watch story opens TrailerScene.
    [Fact]
    public void MobileSettingsSwitchAudioVisualsAndOpenStory()
    {
        Start("--platform", "android");
        Run("click SettingsButton", "click ButtonMusic", "click ButtonSound");
        Assert.False(Playing("BackgroundIntroMusic"));
        Assert.Equal((false, true), (ChildActive("ButtonMusic", "MusicOn"), ChildActive("ButtonMusic", "MusicOff")));
        Assert.Equal((false, true), (ChildActive("ButtonSound", "SoundOn"), ChildActive("ButtonSound", "SoundOff")));
        Run("click ButtonMusic");
        Assert.True(ChildActive("ButtonMusic", "MusicOn"));
        Assert.True(Playing("BackgroundIntroMusic"));
        Run("click ButtonWatchStory", "frames 5");
        Assert.Equal("TrailerScene", Scene);
    }

    // Job 8: Rate opens the store link, delete progress relocks the levels, Quit quits (tvOS keeps no cloud copy).
    [Fact]
    public void RateDeleteProgressAndQuit()
    {
        Start("--test", "--platform", "tvos");
        Run("click Level0", "frames 60", "contact Actor1 Exit", "frames 30", "click ButtonMenu", "frames 60");
        Assert.True(Go("Level1").GetComponent<Button>().interactable);
        Run("click RateButton");
        Assert.Contains("play.google.com/store/apps/details?id=", UnityHost.OpenedUrls.Single());
        Run("click DeleteProgressButton", "frames 60");
        Assert.Equal("IntroScene", Scene);
        Assert.Equal(0, Find<UserData>().GetLastUnlockLevelId(0));
        Assert.True(ChildActive("Level1", "Locked"));
        Assert.False(Go("Level1").GetComponent<Button>().interactable);
        Run("click QuitButton");
        Assert.True(UnityHost.QuitRequested);
    }

    // Job 9: premium, coins and cross-promo popups, the test panel, and the coins text.
    [Fact]
    public void StorePopupsTestPanelAndCoinsText()
    {
        Start("--test", "--coins", "--premium", "--platform", "tvos");
        Assert.Equal("100", TextOf("CoinsText"));
        foreach ((string button, string popup) in new[] { ("PremiumButton", "PopupPremium"), ("CoinsButton", "PopupPurchaseCoins"), ("PromoButton", "PopupCrossPromo") })
        {
            Run("click " + button);
            Assert.Equal(popup + "(Clone)", Popups);
            Run("click ButtonClose");
        }

        Run("click TestButton");
        Assert.Equal("TestPopup", Popups);
    }

    // Job 10: winning the last free level with premium offered returns to the menu at the locked level.
    [Fact]
    public void PremiumLockedNextLevelScrollsIntroToIt()
    {
        Run("cloud steam 2");
        Start("--premium");
        Run("click Level2", "frames 60", "contact Actor1 Exit", "frames 30", "click ButtonNext", "frames 120");
        Assert.Equal("IntroScene", Scene);
        Assert.Equal("Level3", Selected);
        Assert.Equal(2, Page);
    }

    // Job 20: a click or Back in the credits returns to IntroScene.
    [Fact]
    public void CreditsReturnOnClickAndOnBack()
    {
        Start();
        foreach (string leave in new[] { "mouse 10 10", "button Back" })
        {
            Run("click SettingsButton", "click ButtonCredits", "frames 5");
            Assert.Equal("CreditsScene", Scene);
            Run(leave, "release", "frames 60");
            Assert.Equal("IntroScene", Scene);
        }
    }

    // Job 31: blink fades, highlights follow hover and selection, settings wrap, the scroll rect's threshold.
    [Fact]
    public void WidgetsBlinkHighlightWrapAndScrollThreshold()
    {
        Start();
        float[] alphas = Enumerable.Range(0, 60).Select(_ => { Run("frames 1"); return Go("PressToStart").GetComponent<Image>().color.a; }).ToArray();
        Assert.True(alphas.Min() < 0.05f && alphas.Max() > 0.95f);

        Assert.Equal(Color.white, ColorOf("PlayButton"));
        Run("hover RateButton");
        Assert.Equal(Color.white, ColorOf("RateButton"));
        Run("hover Level0");
        Assert.Equal(Color.gray, ColorOf("RateButton"));
        Assert.True(ChildActive("Level0", "Highlight"));
        Run("hover PromoButton");
        Assert.False(ChildActive("Level0", "Highlight"));
        Run("click PlayButton");
        Assert.Equal(Color.gray, ColorOf("PlayButton"));
        Assert.True(ChildActive("Level0", "Highlight"));

        var scroll = Find<CustomScrollRect>();
        scroll.OnScroll(new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, 1.4f) });
        Assert.Equal(1, Page);
        scroll.OnScroll(new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, -2f) });
        Assert.Equal(2, Page);

        Run("click SettingsButton", "click ResolutionRight");
        Assert.Equal("1280x720", TextOf("ResolutionValue"));
        Run("click ResolutionLeft");
        Assert.Equal("1920x1080", TextOf("ResolutionValue"));
    }

    private class PrivateState
    {
        private int _count;

        [NonSerialized]
        private string _name;

        public int Count => _count;

        public string Name { get => _name; private set => _name = value; }

        public static PrivateState Of(int count, string name) => new PrivateState { _count = count, Name = name };
    }

    // Job 32: a private field and a private-setter property round-trip through JSON.
    [Fact]
    public void ContractResolverRoundTripsPrivateState()
    {
        var settings = new JsonSerializerSettings { ContractResolver = new IncludePrivateStateContractResolver() };
        string json = JsonConvert.SerializeObject(PrivateState.Of(7, "pack"), settings);
        PrivateState copy = JsonConvert.DeserializeObject<PrivateState>(json, settings);
        Assert.Equal((7, "pack"), (copy.Count, copy.Name));
    }

    // Job 33: an ObjectId keeps its 12 bytes; null and 11 bytes are refused.
    [Fact]
    public void BsonObjectIdTakesTwelveBytesOnly()
    {
        Type type = typeof(IncludePrivateStateContractResolver).Assembly.GetType("Newtonsoft.Json.Bson.BsonObjectId");
        Func<byte[], object> make = bytes => Activator.CreateInstance(type, new object[] { bytes });
        var id = new byte[12];
        Assert.Same(id, type.GetProperty("Value").GetValue(make(id)));
        Assert.IsType<ArgumentNullException>(Record.Exception(() => make(null)).InnerException);
        Assert.Equal("An ObjectId must be 12 bytes", Record.Exception(() => make(new byte[11])).InnerException.Message);
    }

    // Job 34: the debug text is shown in test mode and ChangeText appends to it.
    [Fact]
    public void DebugTextShownInTestModeAndAppended()
    {
        Start("--test");
        Assert.True(Active("DebugText"));
        string before = TextOf("DebugText");
        Find<GeneralController>().ChangeText("next");
        Assert.Equal(before + "next /* */ ", TextOf("DebugText"));
    }

    // IsPackUnlocked: pack 1 opens once level 4 of pack 0 is unlocked; its button shows pack 1 and plays its levels.
    [Fact]
    public void PackOneOpensAtLevelFour()
    {
        Run("cloud steam 4");
        Start();
        Run("click Pack1Button");
        Assert.Equal("none", Popups);
        Assert.True(ChildActive("Level1", "Locked"));
        Run("click Level0", "frames 60");
        Assert.Equal(("GameScene", 1), (Scene, Find<UserData>().LastPlayedPackId));
    }

    // LoadPack on each pack button keeps a single level-selected subscription.
    [Fact]
    public void PackButtonsTwiceKeepOneLevelSelectedSubscription()
    {
        Run("cloud steam 1");
        Start();
        Run("click Pack0Button", "click Pack0Button");
        Assert.Single(Find<PackController>().LevelSelectedAction.GetInvocationList());
        Run("click Level1", "frames 60");
        Assert.Equal(("GameScene", 1), (Scene, Find<UserData>().GetLastPlayedLevelId(0)));
    }

    // Past the free levels a locked level offers premium instead of loading; free locked levels stay disabled.
    [Fact]
    public void PremiumLockedLevelOffersPremiumInsteadOfLoading()
    {
        Start("--premium");
        Assert.False(Go("Level2").GetComponent<Button>().interactable);
        Run("click Level3", "frames 60");
        Assert.Equal("PopupPremium(Clone)", Popups);
        Assert.Equal("IntroScene", Scene);
    }
}

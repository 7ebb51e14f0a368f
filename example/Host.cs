// Plays Unity's part: options from the command line, frames, input and the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets._Scripts;
using Assets._Scripts.Data;
using Assets._Scripts.Level;
using Assets._Scripts.Pack;
using Assets._Scripts.Util;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The platform and the flags the first scene's ApplicationController holds.
public class Options
{
    private static readonly Dictionary<string, RuntimePlatform> Platforms = new Dictionary<string, RuntimePlatform>
    {
        { "desktop", RuntimePlatform.WindowsPlayer }, { "android", RuntimePlatform.Android },
        { "ios", RuntimePlatform.IPhonePlayer }, { "tvos", RuntimePlatform.tvOS }
    };

    public RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;
    public bool TestMode, Coins, Premium, Revive = true;
    public string DataPath;

    public static Options Parse(string[] args)
    {
        var o = new Options();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--platform": o.Platform = Platforms[args[++i]]; break;
                case "--test": o.TestMode = true; break;
                case "--coins": o.Coins = true; break;
                case "--premium": o.Premium = true; break;
                case "--no-revive": o.Revive = false; break;
                case "--data": o.DataPath = args[++i]; break;
                default: throw new ArgumentException("unknown argument " + args[i]);
            }
        }

        return o;
    }
}

// Starts the game from the first scene and runs one typed command at a time.
public class Host
{
    private readonly List<string[]> _cloud = new List<string[]>();
    private GameObject _hovered;
    private bool _quit;

    public Options Options { get; private set; }

    public bool IsStarted { get; private set; }

    public bool IsOver => _quit || UnityHost.QuitRequested;

    /// <summary>
    /// Resets the host and the services' stand-ins, puts in the cloud data given before the start
    /// (another device's progress), loads FirstScene and runs two seconds of frames.
    /// </summary>
    public void Start(params string[] args)
    {
        Options = Options.Parse(args);
        Application.platform = Options.Platform;
        if (null != Options.DataPath)
        {
            Application.persistentDataPath = System.IO.Directory.CreateDirectory(Options.DataPath).FullName;
        }

        UnityHost.Reset();
        StoreServicesHost.Reset();
        SteamworksWrapper.ClearServer();
        _cloud.ForEach(c => Console.WriteLine(Cloud.Put(c)));
        Scenes.Options = Options;
        UnityHost.SceneBuilder = Scenes.Build;
        IsStarted = true;
        UnityHost.LoadFirstScene("FirstScene");
        UnityHost.Frames(120);
    }

    /// <summary>
    /// Runs one command, then its frames (at least one); returns the host's answer ("" if none).
    /// Before the start only "cloud" is taken (kept for the start).
    /// </summary>
    public string Run(string command)
    {
        string[] a = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
        {
            return "";
        }

        string answer = "";
        int frames = 1;
        try
        {
            if (!IsStarted)
            {
                _cloud.Add(a[0] == "cloud" && int.Parse(a[2]) >= 0 ? a.Skip(1).ToArray() : throw new ArgumentException());
                return "";
            }

            switch (a[0])
            {
                case "frames": frames = int.Parse(a[1]); break;
                case "key": UnityHost.PressKey(Enum.Parse<KeyCode>(a[1], true)); break;
                case "button": UnityHost.TapButton(a[1]); break;
                case "mouse": UnityHost.MouseDown(a.Length > 3 ? int.Parse(a[3]) : 0, new Vector3(Parse(a[1]), Parse(a[2]), 0)); break;
                case "drag": UnityHost.MouseMove(new Vector3(Parse(a[1]), Parse(a[2]), 0)); break;
                case "release": UnityHost.MouseUp(a.Length > 1 ? int.Parse(a[1]) : 0); break;
                case "wheel": Wheel(Parse(a[1])); break;
                case "click": answer = Click(Rest(a, 1)); break;
                case "hover": answer = Hover(Rest(a, 1)); break;
                case "contact": answer = Contact(a[1], Rest(a, 2)); break;
                case "pause": UnityHost.ApplicationPause(a[1] == "on"); break;
                case "ad":
                    Advertisement.Ready = a[1] != "none";
                    Advertisement.NextResult = Advertisement.Ready ? Enum.Parse<ShowResult>(a[1], true) : ShowResult.Finished;
                    break;
                case "cloud": answer = Cloud.Put(a.Skip(1).ToArray()); break;
                case "state": answer = State(); break;
                case "show": answer = Show(Rest(a, 1)); break;
                case "quit": _quit = true; return "";
                default: return "unknown command: " + a[0];
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is KeyNotFoundException)
        {
            return (IsStarted ? "bad command: " : "not started, only cloud taken: ") + command.Trim();
        }
        catch (Exception e)
        {
            // A listener's exception is logged, as Unity's event system does, and the frames go on.
            Debug.LogError(e.ToString());
        }

        for (int i = 0; i < frames && !UnityHost.QuitRequested; i++)
        {
            UnityHost.Frame(1f / 60f);
        }

        return answer;
    }

    private static string Rest(string[] a, int from)
    {
        return from < a.Length ? string.Join(" ", a.Skip(from)) : throw new FormatException();
    }

    private static float Parse(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    private static string Number(float f)
    {
        return f.ToString("0.##", CultureInfo.InvariantCulture);
    }

    private static string Rgba(Color c)
    {
        return "rgba(" + string.Join(" ", new[] { c.r, c.g, c.b, c.a }.Select(Number)) + ")";
    }

    private static GameObject Find(string name, bool activeOnly = true)
    {
        return UnityHost.Objects.LastOrDefault(o => o.name == name && (o.activeInHierarchy || !activeOnly));
    }

    // As a mouse click: the EventSystem selects the control, then the Button's onClick runs (a Toggle flips).
    private static string Click(string name)
    {
        Selectable target = UnityHost.Objects.Where(o => o.activeInHierarchy && o.name == name)
            .Select(o => o.GetComponent<Selectable>()).LastOrDefault(b => null != b && b.isActiveAndEnabled);
        if (null == target || !target.IsInteractable())
        {
            return null == target ? "no active button " + name : name + " is not interactable";
        }

        EventSystem.current.SetSelectedGameObject(target.gameObject);
        if (target is Toggle toggle)
        {
            toggle.isOn = !toggle.isOn;
        }
        else
        {
            ((Button)target).onClick.Invoke();
        }

        return "";
    }

    private string Hover(string name)
    {
        GameObject go = Find(name);
        if (null == go)
        {
            return "no active object " + name;
        }

        var data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(_hovered, data, ExecuteEvents.pointerExitHandler);
        _hovered = go;
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
        return "";
    }

    // The scroll axis for one frame, and a scroll event to the hovered object's nearest scroll handler.
    private void Wheel(float delta)
    {
        UnityHost.Wheel(delta);
        Transform t = _hovered ? _hovered.transform : null;
        while (null != t && null == t.GetComponent<IScrollHandler>())
        {
            t = t.parent;
        }

        if (null != t)
        {
            var data = new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, delta) };
            ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.scrollHandler);
        }
    }

    private static string Contact(string actorTag, string name)
    {
        GameObject actor = GameObject.FindWithTag(actorTag);
        GameObject other = Find(name);
        if (null == actor || null == other)
        {
            return "no " + (null == actor ? "actor " + actorTag : "active object " + name);
        }

        UnityHost.Contact(actor, other);
        return "";
    }

    public string State()
    {
        GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
        var s = new StringBuilder($"scene: {SceneManager.GetActiveScene().name}, selected: {(selected ? selected.name : "none")}, timeScale: {Number(Time.timeScale)}\n");
        ScrollSnapRect pages = UnityEngine.Object.FindObjectOfType<ScrollSnapRect>();
        if (pages)
        {
            s.Append($"page: {pages.GetCurrentPage()}\n");
        }

        PlayerController p = UnityEngine.Object.FindObjectOfType<PlayerController>();
        if (p)
        {
            s.Append($"player: {p.CurrentAnimation}, jumps {p.JumpCount}, switches {p.SwitchCount}, air switches {p.AirSwitchCount}\n");
        }

        s.Append("popups: ").Append(Names(o => o.name.Contains("Popup") && o.transform.parent && o.transform.parent.name == "Canvas")).Append('\n');
        s.Append("playing: ").Append(Names(o => o.GetComponent<AudioSource>() && o.GetComponent<AudioSource>().isPlaying)).Append('\n');
        UserData u = UnityEngine.Object.FindObjectOfType<UserData>();
        if (u)
        {
            int pack = u.LastPlayedPackId, level = u.GetLastPlayedLevelId(pack);
            s.Append($"coins: {u.Coins}, pack: {pack}, level: {level}, attempts: {u.GetLevelAttemptCount(pack, level)}, ")
                .Append($"last unlocked: pack 0 level {u.GetLastUnlockLevelId(0)}, pack 1 level {u.GetLastUnlockLevelId(1)}\n");
        }

        RecordController r = UnityEngine.Object.FindObjectOfType<RecordController>();
        if (r && null != r.GetGifPreview() && (r.GetGifPreview().Count > 0 || !string.IsNullOrEmpty(r.LastFile)))
        {
            s.Append($"gif: {r.GetGifPreview().Count} frames, saved: {(string.IsNullOrEmpty(r.LastFile) ? "none" : r.LastFile)}\n");
        }

        s.Append($"screen: {Screen.width}x{Screen.height}{(Screen.fullScreen ? " fullscreen" : " windowed")}, language: {LocalizationManager.CurrentLanguage}, ")
            .Append($"loading screen: {(Find("LoadingScreen") ? "shown" : "hidden")}, quit: {(UnityHost.QuitRequested ? "yes" : "no")}, ")
            .Append("urls: ").Append(UnityHost.OpenedUrls.Count == 0 ? "none" : string.Join(" ", UnityHost.OpenedUrls));
        return s.ToString();
    }

    // What the screen would show of one object: active, place, text, colour, fill, toggle, children.
    private static string Show(string name)
    {
        GameObject go = Find(name, false);
        if (null == go)
        {
            return "no object " + name;
        }

        Vector3 p = go.transform.position, scale = go.transform.localScale;
        var s = new StringBuilder($"{name}: {(go.activeInHierarchy ? "active" : "inactive")} at ({Number(p.x)} {Number(p.y)}) scale ({Number(scale.x)} {Number(scale.y)})");
        Camera camera = go.GetComponent<Camera>();
        Selectable selectable = go.GetComponent<Selectable>();
        Text text = go.GetComponent<Text>() ?? (selectable ? go.GetComponentInChildren<Text>() : null);
        Image image = go.GetComponent<Image>();
        s.Append(camera ? $", background {Rgba(camera.backgroundColor)} size {Number(camera.orthographicSize)}" : "")
            .Append(text ? $", text \"{text.text}\" {Rgba(text.color)}" : "")
            .Append(image ? $", image {Rgba(image.color)} fill {Number(image.fillAmount)}" : "")
            .Append(selectable ? (selectable.IsInteractable() ? ", interactable" : ", not interactable") : "")
            .Append(selectable is Toggle toggle ? (toggle.isOn ? ", on" : ", off") : "");
        var children = go.transform.Cast<Transform>().Select(c => c.name + (c.gameObject.activeSelf ? "" : " (inactive)")).ToList();
        return s.Append(children.Count > 0 ? ", children: " + string.Join(", ", children) : "").ToString();
    }

    private static string Names(Func<GameObject, bool> which)
    {
        var names = UnityHost.Objects.Where(o => o.activeInHierarchy && which(o)).Select(o => o.name).ToList();
        return names.Count == 0 ? "none" : string.Join(", ", names);
    }
}

// Another device's progress put in the services' stand-ins, in the game's own serialization: pack 0
// unlocked up to a level, the levels before it passed.
public static class Cloud
{
    public static string Put(string[] a)
    {
        int level = int.Parse(a[1]);
        var pack = new PackProgression(0);
        pack.Init(Scenes.LevelCount, level);
        for (int i = 0; i < level; i++)
        {
            pack.SetDistancePercent(i, 100, 40f);
        }

        var settings = new JsonSerializerSettings { ContractResolver = new IncludePrivateStateContractResolver() };
        string progress = JsonConvert.SerializeObject(new List<PackProgression> { pack }, settings);
        string option = a.Length > 2 ? a[2] : "";
        switch (a[0])
        {
            case "android":
                long time = option == "old" ? 0 : DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                GooglePlaySavedGamesManager.Instance.AddRemoteSnapshot(option == "other" ? "OtherDevice" : "RemoteSave", progress, time);
                break;
            case "ios":
                iCloudManager.Instance.SimulateExternalChange("PackProgressionString", progress);
                break;
            case "steam":
                SteamworksWrapper.SetServerStat("LastLevelKey", level);
                break;
            default:
                throw new ArgumentException("cloud android LEVEL [old|other] | ios LEVEL | steam LEVEL");
        }

        return $"[cloud] {a[0]}: pack 0 up to level {level} {option}";
    }
}

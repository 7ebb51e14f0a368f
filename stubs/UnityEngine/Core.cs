// Stand-in for Unity's static services (Time, Input, Screen, Application, PlayerPrefs, Debug, Mathf, Random):
// the engine is not on this machine; the host feeds time and input through UnityHost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public static class Time
{
    private static float _timeScale = 1f;

    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float time { get; internal set; }
    public static float realtimeSinceStartup { get; internal set; }
    public static int frameCount { get; internal set; }

    public static float timeScale
    {
        get => _timeScale;
        set => _timeScale = Math.Max(0f, value);
    }

    internal static void Advance(float dt)
    {
        frameCount++;
        unscaledDeltaTime = dt;
        deltaTime = dt * _timeScale;
        time += deltaTime;
        realtimeSinceStartup += dt;
    }

    internal static void Reset()
    {
        deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
        frameCount = 0;
        _timeScale = 1f;
    }
}

public static class Input
{
    internal static readonly bool[] _mouseHeld = new bool[3], _mouseDown = new bool[3];
    internal static readonly HashSet<string> _buttonsDown = new HashSet<string>();
    internal static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
    internal static float _wheel;

    public static Vector3 mousePosition { get; internal set; }

    public static bool GetMouseButtonDown(int button) => _mouseDown[button];
    public static bool GetMouseButton(int button) => _mouseHeld[button];
    /// <summary>
    /// An undefined button name gives false here; Unity throws for a button not set up in the input
    /// manager.
    /// </summary>
    public static bool GetButtonDown(string buttonName) => _buttonsDown.Contains(buttonName);
    public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);
    /// <summary>
    /// Any other axis reads 0 here; Unity reads the configured axes and throws for an undefined
    /// one.
    /// </summary>
    public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? _wheel : 0f;

    internal static void EndFrame()
    {
        Array.Clear(_mouseDown);
        _buttonsDown.Clear();
        _keysDown.Clear();
        _wheel = 0f;
    }

    internal static void Reset()
    {
        EndFrame();
        Array.Clear(_mouseHeld);
        mousePosition = Vector3.zero;
    }
}

// The player opens with the resolution and full-screen mode set last, kept in its prefs.
public static class Screen
{
    private const string WidthKey = "Screenmanager Resolution Width";
    private const string HeightKey = "Screenmanager Resolution Height";
    private const string FullScreenKey = "Screenmanager Fullscreen mode";
    private static bool _fullScreen;

    public static int width { get; private set; }
    public static int height { get; private set; }

    public static bool fullScreen
    {
        get => _fullScreen;
        set
        {
            _fullScreen = value;
            PlayerPrefs.SetInt(FullScreenKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Reports the window size at a fixed 60 Hz here; in windowed mode Unity reports the desktop's
    /// resolution instead.
    /// </summary>
    public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

    /// <summary>
    /// Adds fixed 1280, 1600 and 1920 wide 16:9 modes to the current size, sorted by width; Unity
    /// lists the display's supported modes.
    /// </summary>
    public static Resolution[] resolutions
    {
        get
        {
            List<Resolution> list = new List<Resolution> { currentResolution };
            foreach (int w in new[] { 1280, 1600, 1920 })
                if (w != width || w * 9 / 16 != height)
                    list.Add(new Resolution { width = w, height = w * 9 / 16, refreshRate = 60 });
            list.Sort((a, b) => a.width != b.width ? a.width - b.width : a.height - b.height);
            return list.ToArray();
        }
    }

    public static void SetResolution(int width, int height, bool fullscreen)
    {
        Screen.width = width;
        Screen.height = height;
        PlayerPrefs.SetInt(WidthKey, width);
        PlayerPrefs.SetInt(HeightKey, height);
        fullScreen = fullscreen;
    }

    internal static void Reset()
    {
        width = PlayerPrefs.GetInt(WidthKey, 1920);
        height = PlayerPrefs.GetInt(HeightKey, 1080);
        _fullScreen = 1 == PlayerPrefs.GetInt(FullScreenKey, 1);
    }
}

public static class Application
{
    /// <summary>
    /// Settable and guessed from the host operating system here; Unity's is read-only.
    /// </summary>
    public static RuntimePlatform platform { get; set; } = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
        : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

    /// <summary>
    /// Settable and fixed under the local application-data folder here; Unity's is read-only.
    /// </summary>
    public static string persistentDataPath { get; set; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "runner-game");


    /// <summary>
    /// Only logs and sets the host's flag; the Unity player would close.
    /// </summary>
    public static void Quit()
    {
        Debug.Log("Application.Quit");
        UnityHost.QuitRequested = true;
    }

    public static void OpenURL(string url)
    {
        Debug.Log("Application.OpenURL " + url);
        UnityHost.OpenedUrls.Add(url);
    }
}

public static class PlayerPrefs
{
    private sealed class Store
    {
        public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
    }

    private static Store _store;

    private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
    private static Store Data => _store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

    public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;

    public static void SetInt(string key, int value)
    {
        DeleteKey(key);
        Data.Ints[key] = value;
    }

    public static void SetString(string key, string value)
    {
        DeleteKey(key);
        Data.Strings[key] = value;
    }

    public static void DeleteKey(string key)
    {
        Data.Ints.Remove(key);
        Data.Strings.Remove(key);
    }

    public static void DeleteAll() => _store = new Store();

    public static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
    }

    internal static void Reset() => _store = null;
}

public static class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message);
    public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
}

public static class Mathf
{
    public const float PI = (float)Math.PI;

    public static float Abs(float f) => Math.Abs(f);
    public static int Abs(int value) => Math.Abs(value);
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Atan(float f) => (float)Math.Atan(f);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public static class Random
{
    private static readonly System.Random _random = new System.Random();

    public static float value => (float)_random.NextDouble();
    public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
}

/*
 * Desktop settings popup that edits resolution, fullscreen, language, music and sound through
 * toggles and SettingController pickers. It reloads the stored values from UserData each time it
 * is enabled. Nothing is saved until Apply, which writes every control back to UserData, applies
 * the resolution and fullscreen mode with Screen.SetResolution, and raises ApplyListener. The
 * other buttons only raise their events.
 */
using System;
using System.Collections;
using Assets._Scripts;
using Assets._Scripts.Data;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopupController : MonoBehaviour
{
    public delegate void ApplyAction();

    public delegate void CloseAction();

    public delegate void CreditsAction();

    public delegate void VideoAction();

    public event VideoAction VideoListener;
    public event ApplyAction ApplyListener;
    public event CloseAction CloseListener;
    public event CreditsAction CreditsListener;

    /// <summary>
    /// Snapshot of Screen.resolutions taken in Awake; the resolution picker's indices point into
    /// this array.
    /// </summary>
    private Resolution[] ResolutionsList;

    public SettingController ResolutionSetting;
    public Toggle FullscreenSetting;
    public SettingController LanguageSetting;
    public Toggle MusicSetting;
    public Toggle SoundSetting;

    private UserData _userData;

    public Button ApplyButton;

    private void Awake()
    {
        _userData = FindObjectOfType<UserData>();

        ResolutionsList = Screen.resolutions;

        string[] resolutions = new string[ResolutionsList.Length];

        for (int i = 0; i < ResolutionsList.Length; i++)
        {
            // Only when no resolution has been stored (-1) does this pick the first entry equal to
            // Screen.currentResolution; once set, later matches are ignored.
            if (_userData.SelectedResolution == -1)
            {
                if (Screen.currentResolution.Equals(ResolutionsList[i]))
                {
                    _userData.SelectedResolution = i;
                }
            }

            resolutions[i] = ResolutionsList[i].width + "x" + ResolutionsList[i].height;
        }

        ResolutionSetting.Settings = resolutions;
    }

    private void SetSettings()
    {
        FullscreenSetting.isOn = _userData.IsFullScreenEnabled;
        MusicSetting.isOn = _userData.IsMusicOn;
        SoundSetting.isOn = _userData.IsSoundOn;

        LanguageSetting.CurrentIndex = _userData.SelectedLanguage;

        // With none stored (-1, no entry equals the current resolution) or an index past a shorter
        // list, the last entry is shown, as Apply clamps to it.
        int resolution = _userData.SelectedResolution;
        ResolutionSetting.CurrentIndex = 0 > resolution || resolution >= ResolutionsList.Length ? ResolutionsList.Length - 1 : resolution;
    }

    private void OnEnable()
    {
        // Selecting Apply is put off by one frame through the coroutine rather than done inside
        // OnEnable.
        StartCoroutine(SelectApplyButtonLater());
        SetSettings();

        Localize[] translations = GetComponentsInChildren<Localize>();

        // Forces every Localize child to refresh, so texts follow a language changed while the
        // popup was disabled.
        foreach (Localize translation in translations)
        {
            translation.OnLocalize(true);
        }
    }

    private IEnumerator SelectApplyButtonLater()
    {
        yield return null;
        ApplyButton.Select();
    }

    public void WatchVideoListener()
    {
        if (VideoListener != null)
            VideoListener();
    }

    public void CreditsButtonListener()
    {
        if (CreditsListener != null)
            CreditsListener();
    }

    /// <summary>
    /// Clears all four events, so none of their listeners are called afterwards.
    /// </summary>
    public void Destroy()
    {
        ApplyListener = null;
        CloseListener = null;
        CreditsListener = null;
        VideoListener = null;
    }

    public void ApplyButtonClicked()
    {
        _userData.IsFullScreenEnabled = FullscreenSetting.isOn;
        _userData.IsMusicOn = MusicSetting.isOn;
        _userData.IsSoundOn = SoundSetting.isOn;
        _userData.SelectedLanguage = LanguageSetting.CurrentIndex;
        _userData.SelectedResolution = ResolutionSetting.CurrentIndex;

        // Clamps an index past the list to the last entry, storing the clamped value too; for
        // example, 7 with 5 resolutions becomes 4.
        if (ResolutionSetting.CurrentIndex >= ResolutionsList.Length)
        {
            _userData.SelectedResolution = ResolutionSetting.CurrentIndex = ResolutionsList.Length - 1;
        }

        Screen.SetResolution
        (
            ResolutionsList[ResolutionSetting.CurrentIndex].width,
            ResolutionsList[ResolutionSetting.CurrentIndex].height,
            FullscreenSetting.isOn
        );

        if (ApplyListener != null)
            ApplyListener();
    }

    public void CloseButtonClicked()
    {
        if (CloseListener != null)
            CloseListener();
    }
}

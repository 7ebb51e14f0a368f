using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Cycles a text label through the Settings strings with left and right buttons, wrapping at both
/// ends.
/// </summary>
public class SettingController : MonoBehaviour
{
    public Button LeftButton;
    public Button RightButton;
    public Text Setting;

    private int _currentIndex;

    public int CurrentIndex
    {
        get => _currentIndex;
        // Setting the index also updates the label, so the value must lie within Settings, which
        // needs at least one entry.
        set
        {
            _currentIndex = value;
            Setting.text = Settings[_currentIndex];
        }
    }

    public string[] Settings;

    public void LeftButtonClicked()
    {
        // Adding Settings.Length before subtracting keeps the result non-negative: with 3 entries,
        // index 0 becomes (0 + 3 - 1) % 3 = 2.
        CurrentIndex = (CurrentIndex + Settings.Length - 1) % Settings.Length;
        Setting.text = Settings[CurrentIndex];
    }

    public void RightButtonClicked()
    {
        CurrentIndex = (CurrentIndex + 1) % Settings.Length;
        Setting.text = Settings[CurrentIndex];
    }
}

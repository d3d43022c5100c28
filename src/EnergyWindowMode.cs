using UnityEngine;

/// <summary>
/// Switches the player between borderless full screen at the monitor's size and a window. The
/// screen applies a change at the end of the frame, so IsChanging stays set from Toggle until the
/// screen reports the asked mode; the game defers its focus-loss pause on it.
/// </summary>
[DisallowMultipleComponent]
public sealed class EnergyWindowMode : MonoBehaviour
{
    const int WindowWidth = 1280, WindowHeight = 720;
    FullScreenMode requested;

    public bool IsChanging { get; private set; }
    public bool IsFullscreen { get { return Screen.fullScreenMode != FullScreenMode.Windowed; } }

    public void Toggle()
    {
        // A second press before the first change lands turns back from the asked mode, not from
        // the one still on screen.
        FullScreenMode current = IsChanging ? requested : Screen.fullScreenMode;
        requested = current == FullScreenMode.Windowed ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        if (requested == FullScreenMode.Windowed) Screen.SetResolution(WindowWidth, WindowHeight, FullScreenMode.Windowed);
        else Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, FullScreenMode.FullScreenWindow);
        IsChanging = true;
    }

    void Update()
    {
        if (IsChanging && Screen.fullScreenMode == requested) IsChanging = false;
    }
}

using System.IO;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void F11AndAltEnterSwitchTheScreenOncePerPressAndKeepTheShift()
    {
        EnergyIslandGame game = Island.Menu();
        // Enter starts the shift first, so the Alt+Enter below can be checked not to pause or
        // restart it.
        Island.Key(KeyCode.Return);
        Island.Key(KeyCode.F11);
        // Opening leaves the screen in FullScreenWindow, as the diagnostics test reads, so one F11
        // goes to a window 1280 wide.
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal(1280, Screen.width);
        // The label is checked after one frame so that the UI has redrawn for the new mode.
        Island.Frames(1);
        Assert.True(Island.Shows("全屏  F11"));
        // A held Alt+Enter repeats its key-down: the screen switches once and the shift is not
        // paused or restarted by the Enter.
        StandInPlayer.Queue(new Event { type = EventType.KeyDown, keyCode = KeyCode.Return, alt = true });
        // There are two key-downs and one key-up. If the repeat were handled, the mode would flip
        // twice and end windowed.
        StandInPlayer.Queue(new Event { type = EventType.KeyDown, keyCode = KeyCode.Return, alt = true });
        StandInPlayer.Queue(new Event { type = EventType.KeyUp, keyCode = KeyCode.Return, alt = true });
        // Two frames let the queued events run and the deferred mode change complete.
        Island.Frames(2);
        Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        Assert.Equal(1920, Screen.width);
        Assert.True(Island.Shows("窗口  F11"));
        Assert.Equal(EnergyShiftSimulation.Phase.Running, game.Simulation.State);
        Assert.True(game.Simulation.Elapsed > 0f);

        // From the host, an action typed right after F11 is clicked in the new layout.
        string work = Directory.CreateTempSubdirectory("energy-island-").FullName;
        // The script presses F11 and then clicks a learning action. The dumped screen must show
        // that action's text, which proves the click used the windowed layout.
        var (code, output) = CaptureTests.Host("", "wait 0.5\nkey F11\nclick learnWind\nwait 1\nscreen\n", work);
        Directory.Delete(work, true);
        Assert.Equal(0, code);
        Assert.Contains("02 主轴与轴承", output);
    }

    [Fact]
    public void TwoTogglesBeforeTheScreenChangesCancelOut()
    {
        EnergyIslandGame game = Island.Open().GetComponent<EnergyIslandGame>();
        // Both toggles are issued in the same frame, before any frame applies the first one.
        game.ToggleFullscreen();
        game.ToggleFullscreen();
        Island.Frames(2);
        Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        // IsChanging must be false, so no half-done change is left pending after the two toggles
        // cancel.
        Assert.False(game.GetComponent<EnergyWindowMode>().IsChanging);
    }

    [Fact]
    public void MuteSilencesTheCuesAndSurvivesARestartAndFSwitchesTheFrameRate()
    {
        EnergyIslandGame game = Island.Menu();
        TextWriter console = System.Console.Out;
        var heard = new StringWriter();
        // Sound cues appear as console lines, so the console is redirected to count them. The
        // finally block restores it even if a click throws.
        System.Console.SetOut(heard);
        try
        {
            Island.Click(game, "scenarioNext");
            Island.Key(KeyCode.M);
            Island.Click(game, "scenarioNext");
        }
        finally { System.Console.SetOut(console); }
        // Only the click before M may produce a cue. A second line would mean the mute did not
        // take.
        Assert.Equal("[sound] Action accepted" + System.Environment.NewLine, heard.ToString());
        Assert.True(game.Muted);
        Assert.True(Island.Shows("声音  关"));
        Object.Destroy(game.gameObject);
        // One frame is run so the destroy completes before a new game is created.
        StandInPlayer.RunFrame();
        game = Island.Create().GetComponent<EnergyIslandGame>();
        Assert.True(game.Muted);
        Island.Key(KeyCode.F);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(Island.Shows("30 FPS"));
        Island.Key(KeyCode.F);
        // A second F returns to 60, read from the world's field this time.
        Assert.Equal(60, game.World.targetFrameRate);
    }

    [Fact]
    public void TheQuitButtonEndsTheProgram()
    {
        EnergyIslandGame game = Island.Open().GetComponent<EnergyIslandGame>();
        Island.Click(game, "quit");
        Assert.True(StandInPlayer.HasQuit);
        // Quitting must end with exit code 0.
        Assert.Equal(0, StandInPlayer.ExitCode);
    }

    [Fact]
    public void WindowDiagnosticsReportTheScreenModeOnlyOffWindows()
    {
        Island.Open();
        EnergyWindowDiagnostics.Snapshot window = EnergyWindowDiagnostics.Read();
        // Here the diagnostics report as not available but still name the current mode.
        Assert.False(window.available);
        Assert.Equal("FullScreenWindow", window.mode);
    }
}

using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Makes the scene object as the example host does and drives it with frames and typed input.
/// </summary>
static class Island
{
    public static GameObject Open(bool game = true)
    {
        StandInPlayer.Reset(clearPrefs: true);
        return Create(game);
    }

    public static GameObject Create(bool game = true)
    {
        var island = new GameObject("Energy Island");
        island.AddComponent<EnergyIslandDemo>();
        if (game) island.AddComponent<EnergyIslandGame>();
        StandInPlayer.RunFrame();
        return island;
    }

    /// <summary>Leaves the learning mode for the game menu, as the header button does.</summary>
    public static EnergyIslandGame Menu()
    {
        EnergyIslandGame game = Open().GetComponent<EnergyIslandGame>();
        Click(game, "challenge");
        return game;
    }

    public static void Frames(int count) { for (int i = 0; i < count; i++) StandInPlayer.RunFrame(); }

    public static void Key(KeyCode key, bool alt = false)
    {
        StandInPlayer.Queue(new Event { type = EventType.KeyDown, keyCode = key, alt = alt });
        StandInPlayer.Queue(new Event { type = EventType.KeyUp, keyCode = key, alt = alt });
        StandInPlayer.RunFrame();
    }

    public static void Click(Vector2 at)
    {
        Mouse(EventType.MouseDown, at, Vector2.zero);
        Mouse(EventType.MouseUp, at, Vector2.zero);
        StandInPlayer.RunFrame();
    }

    public static void Click(EnergyIslandGame game, string action)
    {
        Vector2 at = game.GetComponent<EnergyShiftHUD>().GetActionCenter(action);
        Assert.True(at.x >= 0, action + " is not on screen");
        Click(at);
    }

    /// <summary>Clicks a label's centre, for the island's own buttons.</summary>
    public static void ClickLabel(string text) => Click(StandInPlayer.Labels.First(label => label.Text == text).Rect.center);

    public static void Drag(Vector2 from, Vector2 by)
    {
        Mouse(EventType.MouseDown, from, Vector2.zero);
        Mouse(EventType.MouseDrag, from + by, by);
        Mouse(EventType.MouseUp, from + by, Vector2.zero);
        StandInPlayer.RunFrame();
    }

    public static void Scroll(Vector2 at, float delta)
    {
        Mouse(EventType.ScrollWheel, at, new Vector2(0, delta));
        StandInPlayer.RunFrame();
    }

    /// <summary>Screen pixel (top-left origin) of a world point, as a mouse event takes it.</summary>
    public static Vector2 OnScreen(EnergyIslandDemo world, Vector3 point)
    {
        Vector3 screen = world.SceneCamera.WorldToScreenPoint(point);
        return new Vector2(screen.x, Screen.height - screen.y);
    }

    public static bool Shows(string text) => StandInPlayer.Labels.Any(label => label.Text.Contains(text));

    static void Mouse(EventType type, Vector2 at, Vector2 delta) => StandInPlayer.Queue(new Event { type = type, mousePosition = at, delta = delta, button = 0 });
}

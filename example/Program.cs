// The engine host's part: creates the scene object as the scene would, runs frames on the
// stand-in, and turns typed lines from standard input into input events (one frame after each).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

var island = new GameObject("Energy Island");
island.AddComponent<EnergyIslandDemo>();
if (!args.Contains("-demo")) island.AddComponent<EnergyIslandGame>();
StandInPlayer.RunFrame();

float Frame() => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
void Mouse(EventType type, Vector2 at, Vector2 delta) => StandInPlayer.Queue(new Event { type = type, mousePosition = at, delta = delta, button = 0 });

string line;
while (!StandInPlayer.HasQuit && (line = Console.ReadLine()) != null)
{
    string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (word.Length == 0) continue;
    float Number(int index) => float.Parse(word[index], CultureInfo.InvariantCulture);
    int width = Screen.width, height = Screen.height;
    switch (word[0])
    {
        case "key":
            var key = Enum.Parse<KeyCode>(word[1], true);
            bool alt = word.Length > 2 && word[2] == "alt";
            StandInPlayer.Queue(new Event { type = EventType.KeyDown, keyCode = key, alt = alt });
            StandInPlayer.Queue(new Event { type = EventType.KeyUp, keyCode = key, alt = alt });
            break;
        case "click":
            Vector2 at = word.Length > 2 ? new Vector2(Number(1), Number(2)) : island.GetComponent<EnergyShiftHUD>() is EnergyShiftHUD hud ? hud.GetActionCenter(word[1]) : new Vector2(-1, -1);
            if (at.x < 0) Console.WriteLine("no such action on screen: " + word[1]);
            Mouse(EventType.MouseDown, at, Vector2.zero);
            Mouse(EventType.MouseUp, at, Vector2.zero);
            break;
        case "drag":
            Vector2 from = new Vector2(Number(1), Number(2)), by = new Vector2(Number(3), Number(4));
            Mouse(EventType.MouseDown, from, Vector2.zero);
            Mouse(EventType.MouseDrag, from + by, by);
            Mouse(EventType.MouseUp, from + by, Vector2.zero);
            break;
        case "scroll":
            Mouse(EventType.ScrollWheel, new Vector2(Number(1), Number(2)), new Vector2(0, Number(3)));
            break;
        case "wait":
            for (float seconds = Frame(); seconds < Number(1) && !StandInPlayer.HasQuit; seconds += Frame()) StandInPlayer.RunFrame();
            break;
        case "focus":
            StandInPlayer.SetFocus(word[1] == "on");
            break;
        case "screen":
            foreach (var label in StandInPlayer.Labels.Where(label => label.Text.Length > 0).OrderBy(label => label.Rect.y).ThenBy(label => label.Rect.x))
                Console.WriteLine($"{label.Rect.x,6:0} {label.Rect.y,5:0} {label.Rect.width,4:0}x{label.Rect.height,-4:0} {label.Text.Replace("\n", " / ")}");
            break;
        case "shot":
            ScreenCapture.CaptureScreenshot(word[1]);
            break;
        default:
            Console.WriteLine("unknown command: " + line);
            break;
    }
    if (!StandInPlayer.HasQuit) StandInPlayer.RunFrame();
    // A frame that changed the screen is drawn again at the new size, as the player shows it.
    if (!StandInPlayer.HasQuit && (Screen.width != width || Screen.height != height)) StandInPlayer.RunFrame();
}
// At the end of its input the program runs on until it quits, for 60 s of game time at most.
for (float seconds = 0; !StandInPlayer.HasQuit && seconds < 60f; seconds += Frame()) StandInPlayer.RunFrame();
return StandInPlayer.ExitCode;

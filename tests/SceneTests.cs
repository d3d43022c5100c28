/*
 * Drives the island scene through input helpers and frame stepping, then checks the built
 * geometry, camera controls, equipment picking, rotor animation, view keys, pause and the
 * frame-rate toggle. Each test opens the scene itself. Island.Open and Island.Menu open it with
 * the game layer, and game: false opens the bare world. State is read back through CaptureState,
 * CurrentView and on-screen text checks. Several assertions depend on frame counts, since 30
 * frames are half a second, so changing the frame step or the camera easing moves those
 * thresholds.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void StartBuildsTheIslandAndOpensTheLearningMode()
    {
        GameObject island = Island.Open();
        // Single throws unless exactly one transform has this name, so the scene must hold exactly
        // one such root, and the part counts below are taken only beneath it.
        Transform root = island.GetComponentsInChildren<Transform>().Single(part => part.name == "ENERGY ISLAND / scene");
        Transform[] parts = root.GetComponentsInChildren<Transform>();
        Assert.Equal(3, parts.Count(part => part.name.StartsWith("WTG-")));
        Assert.Equal(48, parts.Count(part => part.name == "PV module"));
        Assert.Equal(4, parts.Count(part => part.name.StartsWith("BESS-")));
        // The true argument includes inactive renderers, and Assert.True uses UnityEngine.Object's
        // bool conversion, so every renderer needs a live shared material.
        Assert.All(island.GetComponentsInChildren<MeshRenderer>(true), renderer => Assert.True(renderer.sharedMaterial));
        Assert.True(island.GetComponent<EnergyIslandGame>().Learning.Active);
        Assert.True(Island.Shows("能源岛 · 虚拟电厂"));
        Assert.True(Island.Shows("实时功率平衡"));
    }

    [Fact]
    public void DragScrollAndROrbitTheCameraAndAClickPicksEquipment()
    {
        EnergyIslandGame game = Island.Menu();
        EnergyIslandDemo world = game.World;
        Transform camera = world.SceneCamera.transform;
        // The starting pose is kept so that R can later be checked to return within half a unit of
        // it.
        Vector3 overview = camera.position;
        // The drag and the scroll both start from this same screen point.
        Vector2 sea = new Vector2(1150f, 380f);
        Island.Drag(sea, new Vector2(240f, 60f));
        Island.Frames(90);
        // After 90 frames of easing, the drag must have moved the camera more than 20 units from
        // the overview.
        Assert.True(Vector3.Distance(overview, camera.position) > 20f);
        float distance = Vector3.Distance(camera.position, world.CaptureState().cameraFocus);
        Island.Scroll(sea, 6f);
        Island.Frames(90);
        // The scroll is measured against the distance taken after the drag settled, and it must
        // add at least 8 units.
        Assert.True(Vector3.Distance(camera.position, world.CaptureState().cameraFocus) > distance + 8f);
        Island.Key(KeyCode.R);
        // R gets 240 frames, more than the drag or the scroll, to ease all the way back.
        Island.Frames(240);
        Assert.True(Vector3.Distance(overview, camera.position) < .5f);

        // The game picks the station's view; the learning mode opens its inspection.
        Island.Click(Island.OnScreen(world, new Vector3(-8f, 21.08f, 23.16f)));
        // Before learning mode opens, this click only switches the view.
        Assert.Equal("Wind", world.CurrentView);
        Island.Click(game, "learn");
        Island.Frames(60);
        Island.Click(Island.OnScreen(world, new Vector3(19.98f, 1.65f, 8.6f)));
        // With learning mode open, a click on a different world point selects station index 1.
        Assert.Equal(1, game.Learning.SelectedStation);
        Assert.True(world.InspectionActive);
    }

    [Fact]
    public void RotorsTurnUnlessTheWindIsOffline()
    {
        EnergyIslandDemo world = Island.Open(game: false).GetComponent<EnergyIslandDemo>();
        float start = world.CaptureState().rotorDegrees;
        Island.Frames(30);
        // 21 + 2 x 8.6 m/s = 38.2 degrees a second, for half a second.
        Assert.Equal(19.1f, (world.CaptureState().rotorDegrees - start + 360f) % 360f, 0);
        world.ApplyGameState(0f, 0f, 4f, 70f, 0f, true);
        // After this state is applied, the angle must stay exactly equal over the next 30 frames,
        // not just within a degree.
        start = world.CaptureState().rotorDegrees;
        Island.Frames(30);
        Assert.Equal(start, world.CaptureState().rotorDegrees);
    }

    [Fact]
    public void TheIslandAloneHasItsPanelsViewKeysPauseAndFrameRate()
    {
        EnergyIslandDemo world = Island.Open(game: false).GetComponent<EnergyIslandDemo>();
        Assert.True(Island.Shows("ISLAND OVERVIEW"));
        Island.Key(KeyCode.Alpha2);
        Assert.Equal("Wind", world.CurrentView);
        Island.Key(KeyCode.Alpha4);
        Assert.Equal("Storage", world.CurrentView);
        Island.ClickLabel("03 Solar");
        Assert.Equal("Solar", world.CurrentView);
        Island.Key(KeyCode.R);
        Assert.Equal("Overview", world.CurrentView);
        Island.Frames(130);
        // 130 frames are just past two seconds at 30 frames per half second, so the clock reads
        // 00:02.
        Assert.True(Island.Shows("00:02"));
        Island.Key(KeyCode.Space);
        Assert.True(Island.Shows("SIMULATION PAUSED"));
        float paused = world.CaptureState().simulationSeconds;
        Island.Frames(130);
        // While paused, 130 more frames leave both the simulation time and the clock text
        // unchanged.
        Assert.Equal(paused, world.CaptureState().simulationSeconds);
        Assert.True(Island.Shows("00:02"));
        Island.Key(KeyCode.F);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(Island.Shows("Smooth: 30 FPS"));

        // The island alone has no HUD: the host says that a typed action is not on screen.
        string work = Directory.CreateTempSubdirectory("energy-island-").FullName;
        // The host runs with -demo and a one-line script that clicks an action, and it still exits
        // with code 0.
        var (code, output) = CaptureTests.Host("-demo", "click start\n", work);
        // The work folder is deleted before the asserts run, so a failed assert does not leave it
        // behind.
        Directory.Delete(work, true);
        Assert.Equal(0, code);
        Assert.Contains("no such action on screen: start", output);
    }
}

using System.Linq;
using UnityEngine;
using Xunit;

public class LearningTests
{
    [Fact]
    public void StationKeysExplodedViewAndPartsFillTheCounters()
    {
        EnergyIslandGame game = Island.Open().GetComponent<EnergyIslandGame>();
        EnergyLearningController learning = game.Learning;
        Island.Key(KeyCode.Alpha2);
        Assert.Equal(1, learning.SelectedStation);
        Assert.True(game.World.InspectionActive);
        Island.Key(KeyCode.E);
        Assert.True(learning.Exploded);
        // The second station has six parts. The counter's 18 parts are spread over the three
        // stations.
        Assert.Equal(6, game.World.InspectionPartCount);
        // Opening the exploded view selects part 0, which counts as seen.
        Assert.Equal(0, learning.SelectedPart);
        Island.Click(game, "part3");
        Assert.Equal(3, learning.SelectedPart);
        Assert.True(Island.Shows("04 / 背板"));
        // Once the parts have spread out their numbered markers can be clicked in the scene.
        Island.Frames(60);
        Island.Click(game, "worldPart5");
        Assert.Equal(5, learning.SelectedPart);
        // The third station is visited, then learnWind goes back to station 0. All three stations
        // are now seen, and parts 0, 3 and 5 give 3/18.
        Island.Key(KeyCode.Alpha3);
        Island.Click(game, "learnWind");
        Assert.Equal(0, learning.SelectedStation);
        Assert.False(learning.Exploded);
        // Only the starting weather has been seen, hence 1/4.
        Assert.True(Island.Shows("已看 3/3 设备 · 3/18 部件 · 1/4 天气"));
        Island.Key(KeyCode.R);
        Assert.Equal(-1, learning.SelectedStation);
        Assert.False(game.World.InspectionActive);
        Assert.Equal("Overview", game.World.CurrentView);
    }

    [Fact]
    public void ReopeningAStationRebuildsItsCachedPartsInPlace()
    {
        EnergyIslandGame game = Island.Open().GetComponent<EnergyIslandGame>();
        Island.Key(KeyCode.Alpha1);
        Island.Key(KeyCode.E);
        Island.Frames(60);
        // Part 2's spread-out position is kept, so the reopened model must put it back within
        // 0.01.
        Vector3 opened = game.World.InspectionPartWorldPoint(2);
        Island.Key(KeyCode.R);
        Island.Key(KeyCode.Alpha1);
        Assert.Equal(6, game.World.InspectionPartCount);
        Assert.Equal("齿轮箱", game.World.InspectionPartName(2));
        Island.Key(KeyCode.E);
        Island.Frames(60);
        Assert.True(Vector3.Distance(opened, game.World.InspectionPartWorldPoint(2)) < .01f);
        // The original turbine is hidden while its teaching model is shown, and back afterwards.
        Transform turbine = game.GetComponentsInChildren<Transform>().First(part => part.name.StartsWith("WTG-01"));
        Assert.All(turbine.GetComponentsInChildren<Renderer>(true), renderer => Assert.False(renderer.enabled));
        Island.Key(KeyCode.R);
        Assert.Contains(turbine.GetComponentsInChildren<Renderer>(true), renderer => renderer.enabled);
    }

    [Fact]
    public void WeatherStorageLoadAndResponseButtonsDriveTheLiveBalance()
    {
        EnergyIslandGame game = Island.Open().GetComponent<EnergyIslandGame>();
        EnergyLearningSimulation model = game.Learning.Model;
        Island.Click(game, "weather1");
        Assert.Equal(1, game.Learning.Weather);
        Island.Click(game, "storage1");
        Assert.True(model.BatteryMW < 0f);
        Assert.True(Island.Shows("电池充电 MW"));
        Island.Click(game, "load1");
        Island.Click(game, "demandResponse");
        // 12.75 MW matches a 15 MW load less the 15% cut shown below.
        Assert.Equal(12.75f, model.LoadMW, 3);
        Assert.True(Island.Shows("需求响应 开 · 减少 15% 负荷"));
        Island.Frames(60);
        // Within 60 frames the balance settles to under 0.001.
        Assert.True(Mathf.Abs(model.PowerBalanceError) < .001f);
        // The starting weather plus weather1 make 2/4.
        Assert.True(Island.Shows("已看 0/3 设备 · 0/18 部件 · 2/4 天气"));
        Island.Click(game, "challenge");
        Assert.False(game.Learning.Active);
        Assert.Equal(EnergyShiftSimulation.Phase.Menu, game.Simulation.State);
        Assert.True(Island.Shows("接管能源岛"));
    }

    [Fact]
    public void RainAndSnowBringParticlesAndCoverAndLeavingRestoresTheAtmosphere()
    {
        GameObject island = Island.Open();
        EnergyIslandGame game = island.GetComponent<EnergyIslandGame>();
        float clearDensity = RenderSettings.fogDensity;
        Island.Click(game, "weather2");
        Island.Frames(60);
        // Rain runs at its full 320 particles.
        Assert.Equal(320, game.World.WeatherParticleCount);
        Assert.NotEqual(clearDensity, RenderSettings.fogDensity);
        Island.Click(game, "weather3");
        Island.Frames(240);
        // After 240 frames of snow the count lies strictly between none and the full 320.
        Assert.InRange(game.World.WeatherParticleCount, 1, 319);
        MeshRenderer cover = island.GetComponentsInChildren<MeshRenderer>(true).Single(renderer => renderer.name == "Education snow cover");
        Assert.True(cover.enabled);
        // Leaving for the game clears the particles, hides the cover and restores the
        // clear-weather fog.
        Island.Click(game, "challenge");
        Assert.Equal(0, game.World.WeatherParticleCount);
        Assert.False(cover.enabled);
        Assert.Equal(clearDensity, RenderSettings.fogDensity);
    }
}

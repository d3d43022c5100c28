/*
 * Plays shifts through the game's keys and buttons, then checks the simulation state, the HUD text
 * and the saved best score. Running opens the menu and starts a shift with Enter. Action waits 12
 * frames before each key so the action rate limit never drops a press. Loops either step frames or
 * call Tick directly to jump ahead to a phase, fault or offer. A frame must follow a direct Tick
 * before any on-screen text is read. The waits rely on scenario timings, such as the solar trip in
 * scenario 1.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Phase = EnergyShiftSimulation.Phase;

public class ShiftTests
{
    static EnergyIslandGame Running()
    {
        EnergyIslandGame game = Island.Menu();
        Island.Key(KeyCode.Return);
        Assert.Equal(Phase.Running, game.Simulation.State);
        return game;
    }

    /// <summary>Action keys take one press every 0.18 s.</summary>
    static void Action(KeyCode key)
    {
        // At 60 frames a second, 12 frames are 0.2 s, just over the 0.18 s gap.
        Island.Frames(12);
        Island.Key(key);
    }

    [Fact]
    public void MenuCyclesScenariosPicksDifficultyAndEnterStarts()
    {
        EnergyIslandGame game = Island.Menu();
        Assert.Equal(Phase.Menu, game.Simulation.State);
        // The menu opens on seed 1's scenario.
        Assert.True(Island.Shows("本局情景 · " + EnergyShiftSimulation.ScenarioForSeed(1)));
        var seeds = new int[3];
        for (int i = 0; i < 3; i++) { Island.Click(game, "scenarioNext"); seeds[i] = game.SelectedSeed; }
        // Next moves the seed from 1 to 2 to 3 and then wraps back to 1.
        Assert.Equal(new[] { 2, 3, 1 }, seeds);
        // A fourth press leaves seed 2 selected for the start.
        Island.Click(game, "scenarioNext");
        Island.Click(game, "difficultyChallenge");
        Island.Click(game, "learn");
        Assert.True(game.Learning.Active);
        Island.Click(game, "challenge");
        // Opening learning mode in between does not reset the menu choices, and challenge is
        // difficulty index 1.
        Assert.Equal(1, game.GetComponent<EnergyShiftHUD>().SelectedDifficulty);
        Island.Key(KeyCode.Return);
        Assert.Equal(Phase.Running, game.Simulation.State);
        Assert.Equal(1, game.Simulation.Difficulty);
        Assert.Equal(2, game.Simulation.Seed);
        // The running header starts with seed 2's scenario name.
        Assert.True(Island.Shows(EnergyShiftSimulation.ScenarioForSeed(2) + "  /  "));
    }

    [Fact]
    public void AShiftIsWonOrLostTheResultShowsItsFiguresAndTheBestScoreIsKept()
    {
        EnergyIslandGame game = Running();
        EnergyShiftSimulation s = game.Simulation;
        float startLight = RenderSettings.fogColor.g;
        // Station 0 is selected and upgraded before the shift plays out.
        Action(KeyCode.Alpha1);
        Action(KeyCode.U);
        while (s.State == Phase.Running)
        {
            Island.Frames(1);
            for (int i = 0; i < 3; i++)
                if (s.Faulted[i] && s.RepairSeconds[i] <= 0f) { Action(KeyCode.Alpha1 + i); Action(KeyCode.E); }
        }
        Assert.Equal(Phase.Won, s.State);
        // Dusk falls over the last part of the shift.
        Assert.True(RenderSettings.fogColor.g < startLight - .1f);
        Assert.True(Island.Shows("你守住了这座岛。"));
        // Each star becomes the star sign plus three spaces, with the trailing spaces trimmed, so
        // 2 stars read as two stars with three spaces between them.
        Assert.True(Island.Shows(string.Concat(Enumerable.Repeat("★   ", s.Stars)).TrimEnd()));
        // The served share is served / (served + unserved) × 100 to one decimal, so 950 and 50
        // give 95.0%.
        Assert.True(Island.Shows((s.ServedEnergy / (s.ServedEnergy + s.UnservedEnergy) * 100).ToString("0.0") + "%"));
        Assert.True(Island.Shows("180 / 180 秒"));
        int best = s.Score;
        Assert.Equal(best, game.BestScore);
        // The best score is stored under this key, with 0 read back when it is absent.
        Assert.Equal(best, PlayerPrefs.GetInt("EnergyIsland.Game.Best.v2", 0));

        // The same scenario again, this time with nobody repairing the solar trip.
        Island.Key(KeyCode.Return);
        while (s.State == Phase.Running) Island.Frames(1);
        Assert.Equal(Phase.Lost, s.State);
        Assert.Equal(0, s.Stars);
        Assert.True(Island.Shows("这次，电网没能撑住。"));
        Assert.True(Island.Shows("☆   ☆   ☆"));
        Assert.True(s.Score < best);
        // A lower score leaves the kept best unchanged.
        Assert.Equal(best, game.BestScore);
        Island.Click(game, "menu");
        // N0 writes the best with group separators, so 12345 shows as 12,345 under an English
        // culture.
        Assert.True(Island.Shows("你的最佳记录  " + best.ToString("N0") + " 分"));
    }

    [Fact]
    public void StationsAreSelectedUpgradedRepairedAndTheBatteryModeSet()
    {
        EnergyIslandGame game = Running();
        EnergyShiftSimulation s = game.Simulation;
        Action(KeyCode.Alpha1);
        Assert.Equal(0, game.SelectedStation);
        Assert.Equal("Wind", game.World.CurrentView);
        // The wait before U is done separately so that credits can be read right before the press.
        Island.Frames(12);
        float credits = s.Credits;
        Island.Key(KeyCode.U);
        Assert.Equal(1, s.Level[0]);
        // The first level costs about 200, and the one-credit slack covers changes during that
        // frame.
        Assert.InRange(credits - s.Credits, 199f, 200f);
        Assert.True(Island.Shows("设备等级  Lv.1"));
        Action(KeyCode.B);
        Assert.Equal(EnergyShiftSimulation.StorageMode.Charge, s.Mode);
        Island.Click(game, "modeHold");
        Assert.Equal(EnergyShiftSimulation.StorageMode.Hold, s.Mode);
        Island.Click(game, "modeAuto");
        // Scenario 1 trips the solar inverter at 78 s.
        while (s.Elapsed < 77f) s.Tick(.1f);
        // The direct ticks skip to 77 s, and frames then carry the shift past 78 s.
        Island.Frames(1);
        while (!s.Faulted[1]) Island.Frames(1);
        Assert.True(Island.Shows("光伏跳闸！选中设备按 E 抢修"));
        Assert.Equal(0f, s.SolarPower);
        Action(KeyCode.E);
        // Pressing E while station 0 is still selected completes no repair.
        Assert.Equal(0, s.RepairsCompleted);
        Island.Click(game, "station1");
        Transform beacon = game.GetComponentsInChildren<Transform>().Single(part => part.name == "Station beacon 1");
        // The faulted beacon's scale is read as .30 to three places before the repair starts.
        Assert.Equal(.30f, beacon.localScale.x, 3);
        Action(KeyCode.E);
        Assert.True(s.RepairSeconds[1] > 0f);
        // A beacon under repair stops pulsing and glows faintly again.
        Island.Frames(1);
        Assert.Equal(.18f, beacon.localScale.x, 3);
        while (s.RepairSeconds[1] > 0f) Island.Frames(1);
        Assert.False(s.Faulted[1]);
        Assert.Equal(1, s.RepairsCompleted);
        Assert.True(s.SolarPower > 0f);
        Assert.True(Island.Shows("抢修完成 · 设备已恢复并网"));
    }

    [Fact]
    public void BurstAndDemandResponseRunTheirCourseAndWaitForTheirCooldowns()
    {
        EnergyIslandGame game = Running();
        EnergyShiftSimulation s = game.Simulation;
        float stored = s.BatteryPercent;
        Action(KeyCode.Q);
        // A burst lasts about 10 s, and its cooldown outlasts it.
        Assert.True(s.BurstSeconds > 9.9f && s.BurstCooldown > s.BurstSeconds);
        // The burst spends 14 to 16 percentage points of stored charge.
        Assert.InRange(stored - s.BatteryPercent, 14f, 16f);
        Action(KeyCode.Q);
        // A second Q during the cooldown is refused with a notice.
        Assert.Equal("调频不可用：检查储能故障、电量与冷却", game.ActionNotice);
        Island.Frames(12);
        float credits = s.Credits, demand = s.Demand;
        Island.Key(KeyCode.W);
        Assert.True(s.ResponseSeconds > 11.9f && s.ResponseCooldown > s.ResponseSeconds);
        Assert.InRange(credits - s.Credits, s.ResponseCost - 1f, s.ResponseCost);
        Island.Frames(1);
        // One frame later, demand has dropped by more than 10%.
        Assert.True(s.Demand < demand * .9f);
        Action(KeyCode.W);
        Assert.Equal("需求响应不可用：检查调度资金与冷却", game.ActionNotice);
        while (s.BurstSeconds > .5f) Island.Frames(1);
        // With under half a second left, the countdown label still shows 1 second.
        Assert.True(Island.Shows("调频生效  1 秒"));
        // Another 13 s outlasts both effects but not their cooldowns.
        Island.Frames(13 * 60);
        Assert.Equal(0f, s.BurstSeconds);
        Assert.Equal(0f, s.ResponseSeconds);
        Assert.True(s.BurstCooldown > 0f && s.ResponseCooldown > 0f);
        Assert.True(Island.Shows("冷却 "));
    }

    [Fact]
    public void ContractsAreDeliveredFailedAndDeclined()
    {
        EnergyIslandGame game = Running();
        EnergyShiftSimulation s = game.Simulation;
        while (!s.ContractAvailable && s.State == Phase.Running) s.Tick(.1f);
        // One frame redraws the HUD after the direct ticks.
        Island.Frames(1);
        Assert.True(Island.Shows("接单窗口"));
        float credits = s.Credits;
        Action(KeyCode.C);
        Assert.True(s.ContractActive);
        Assert.True(s.Demand > 0f);
        while (s.ContractActive && s.State == Phase.Running) Island.Frames(1);
        Island.Frames(1);
        Assert.Equal(1, s.ContractsCompleted);
        // Credits end up higher by more than the reward alone.
        Assert.True(s.Credits > credits + s.ContractReward);
        Assert.Equal("支援完成！资金与订单积分已到账", game.ActionNotice);

        // Charging at full power while the order runs starves the island until the order fails.
        while (!s.ContractAvailable && s.State == Phase.Running) s.Tick(.1f);
        Island.Frames(1);
        Island.Click(game, "contractAccept");
        Island.Click(game, "modeCharge");
        while (s.ContractActive && s.State == Phase.Running) Island.Frames(1);
        Island.Frames(1);
        // The count stays at 1, because the failed order is not counted.
        Assert.Equal(1, s.ContractsCompleted);
        Assert.StartsWith("支援订单失败", game.ActionNotice);

        // Auto mode is restored before the next offer is awaited.
        Island.Click(game, "modeAuto");
        while (!s.ContractAvailable && s.State == Phase.Running) s.Tick(.1f);
        credits = s.Credits;
        Island.Frames(1);
        Action(KeyCode.X);
        // X declines the offer, so neither an offer nor an order remains, and no credits are lost.
        Assert.False(s.ContractAvailable || s.ContractActive);
        Assert.True(s.Credits >= credits);
        Assert.True(Island.Shows(s.ContractTitle));
    }

    [Fact]
    public void PauseHelpFocusLossRestartNextRunAndMenu()
    {
        EnergyIslandGame game = Running();
        EnergyShiftSimulation s = game.Simulation;
        Island.Key(KeyCode.Space);
        Assert.Equal(Phase.Paused, s.State);
        Assert.True(Island.Shows("调度已暂停"));
        // A pause is not a shortfall of stored energy or funds.
        Assert.False(Island.Shows("电量不足") || Island.Shows("资金不足"));
        float elapsed = s.Elapsed;
        Island.Frames(30);
        Assert.Equal(elapsed, s.Elapsed);
        Island.Key(KeyCode.Space);
        Assert.Equal(Phase.Running, s.State);
        Island.Key(KeyCode.H);
        Assert.True(game.HelpOpen);
        // Opening help pauses the shift, and Escape closes help and resumes it.
        Assert.Equal(Phase.Paused, s.State);
        Assert.True(Island.Shows("调度手册 / 一分钟上手"));
        Island.Key(KeyCode.Escape);
        Assert.False(game.HelpOpen);
        Assert.Equal(Phase.Running, s.State);
        StandInPlayer.SetFocus(false);
        Island.Frames(1);
        // Losing focus pauses the shift within one frame, and Enter resumes it afterwards.
        Assert.Equal(Phase.Paused, s.State);
        StandInPlayer.SetFocus(true);
        Island.Key(KeyCode.Return);
        Assert.Equal(Phase.Running, s.State);
        Island.Key(KeyCode.Escape);
        Island.Click(game, "menu");
        Assert.Equal(Phase.Menu, s.State);

        Island.Key(KeyCode.Return);
        // A single 200 s tick passes the 180 s shift, and one frame lets the result screen draw.
        s.Tick(200f);
        Island.Frames(1);
        Island.Click(game, "nextRun");
        Assert.Equal(Phase.Running, s.State);
        // Next run moves on to seed 2 and starts again from zero.
        Assert.Equal(2, s.Seed);
        Assert.True(s.Elapsed < .1f);
        s.Tick(200f);
        Island.Frames(1);
        Island.Click(game, "restart");
        Assert.Equal(Phase.Running, s.State);
        // Restart replays the same seed 2.
        Assert.Equal(2, s.Seed);
    }
}

/*
 * Exercises EnergyShiftSimulation directly, without a scene. Shift starts a shift for a difficulty
 * and a seed, and Until ticks it in 0.1 s steps up to a time or until the shift stops running. The
 * tests check which actions are refused outside a running shift or without funds, charge or
 * health. They also check how repairs, offers and bursts change state over time, and that a seed
 * replays the same shift. The waits rely on seed 1's solar trip near 78 s and seed 3's battery
 * fault by 94 s.
 */
using Xunit;
using Phase = EnergyShiftSimulation.Phase;

public class SimulationTests
{
    static EnergyShiftSimulation Shift(int difficulty = 0, int seed = 1)
    {
        var shift = new EnergyShiftSimulation();
        shift.Start(difficulty, seed);
        return shift;
    }

    /// <summary>
    /// The loop stops when the shift leaves Running, so a loss cannot loop forever, and with 0.1 s
    /// steps it can overshoot the time by up to one step.
    /// </summary>
    static void Until(EnergyShiftSimulation shift, float seconds) { while (shift.State == Phase.Running && shift.Elapsed < seconds) shift.Tick(.1f); }

    [Fact]
    public void NothingMovesOrActsOutsideARunningShift()
    {
        var shift = new EnergyShiftSimulation();
        Assert.Equal(Phase.Ready, shift.State);
        // Ready and Menu are the same enum value.
        Assert.Equal(Phase.Menu, Phase.Ready);
        shift.Tick(5f);
        // A tick before Start does not advance time.
        Assert.Equal(0f, shift.Elapsed);
        Assert.False(shift.Upgrade(0) || shift.SetMode(EnergyShiftSimulation.StorageMode.Charge) || shift.DemandResponse());
        shift.Start(0, 1);
        shift.PauseToggle();
        // A paused shift also ignores ticks and refuses a burst.
        shift.Tick(5f);
        Assert.Equal(0f, shift.Elapsed);
        Assert.False(shift.BatteryBurst());
        shift.PauseToggle();
        // Station indexes outside 0..2 are refused, and 3 is one past the last.
        Assert.False(shift.Upgrade(-1) || shift.Repair(-1) || shift.Repair(3));
    }

    [Fact]
    public void UpgradesAreRefusedWithoutCreditsWhileFaultedAndAtTheTopLevel()
    {
        EnergyShiftSimulation shift = Shift();
        Assert.True(shift.Upgrade(0));
        // After the first upgrade, the credits no longer cover a second one.
        Assert.False(shift.Upgrade(1));
        Assert.Equal(1, shift.Level[0]);
        Until(shift, 78.1f);
        Assert.True(shift.Faulted[1] && shift.Credits >= shift.UpgradeCost(1));
        // By 78.1 s the funds suffice, yet a faulted station still cannot be upgraded.
        Assert.False(shift.Upgrade(1));
        Assert.True(shift.Repair(1));
        // A repair in progress cannot be started twice, and upgrading stays refused while it runs.
        Assert.False(shift.Repair(1));
        Assert.False(shift.Upgrade(1));
        // Upgrades are retried on each tick as credits build, until level 3 or the end of the
        // shift.
        while (shift.State == Phase.Running && shift.Level[0] < 3) { shift.Upgrade(0); shift.Tick(.1f); }
        Assert.Equal(3, shift.Level[0]);
        // At the top level the cost reads zero or less, and the upgrade is refused.
        Assert.True(shift.UpgradeCost(0) <= 0);
        Assert.False(shift.Upgrade(0));
    }

    [Fact]
    public void RepairsCostCreditsTakeTimeThenClearTheFault()
    {
        EnergyShiftSimulation shift = Shift();
        Assert.False(shift.Repair(1));
        Until(shift, 78.1f);
        float credits = shift.Credits;
        Assert.True(shift.Repair(1));
        // The repair cost is taken at once, compared to three places.
        Assert.Equal(credits - shift.RepairCost(1), shift.Credits, 3);
        shift.Tick(3f);
        // The fault is still on after 3 s and cleared by 6.1 s, so a repair takes between 3 and
        // 6.1 s.
        Assert.True(shift.Faulted[1]);
        Assert.Equal(0f, shift.SolarPower);
        shift.Tick(3.1f);
        Assert.False(shift.Faulted[1]);
        Assert.Equal(1, shift.RepairsCompleted);
    }

    [Fact]
    public void BurstNeedsStoredEnergyAndAHealthyBatteryAndResponseNeedsCredits()
    {
        EnergyShiftSimulation shift = Shift();
        Assert.True(shift.Upgrade(0));
        Assert.False(shift.CanRespond);
        Assert.False(shift.DemandResponse());
        shift.SetMode(EnergyShiftSimulation.StorageMode.Discharge);
        while (shift.CanBurst) shift.Tick(.1f);
        Assert.False(shift.BatteryBurst());
        Assert.Equal(0f, shift.BurstSeconds);

        // The burst raises the discharge limit only: charging stays at the battery's rating.
        EnergyShiftSimulation charging = Shift();
        charging.SetMode(EnergyShiftSimulation.StorageMode.Charge);
        charging.Tick(.1f);
        // The rated charging power is read after one tick in Charge mode.
        float rated = charging.BatteryPower;
        Assert.True(charging.BatteryBurst());
        charging.Tick(.1f);
        Assert.Equal(rated, charging.BatteryPower, 3);

        EnergyShiftSimulation stormy = Shift(0, 3);
        // In seed 3 the battery is faulted by 94.1 s, so it delivers zero and cannot burst.
        Until(stormy, 94.1f);
        Assert.True(stormy.Faulted[2]);
        Assert.Equal(0f, stormy.BatteryPower);
        Assert.False(stormy.BatteryBurst());
    }

    [Fact]
    public void AnUnansweredOfferLapsesAndCostsNothing()
    {
        EnergyShiftSimulation shift = Shift();
        while (!shift.ContractAvailable) shift.Tick(.1f);
        float credits = shift.Credits, reward = shift.ContractReward;
        // Time runs 0.2 s past the offer window with no acceptance.
        shift.Tick(shift.ContractOfferSeconds + .2f);
        Assert.False(shift.ContractAvailable || shift.ContractActive);
        Assert.False(shift.AcceptContract());
        // Credits end higher, the reward amount is unchanged and nothing is counted, so the lapse
        // cost nothing.
        Assert.True(shift.Credits > credits);
        Assert.Equal(0, shift.ContractsCompleted);
        Assert.Equal(reward, shift.ContractReward);
    }

    [Fact]
    public void TheSameSeedReplaysTheSameShiftAndTheChallengeIsHarder()
    {
        EnergyShiftSimulation first = Shift(0, 2), second = Shift(0, 2), challenge = Shift(1, 2);
        // Each shift gets one 200 s tick, longer than the 180 s shift.
        first.Tick(200f); second.Tick(200f); challenge.Tick(200f);
        Assert.Equal(first.State, second.State);
        Assert.Equal(first.Score, second.Score);
        Assert.Equal(first.Integrity, second.Integrity);
        Assert.Equal(Phase.Lost, challenge.State);
        // The challenge shift is lost at an earlier time than the normal one stops.
        Assert.True(challenge.Elapsed < first.Elapsed);
    }
}

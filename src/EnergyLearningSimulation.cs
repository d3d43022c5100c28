/*
 * Models a small grid of wind, solar, a battery and a grid connection, recomputing every flow on
 * each Tick. The setters clamp their input and call Tick with zero seconds, which refreshes the
 * power figures without changing stored energy. Tick derives renewable output from the weather
 * tables and picks a battery request from the storage mode. It then limits that request by rating
 * and state of charge, and the grid takes the remainder.
 */
using System;

public sealed class EnergyLearningSimulation
{
    public int Weather { get; private set; }
    public int StorageMode { get; private set; }
    public int LoadLevel { get; private set; }
    public bool DemandResponseEnabled { get; private set; }
    public float WindMW { get; private set; }
    public float SolarMW { get; private set; }
    public float RequestedLoadMW { get; private set; }
    public float LoadMW { get; private set; }
    public float BatteryMW { get; private set; }
    public float GridMW { get; private set; }
    /// <summary>
    /// The starting 4.96 MWh gives 62 percent.
    /// </summary>
    public float SocPercent => energyMWh / BatteryCapacityMWh * 100;
    public float EnergyMWh => energyMWh;
    public float WindSpeedMS => wind[Weather];
    public float IrradianceWM2 => irradiance[Weather];
    public float TemperatureC => temperature[Weather];
    public float SupplyMW => WindMW + SolarMW;
    /// <summary>
    /// Stays zero up to float rounding, because Tick sets GridMW as the remainder; positive
    /// BatteryMW and GridMW feed the load.
    /// </summary>
    public float PowerBalanceError => WindMW + SolarMW + BatteryMW + GridMW - LoadMW;
    public string DispatchExplanation { get; private set; }

    /// <summary>
    /// Indexed by Weather, which SetWeather clamps to 0..3.
    /// </summary>
    static readonly float[] wind = { 8.5f, 6.0f, 10.5f, 7.0f };
    static readonly float[] irradiance = { 920f, 240f, 150f, 340f };
    static readonly float[] temperature = { 24f, 16f, 12f, -4f };
    float energyMWh = 4.96f;

    public const float WindRatedMW = 12f;
    public const float SolarRatedMW = 8f;
    public const float BatteryCapacityMWh = 8f;
    public const float BatteryLimitMW = 4f;
    public const float ChargeEfficiency = 0.95f;
    public const float DischargeEfficiency = 0.95f;
    public const float TimeScale = 60f;
    public const float MinimumSoc = 0.10f;
    public const float MaximumSoc = 0.95f;

    public EnergyLearningSimulation() => Tick(0f);
    public void SetWeather(int value) { Weather = Clamp(value, 0, 3); Tick(0f); }
    public void SetStorageMode(int value) { StorageMode = Clamp(value, 0, 3); Tick(0f); }
    public void SetLoadLevel(int value) { LoadLevel = Clamp(value, 0, 1); Tick(0f); }
    public void ToggleDemandResponse() { DemandResponseEnabled = !DemandResponseEnabled; Tick(0f); }

    public void Tick(float realSeconds)
    {
        WindMW = WindRatedMW * WindFraction(WindSpeedMS);
        // For weather 0: 24 + 0.028 × 920 = 49.76 °C, so the temperature factor is 1 − 0.0035 ×
        // 24.76 ≈ 0.913.
        float cellTemperature = TemperatureC + 0.028f * IrradianceWM2;
        float temperatureFactor = Clamp(1f - 0.0035f * (cellTemperature - 25f), 0.65f, 1.12f);
        float weatherFactor = Weather == 3 ? 0.35f : 1f;
        SolarMW = SolarRatedMW * IrradianceWM2 / 1000f * temperatureFactor * weatherFactor * 0.97f;
        RequestedLoadMW = LoadLevel == 1 ? 15f : 9f;
        LoadMW = RequestedLoadMW * (DemandResponseEnabled ? 0.85f : 1f);
        float mismatch = LoadMW - SupplyMW;
        // Mode 0 follows the mismatch, mode 1 forces full charge (negative), mode 2 forces full
        // discharge, and any other value idles.
        float requestedBattery = StorageMode == 0 ? Clamp(mismatch, -BatteryLimitMW, BatteryLimitMW) :
            StorageMode == 1 ? -BatteryLimitMW : StorageMode == 2 ? BatteryLimitMW : 0;
        // One real second is one simulated minute; negative input is treated as zero.
        float hours = Math.Max(0f, realSeconds) * TimeScale / 3600f;
        float available = Math.Max(0f, energyMWh - BatteryCapacityMWh * MinimumSoc);
        float chargeCapacity = Math.Max(0f, BatteryCapacityMWh * MaximumSoc - energyMWh);
        // Caps discharge so that BatteryMW / efficiency × hours cannot exceed the energy above the
        // minimum; with zero hours only the rating applies while energy remains.
        float maxDischarge = available <= 1e-6f ? 0f : hours > 0f ?
            available * DischargeEfficiency / hours : BatteryLimitMW;
        float maxCharge = chargeCapacity <= 1e-6f ? 0f : hours > 0f ?
            chargeCapacity / (ChargeEfficiency * hours) : BatteryLimitMW;
        BatteryMW = Clamp(requestedBattery, -Math.Min(BatteryLimitMW, maxCharge), Math.Min(BatteryLimitMW, maxDischarge));
        if (BatteryMW >= 0f) energyMWh -= BatteryMW / DischargeEfficiency * hours;
        else energyMWh += (-BatteryMW) * ChargeEfficiency * hours;
        // Absorbs float overshoot so the charge stays within the minimum and maximum bounds.
        energyMWh = Clamp(energyMWh, BatteryCapacityMWh * MinimumSoc, BatteryCapacityMWh * MaximumSoc);
        GridMW = LoadMW - SupplyMW - BatteryMW;
        if (StorageMode == 3) DispatchExplanation = "储能待机保留电量；发用电差额由公共电网平衡。";
        else if (StorageMode == 1) DispatchExplanation = "主动充电：吸收富余绿电，不足部分从电网购入。";
        else if (StorageMode == 2) DispatchExplanation = "主动放电：减少购电；超出当前需求的部分上网。";
        else if (BatteryMW < -0.01f) DispatchExplanation = "绿电有富余，自动为电池充电；剩余电量上网。";
        else if (BatteryMW > 0.01f) DispatchExplanation = "绿电不足，储能自动补缺口；不足部分由电网补充。";
        else DispatchExplanation = mismatch > 0.01f ? "电池达到保留电量，剩余缺口由电网补充。" : "储能无需动作或已到上限，余量由电网平衡。";
    }

    /// <summary>
    /// The output fraction rises with the cube of speed between 3 and 12 m/s; at 8.5 m/s it is
    /// (614.125 − 27) / 1701 ≈ 0.345, giving about 4.1 MW.
    /// </summary>
    public static float WindFraction(float speed)
    {
        if (speed < 3f || speed >= 25f) return 0f;
        if (speed >= 12f) return 1f;
        return (speed * speed * speed - 3f * 3f * 3f) / (12f * 12f * 12f - 3f * 3f * 3f);
    }

    static int Clamp(int v, int min, int max) => Math.Max(min, Math.Min(max, v));
    static float Clamp(float v, float min, float max) => Math.Max(min, Math.Min(max, v));
}

using System;

/// <summary>
/// The 180-second dispatch shift behind EnergyIslandGame and EnergyShiftHUD. It has no UnityEngine
/// dependency and no random source, so the same seed and difficulty replay the same shift.
/// </summary>
public sealed class EnergyShiftSimulation
{
    /// <summary>
    /// Ready is the HUD's name for the menu, so both names share the value 0.
    /// </summary>
    public enum Phase { Menu, Running, Paused, Won, Lost, Ready = Menu }
    /// <summary>
    /// B cycles through these in declaration order.
    /// </summary>
    public enum StorageMode { Auto, Charge, Discharge, Hold }

    // One shift second is one grid minute, so the 180 s shift covers three hours and 1 MW held for
    // 60 s moves 1 MWh.
    const float ShiftSeconds = 180f, HoursPerSecond = 1f / 60f, MaxStep = 0.1f;
    const float StartCredits = 240f, IncomePerMWh = 30f, ScorePerMWh = 100f;
    const int ContractScorePerCredit = 3, MaxLevel = 3, UpgradeStep = 90;
    const float WindBaseMW = 10f, WindStepMW = 2.5f, SolarBaseMW = 7f, SolarStepMW = 2f;
    const float BatteryBaseMWh = 8f, BatteryStepMWh = 3f, BatteryBaseMW = 3f, BatteryStepMW = 1f;
    const float StartSoc = 0.55f, ChargeEfficiency = 0.92f;
    // A 2 MW gap costs 0.3 + 0.6·2 = 1.5% integrity per second on standard and 2.25% on challenge;
    // gaps within 0.1 MW count as balanced.
    const float ShortfallBand = 0.1f, DamageBase = 0.3f, DamagePerMW = 0.6f;
    const float ChallengeDamage = 1.5f, ChallengeLoad = 1.1f, ChallengeRepairCost = 1.3f;
    const float RepairTime = 6f, ChallengeRepairTime = 8f;
    const float MultiplierPerSecond = 0.02f, MultiplierCap = 2f;
    const float BurstCost = 1.2f, BurstMinimumMWh = 2.2f, BurstExtraMW = 3f, BurstTime = 10f, BurstCooldownTime = 30f;
    const int ResponsePrice = 90;
    const float ResponseCut = 0.15f, ResponseTime = 12f, ResponseCooldownTime = 35f;
    const float OfferWindow = 14f, StressBase = 0.12f, StressPerMW = 0.06f, StressRelief = 0.04f;
    static readonly int[] upgradeBase = { 200, 170, 190 };
    static readonly int[] repairBase = { 70, 60, 80 };
    static readonly string[] stationNames = { "海岸风电", "光伏阵列", "岛屿储能" };

    public Phase State { get; private set; }
    public StorageMode Mode { get; private set; }
    public string LastAction { get; private set; }
    public float Elapsed { get; private set; }
    public float Duration => ShiftSeconds;
    public int Difficulty { get; private set; }
    public int Seed { get; private set; }
    public string ScenarioName => scenario.Name;
    public string StageName => scenario.Stages[Math.Min(2, (int)(Elapsed / 60f))];
    public string EventTitle { get; private set; }
    public string EventDetail { get; private set; }
    public float WindPower { get; private set; }
    public float SolarPower { get; private set; }
    public float BatteryPercent => storedMWh / BatteryCapacity * 100f;
    /// <summary>
    /// Positive while discharging into the grid and negative while charging from it.
    /// </summary>
    public float BatteryPower { get; private set; }
    /// <summary>
    /// Power delivered to the island: wind plus solar plus the signed battery flow, so charging
    /// takes its share out of the supply.
    /// </summary>
    public float Supply => WindPower + SolarPower + BatteryPower;
    public float Demand { get; private set; }
    public float Balance => Supply - Demand;
    public bool[] Faulted { get; } = new bool[3];
    public float[] RepairSeconds { get; } = new float[3];
    public int[] Level { get; } = new int[3];
    public float Integrity { get; private set; }
    public float Credits { get; private set; }
    public int Score => (int)scoreTotal;
    public float ScoreMultiplier => Math.Min(MultiplierCap, 1f + StableSeconds * MultiplierPerSecond);
    public float StableSeconds { get; private set; }
    public float BestStableSeconds { get; private set; }
    public int Stars { get; private set; }
    public float ServedEnergy { get; private set; }
    public float UnservedEnergy { get; private set; }
    public int RepairsCompleted { get; private set; }
    public int ContractsCompleted { get; private set; }
    public bool ContractAvailable { get; private set; }
    public float ContractOfferSeconds { get; private set; }
    public bool ContractActive { get; private set; }
    public float ContractSeconds { get; private set; }
    public float ContractProgress => ContractActive && offer != null ? 1f - ContractSeconds / offer.Seconds : 0f;
    public float ContractStress { get; private set; }
    public string ContractTitle => offer?.Title ?? "";
    public string ContractDetail => offer == null ? "" : offer.Who + "\n额外负荷 " + offer.ExtraMW.ToString("0.0") + " MW · 持续 " + offer.Seconds.ToString("0") + " 秒";
    public int ContractReward => offer?.Reward ?? 0;
    public float BurstSeconds { get; private set; }
    public float BurstCooldown { get; private set; }
    public float BurstEnergyCost => BurstCost;
    public bool CanBurst => State == Phase.Running && !Faulted[2] && BurstCooldown <= 0f && storedMWh >= BurstMinimumMWh;
    public float ResponseSeconds { get; private set; }
    public float ResponseCooldown { get; private set; }
    public int ResponseCost => ResponsePrice;
    public bool CanRespond => State == Phase.Running && ResponseCooldown <= 0f && Credits >= ResponsePrice;
    public string BurstDescription => "消耗 " + BurstCost.ToString("0.0") + " MWh 储能电量，" + BurstTime.ToString("0") + " 秒内放电上限 +" + BurstExtraMW.ToString("0") +
        " MW；需存电 ≥" + BurstMinimumMWh.ToString("0.0") + " MWh，冷却 " + BurstCooldownTime.ToString("0") + " 秒。";
    public string ResponseDescription => "花费 ¥" + ResponsePrice + "，" + ResponseTime.ToString("0") + " 秒内基础负荷降低 " + (ResponseCut * 100f).ToString("0") +
        "%；冷却 " + ResponseCooldownTime.ToString("0") + " 秒，资金不足时不可用。";

    Scenario scenario;
    Offer offer;
    float storedMWh, scoreTotal;
    int nextRadio, nextOffer;

    public EnergyShiftSimulation() { Reset(0, 1); }

    /// <summary>
    /// Seeds 1, 2 and 3 name the three scenarios; any other value wraps, so 4 is scenario 1 again.
    /// </summary>
    public static string ScenarioForSeed(int seed) => scenarios[SeedIndex(seed)].Name;

    public void Start(int difficulty, int seed) { Reset(difficulty, seed); State = Phase.Running; }
    public void ToMenu() { Reset(Difficulty, Seed); }
    public void PauseToggle()
    {
        if (State == Phase.Running) State = Phase.Paused;
        else if (State == Phase.Paused) State = Phase.Running;
    }

    public void Tick(float dt)
    {
        // Long frames are cut into 0.1 s steps, and the last step stops exactly at 180 s, so
        // Elapsed never runs past Duration and a hitch cannot skip a scripted event.
        float remaining = Math.Max(0f, dt);
        while (State == Phase.Running && remaining > 1e-6f)
        {
            float step = Math.Min(Math.Min(remaining, MaxStep), ShiftSeconds - Elapsed);
            if (step <= 0f) break;
            remaining -= step;
            Step(step);
        }
    }

    public int RepairCost(int i) => i < 0 || i > 2 ? 0 : (int)(repairBase[i] * (Difficulty == 1 ? ChallengeRepairCost : 1f));
    /// <summary>
    /// Each level costs 90 more than the last, so wind costs 200, 290 and 380; 0 means top level.
    /// </summary>
    public int UpgradeCost(int i) => i < 0 || i > 2 || Level[i] >= MaxLevel ? 0 : upgradeBase[i] + UpgradeStep * Level[i];

    public bool Repair(int i)
    {
        if (State != Phase.Running || i < 0 || i > 2 || !Faulted[i] || RepairSeconds[i] > 0f || Credits < RepairCost(i)) return false;
        Credits -= RepairCost(i);
        RepairSeconds[i] = Difficulty == 1 ? ChallengeRepairTime : RepairTime;
        LastAction = stationNames[i] + "抢修开始 · 花费 ¥" + RepairCost(i) + "，约 " + RepairSeconds[i].ToString("0") + " 秒后恢复";
        return true;
    }

    public bool Upgrade(int i)
    {
        if (State != Phase.Running || i < 0 || i > 2 || Faulted[i] || RepairSeconds[i] > 0f) return false;
        int cost = UpgradeCost(i);
        if (cost <= 0 || Credits < cost) return false;
        Credits -= cost;
        Level[i]++;
        string gain = i == 0 ? "装机 " + WindCapacity.ToString("0.0") + " MW" : i == 1 ? "装机 " + SolarCapacity.ToString("0.0") + " MW" :
            BatteryLimit.ToString("0") + " MW / " + BatteryCapacity.ToString("0") + " MWh";
        LastAction = stationNames[i] + "升至 Lv." + Level[i] + " · " + gain + " · 花费 ¥" + cost;
        return true;
    }

    public bool SetMode(StorageMode m)
    {
        if (State != Phase.Running || m < StorageMode.Auto || m > StorageMode.Hold) return false;
        Mode = m;
        LastAction = m == StorageMode.Auto ? "储能：自动 · 缺电时放电，富余时充电" : m == StorageMode.Charge ? "储能：充电 · 满功率充电，会占用部分供电" :
            m == StorageMode.Discharge ? "储能：放电 · 满功率放电，多余电力弃用" : "储能：待机 · 保留电量，不充不放";
        return true;
    }

    public bool AcceptContract()
    {
        if (State != Phase.Running || !ContractAvailable) return false;
        ContractAvailable = false; ContractActive = true;
        ContractSeconds = offer.Seconds; ContractStress = 0f;
        LastAction = "已接单：" + offer.Title + " · 额外 " + offer.ExtraMW.ToString("0.0") + " MW，持续 " + offer.Seconds.ToString("0") + " 秒";
        return true;
    }

    public bool DeclineContract()
    {
        if (State != Phase.Running || !ContractAvailable) return false;
        ContractAvailable = false; ContractOfferSeconds = 0f;
        LastAction = "已拒绝订单：" + offer.Title + " · 无惩罚";
        return true;
    }

    public bool BatteryBurst()
    {
        if (!CanBurst) return false;
        storedMWh -= BurstCost;
        BurstSeconds = BurstTime; BurstCooldown = BurstCooldownTime;
        LastAction = "紧急调频启动 · 耗 " + BurstCost.ToString("0.0") + " MWh，" + BurstTime.ToString("0") + " 秒内放电上限 +" + BurstExtraMW.ToString("0") + " MW";
        return true;
    }

    public bool DemandResponse()
    {
        if (!CanRespond) return false;
        Credits -= ResponsePrice;
        ResponseSeconds = ResponseTime; ResponseCooldown = ResponseCooldownTime;
        LastAction = "需求响应启动 · 花费 ¥" + ResponsePrice + "，" + ResponseTime.ToString("0") + " 秒内基础负荷降低 " + (ResponseCut * 100f).ToString("0") + "%";
        return true;
    }

    float WindCapacity => WindBaseMW + WindStepMW * Level[0];
    float SolarCapacity => SolarBaseMW + SolarStepMW * Level[1];
    float BatteryCapacity => BatteryBaseMWh + BatteryStepMWh * Level[2];
    float BatteryLimit => BatteryBaseMW + BatteryStepMW * Level[2];

    void Reset(int difficulty, int seed)
    {
        Difficulty = Math.Max(0, Math.Min(1, difficulty));
        scenario = scenarios[SeedIndex(seed)];
        Seed = SeedIndex(seed) + 1;
        State = Phase.Menu; Mode = StorageMode.Auto;
        Elapsed = 0f; Integrity = 100f; Credits = StartCredits; scoreTotal = 0f; Stars = 0;
        StableSeconds = BestStableSeconds = ServedEnergy = UnservedEnergy = 0f;
        RepairsCompleted = ContractsCompleted = nextRadio = nextOffer = 0;
        Array.Clear(Faulted, 0, 3); Array.Clear(RepairSeconds, 0, 3); Array.Clear(Level, 0, 3);
        storedMWh = BatteryBaseMWh * StartSoc;
        offer = null; ContractAvailable = ContractActive = false;
        ContractOfferSeconds = ContractSeconds = ContractStress = 0f;
        BurstSeconds = BurstCooldown = ResponseSeconds = ResponseCooldown = 0f;
        LastAction = "接管能源岛 · " + scenario.Name;
        // The opening radio call fires at 0 s, and a zero-length dispatch fills every output
        // without moving energy, credits or score.
        FireEvents();
        Dispatch(0f);
    }

    void Step(float dt)
    {
        Elapsed += dt;
        FireEvents();
        for (int i = 0; i < 3; i++)
        {
            if (RepairSeconds[i] <= 0f) continue;
            RepairSeconds[i] = Math.Max(0f, RepairSeconds[i] - dt);
            if (RepairSeconds[i] <= 0f) { Faulted[i] = false; RepairsCompleted++; }
        }
        BurstSeconds = Math.Max(0f, BurstSeconds - dt); BurstCooldown = Math.Max(0f, BurstCooldown - dt);
        ResponseSeconds = Math.Max(0f, ResponseSeconds - dt); ResponseCooldown = Math.Max(0f, ResponseCooldown - dt);
        if (ContractAvailable && (ContractOfferSeconds -= dt) <= 0f) { ContractAvailable = false; ContractOfferSeconds = 0f; }
        Dispatch(dt);
        float shortfall = Math.Max(0f, -Balance);
        bool stable = shortfall <= ShortfallBand;
        if (!stable) Integrity -= (DamageBase + DamagePerMW * shortfall) * (Difficulty == 1 ? ChallengeDamage : 1f) * dt;
        // The multiplier is read before the streak grows, so the energy of this step earns the
        // rate the player had already reached. A shortfall resets the streak to 0 and ×1.00.
        float served = Math.Min(Supply, Demand) * dt * HoursPerSecond;
        ServedEnergy += served; UnservedEnergy += shortfall * dt * HoursPerSecond;
        Credits += served * IncomePerMWh;
        scoreTotal += served * ScorePerMWh * ScoreMultiplier;
        StableSeconds = stable ? StableSeconds + dt : 0f;
        BestStableSeconds = Math.Max(BestStableSeconds, StableSeconds);
        UpdateContract(dt, shortfall);
        if (Integrity <= 0f) { Integrity = 0f; Stars = 0; State = Phase.Lost; LastAction = "电网完整度归零，全岛停电"; }
        else if (Elapsed >= ShiftSeconds - 1e-4f) { Elapsed = ShiftSeconds; Stars = Grade(); State = Phase.Won; LastAction = "主网重连成功，班次完成"; }
    }

    void FireEvents()
    {
        while (nextRadio < scenario.Radio.Length && scenario.Radio[nextRadio].Time <= Elapsed)
        {
            Radio radio = scenario.Radio[nextRadio++];
            // Challenge-only calls add an extra fault that the standard shift never sees.
            if (radio.ChallengeOnly && Difficulty == 0) continue;
            EventTitle = radio.Title; EventDetail = radio.Detail;
            if (radio.Fault >= 0 && RepairSeconds[radio.Fault] <= 0f) Faulted[radio.Fault] = true;
        }
        while (nextOffer < scenario.Offers.Length && scenario.Offers[nextOffer].Time <= Elapsed)
        {
            Offer next = scenario.Offers[nextOffer++];
            // An offer that comes while another contract is open or running is simply missed.
            if (ContractAvailable || ContractActive) continue;
            offer = next; ContractAvailable = true; ContractOfferSeconds = OfferWindow;
        }
    }

    void Dispatch(float dt)
    {
        float t = Elapsed, phase = Seed * 1.7f;
        // A small fixed ripple keeps the wind alive; for seed 1 at 30 s it is 1 + 0.05·sin(22.7)
        // + 0.03·sin(72.4) ≈ 0.96 of the scenario curve.
        float ripple = 1f + 0.05f * (float)Math.Sin(t * 0.7f + phase) + 0.03f * (float)Math.Sin(t * 2.3f + phase * 2f);
        WindPower = Faulted[0] ? 0f : WindCapacity * Math.Max(0f, Sample(scenario.Wind, t) * ripple);
        SolarPower = Faulted[1] ? 0f : SolarCapacity * Sample(scenario.Sun, t);
        float baseLoad = Sample(scenario.Load, t) * (Difficulty == 1 ? ChallengeLoad : 1f) * (ResponseSeconds > 0f ? 1f - ResponseCut : 1f);
        Demand = baseLoad + (ContractActive ? offer.ExtraMW : 0f);
        float net = WindPower + SolarPower - Demand;
        float limit = BatteryLimit + (BurstSeconds > 0f ? BurstExtraMW : 0f);
        float hours = dt * HoursPerSecond;
        // With a real step the rate is also capped by what is stored or free, so one step cannot
        // overdraw or overfill; Tick(0) only applies the power limit.
        float maxOut = hours > 0f ? Math.Min(limit, storedMWh / hours) : limit;
        float maxIn = hours > 0f ? Math.Min(BatteryLimit, (BatteryCapacity - storedMWh) / (ChargeEfficiency * hours)) : BatteryLimit;
        maxIn = Math.Max(0f, Math.Min(maxIn, WindPower + SolarPower));
        // While the burst runs, a shortfall is covered whatever the mode, so Q never burns energy
        // for nothing in Hold or Charge.
        StorageMode mode = BurstSeconds > 0f && net < 0f ? StorageMode.Auto : Mode;
        float power = mode == StorageMode.Auto ? (net < 0f ? Math.Min(-net, maxOut) : -Math.Min(net, maxIn)) :
            mode == StorageMode.Charge ? -maxIn : mode == StorageMode.Discharge ? maxOut : 0f;
        BatteryPower = Faulted[2] ? 0f : power;
        storedMWh -= BatteryPower >= 0f ? BatteryPower * hours : BatteryPower * ChargeEfficiency * hours;
        storedMWh = Math.Max(0f, Math.Min(BatteryCapacity, storedMWh));
    }

    void UpdateContract(float dt, float shortfall)
    {
        if (!ContractActive) return;
        ContractSeconds = Math.Max(0f, ContractSeconds - dt);
        // Stress fills at 0.12/s plus 0.06/s per missing MW, so a 2 MW gap fails the order in
        // about 4 s; steady supply bleeds it back at 0.04/s.
        ContractStress = shortfall > ShortfallBand ? Math.Min(1f, ContractStress + (StressBase + StressPerMW * shortfall) * dt) :
            Math.Max(0f, ContractStress - StressRelief * dt);
        if (ContractStress >= 1f)
        {
            ContractActive = false;
            LastAction = "支援订单失败：" + offer.Title + " 缺供压力满格，订单取消";
        }
        else if (ContractSeconds <= 0f)
        {
            ContractActive = false; ContractsCompleted++;
            Credits += offer.Reward; scoreTotal += offer.Reward * ContractScorePerCredit;
            LastAction = "支援完成：" + offer.Title + " · +¥" + offer.Reward + "，+" + offer.Reward * ContractScorePerCredit + " 分";
        }
    }

    /// <summary>
    /// Three stars need 80% integrity and 97% of demand served, two need 50% and 90%; any win earns
    /// at least one.
    /// </summary>
    int Grade()
    {
        float need = ServedEnergy + UnservedEnergy;
        float share = need > 0f ? ServedEnergy / need : 1f;
        return Integrity >= 80f && share >= 0.97f ? 3 : Integrity >= 50f && share >= 0.9f ? 2 : 1;
    }

    static int SeedIndex(int seed) => ((seed - 1) % 3 + 3) % 3;

    /// <summary>
    /// Curves hold one value every 10 s from 0 to 180 s (19 values) and are read linearly between
    /// them; at 25 s the value is halfway between entries 2 and 3.
    /// </summary>
    static float Sample(float[] curve, float t)
    {
        float x = Math.Max(0f, Math.Min(curve.Length - 1, t / 10f));
        int i = Math.Min(curve.Length - 2, (int)x);
        return curve[i] + (curve[i + 1] - curve[i]) * (x - i);
    }

    sealed class Radio
    {
        public readonly float Time; public readonly int Fault; public readonly bool ChallengeOnly; public readonly string Title, Detail;
        public Radio(float time, string title, string detail, int fault = -1, bool challengeOnly = false)
        { Time = time; Title = title; Detail = detail; Fault = fault; ChallengeOnly = challengeOnly; }
    }

    sealed class Offer
    {
        public readonly float Time, ExtraMW, Seconds; public readonly int Reward; public readonly string Title, Who;
        public Offer(float time, string title, string who, float extraMW, float seconds, int reward)
        { Time = time; Title = title; Who = who; ExtraMW = extraMW; Seconds = seconds; Reward = reward; }
    }

    sealed class Scenario
    {
        public string Name; public string[] Stages; public float[] Wind, Sun, Load; public Radio[] Radio; public Offer[] Offers;
    }

    // Wind and sun are fractions of installed capacity, load is in MW. Every shift runs from the
    // afternoon into dusk, so the sun always fades in the last stage.
    static readonly Scenario[] scenarios =
    {
        new Scenario
        {
            Name = "晴朗海风", Stages = new[] { "午后海风", "晚高峰爬坡", "日落时分" },
            Wind = new[] { .55f, .57f, .60f, .62f, .64f, .70f, .80f, .76f, .66f, .60f, .58f, .58f, .60f, .64f, .68f, .72f, .74f, .74f, .72f },
            Sun = new[] { .90f, .91f, .92f, .91f, .90f, .88f, .85f, .82f, .78f, .73f, .68f, .62f, .55f, .47f, .38f, .28f, .18f, .10f, .04f },
            Load = new[] { 10.0f, 10.1f, 10.2f, 10.4f, 10.6f, 10.8f, 11.0f, 11.2f, 11.4f, 11.6f, 11.8f, 12.0f, 12.2f, 12.4f, 12.4f, 12.2f, 11.9f, 11.6f, 11.2f },
            Radio = new[]
            {
                new Radio(0f, "晴朗海风 · 接管电网", "海风平稳、日照充足。\n趁富余给储能充电，为傍晚留电量。"),
                new Radio(48f, "阵风预警", "阵风将抬高风电出力，随后回落。\n可趁机升级或充电。"),
                new Radio(78f, "光伏逆变器跳闸", "光伏阵列停机。\n选中光伏按 E 抢修，越快越好。", 1),
                new Radio(102f, "风机变桨故障", "一台风机紧急停机，风电归零。\n请立即抢修。", 0, true),
                new Radio(118f, "日落临近", "光伏快速减弱，晚高峰负荷上升。\n留意储能电量。"),
                new Radio(155f, "主网即将重连", "调度中心正在合闸。\n再坚持最后一段。"),
            },
            Offers = new[]
            {
                new Offer(24f, "渔港冷库保供", "渔获入库，冷库临时加开机组。", 1.5f, 30f, 160),
                new Offer(70f, "海水淡化厂增产", "淡化厂抢在日落前加开一条线。", 2.0f, 25f, 200),
                new Offer(126f, "医院备用机组检修", "医院检修备用机组，需要岛网代供。", 1.5f, 30f, 240),
            },
        },
        new Scenario
        {
            Name = "台风外围", Stages = new[] { "云层压境", "狂风切出", "风眼过后" },
            Wind = new[] { .72f, .75f, .78f, .80f, .84f, .88f, .92f, .90f, .50f, .15f, .35f, .55f, .70f, .76f, .78f, .76f, .74f, .72f, .70f },
            Sun = new[] { .52f, .50f, .48f, .45f, .42f, .40f, .36f, .34f, .36f, .38f, .34f, .30f, .26f, .22f, .18f, .14f, .10f, .06f, .03f },
            Load = new[] { 9.0f, 9.1f, 9.2f, 9.4f, 9.6f, 9.8f, 10.0f, 10.2f, 10.4f, 10.5f, 10.6f, 10.8f, 11.0f, 11.2f, 11.2f, 11.0f, 10.8f, 10.6f, 10.4f },
            Radio = new[]
            {
                new Radio(0f, "台风外围 · 接管电网", "风大云厚，光伏偏弱。\n风电强劲时多给储能充电。"),
                new Radio(58f, "大风切出预警", "约 75 秒起风速超限，\n风机将顺桨停机约半分钟。"),
                new Radio(76f, "风机顺桨停机", "风电大幅回落，储能自动补缺。\n吃紧时按 Q 调频或 W 响应。"),
                new Radio(106f, "风速回落", "风机陆续恢复发电。\n抓紧给储能补电。"),
                new Radio(128f, "储能舱进水告警", "储能停运，无法充放电。\n选中储能按 E 抢修。", 2),
                new Radio(140f, "光伏支架受损", "光伏阵列停机。\n选中光伏按 E 抢修。", 1, true),
                new Radio(156f, "风眼过后", "风况稳定，主网即将重连。\n守住最后半分钟。"),
            },
            Offers = new[]
            {
                new Offer(20f, "避风港岸电", "渔船进港避风，需要岸电。", 1.5f, 30f, 160),
                new Offer(84f, "抽水泵站排涝", "低洼区排涝，泵站需要紧急供电。", 2.0f, 25f, 260),
                new Offer(124f, "通信基站保电", "台风过境后基站恢复通信。", 1.5f, 30f, 220),
            },
        },
        new Scenario
        {
            Name = "无风酷暑", Stages = new[] { "烈日当空", "空调负荷攀升", "无风黄昏" },
            Wind = new[] { .30f, .28f, .26f, .25f, .24f, .24f, .25f, .27f, .30f, .34f, .38f, .44f, .52f, .60f, .66f, .70f, .72f, .72f, .70f },
            Sun = new[] { 1.0f, 1.0f, 1.0f, .99f, .98f, .96f, .94f, .91f, .88f, .84f, .79f, .73f, .66f, .57f, .46f, .34f, .22f, .12f, .05f },
            Load = new[] { 8.8f, 9.0f, 9.3f, 9.6f, 9.9f, 10.2f, 10.5f, 10.8f, 11.1f, 11.4f, 11.7f, 11.9f, 12.0f, 12.0f, 11.8f, 11.5f, 11.2f, 10.9f, 10.6f },
            Radio = new[]
            {
                new Radio(0f, "无风酷暑 · 接管电网", "几乎无风，全靠日照。\n午后多充电，黄昏负荷最高。"),
                new Radio(40f, "风机偏航卡死", "风电停机，选中风电按 E 抢修。", 0, true),
                new Radio(58f, "高温负荷预警", "空调负荷持续攀升。\n有余量时考虑升级光伏或储能。"),
                new Radio(94f, "储能过温保护", "储能停运，无法充放电。\n选中储能按 E 抢修。", 2),
                new Radio(120f, "晚风渐起", "日照减弱，海面起风。\n风电出力回升。"),
                new Radio(155f, "主网即将重连", "调度中心正在合闸。\n再坚持最后一段。"),
            },
            Offers = new[]
            {
                new Offer(26f, "制冰厂加班", "酷暑订单激增，制冰厂加开机组。", 1.5f, 30f, 160),
                new Offer(72f, "纳凉中心开放", "社区纳凉中心加开空调。", 1.5f, 30f, 200),
                new Offer(128f, "夜市照明", "黄昏夜市提前开灯。", 1.0f, 30f, 200),
            },
        },
    };
}

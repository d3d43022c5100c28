/*
 * Drives an EnergyShiftSimulation each frame and applies its state to the EnergyIslandDemo scene
 * on the same GameObject, adding sound cues, timed notices, station beacons and a repair drone.
 * Awake wires up the window-mode, HUD and learning components, generates the tones and builds the
 * feedback geometry. Update ticks the simulation, pushes its values to the world, then compares
 * counters and flags with last frame's snapshot to raise notices and sounds on changes. Public
 * actions and the two IMGUI input handlers route player commands into the simulation and report
 * results through ActionResult. Best score and mute persist through PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Game-state bridge. It deliberately applies simulation meanings to the existing 3D scene instead of
/// replacing it: no second scene, no separate menu framework and no text-only reinterpretation.
/// </summary>
[DefaultExecutionOrder(100)]
public sealed class EnergyIslandGame : MonoBehaviour
{
    public EnergyShiftSimulation Simulation { get; private set; }
    public EnergyIslandDemo World { get; private set; }
    public EnergyLearningController Learning { get; private set; }
    public bool HelpOpen { get; private set; }
    public bool Muted { get; private set; }
    /// <summary>
    /// False whenever the window-mode component is missing, because of the Unity object-to-bool
    /// check.
    /// </summary>
    public bool IsFullscreen { get { return windowMode && windowMode.IsFullscreen; } }
    public int BestScore { get; private set; }
    /// <summary>
    /// Starts at 1; NextScenario keeps it cycling through 1, 2 and 3.
    /// </summary>
    public int SelectedSeed { get; private set; } = 1;
    public string ActionNotice { get; private set; }
    public float ActionNoticeSeconds { get; private set; }
    public bool ActionSucceeded { get; private set; }
    public string SelectedScenarioName { get { return EnergyShiftSimulation.ScenarioForSeed(SelectedSeed); } }
    /// <summary>
    /// Maps the world's current view to a station index (0, 1 or 2) shared by Faulted, sites,
    /// markers and signals. Overview or any other view gives -1, which Repair and Upgrade answer
    /// with a "select a station first" message.
    /// </summary>
    public int SelectedStation
    {
        get
        {
            if (World.CurrentView == "Wind") return 0;
            if (World.CurrentView == "Solar") return 1;
            return World.CurrentView == "Storage" ? 2 : -1;
        }
    }

    /// <summary>
    /// Per-station anchor positions, used only to place the repair drone; the beacons use their own
    /// positions in CreateFeedbackGeometry.
    /// </summary>
    readonly Vector3[] sites = { new Vector3(-19f, 1f, 18f), new Vector3(20f, 1f, 4f), new Vector3(-23f, 1f, -18f) };
    EnergyWindowMode windowMode;
    readonly Transform[] markers = new Transform[3];
    readonly Material[] signals = new Material[3];
    /// <summary>
    /// Last frame's fault flags, so a trip is announced once, on its rising edge.
    /// </summary>
    readonly bool[] previousFaults = new bool[3];
    /// <summary>
    /// Material instances created here are not owned by any asset, so they are kept for OnDestroy
    /// to free.
    /// </summary>
    readonly List<Material> ownedMaterials = new List<Material>();
    /// <summary>
    /// Order matters: Sound(n) indexes this list in the order Awake adds the clips.
    /// </summary>
    readonly List<AudioClip> tones = new List<AudioClip>();
    AudioSource speaker;
    Transform repairCraft;
    /// <summary>
    /// The previous* fields are last frame's snapshot, used by Update to detect transitions.
    /// </summary>
    EnergyShiftSimulation.Phase previousState;
    bool resumeAfterHelp, fullscreenKeyHeld;
    /// <summary>
    /// warningClock throttles the low-integrity alarm; visualClock drives beacon and drone
    /// animation; actionKeyTime is the earliest unscaled time at which another action key is
    /// accepted.
    /// </summary>
    float warningClock, visualClock, actionKeyTime;
    int savedDifficulty, previousRepairs, previousContracts;
    bool previousContractActive;
    string previousStage;
    const string BestKey = "EnergyIsland.Game.Best.v2", SoundKey = "EnergyIsland.Game.Mute.v1";

    /// <summary>
    /// Must run before Update, which relies on World, Simulation, the tones and the feedback
    /// geometry created here.
    /// </summary>
    void Awake()
    {
        windowMode = GetComponent<EnergyWindowMode>();
        // Adds the window-mode component when the scene lacks one, so the fullscreen calls have a
        // target.
        if (!windowMode)
        {
            windowMode = gameObject.AddComponent<EnergyWindowMode>();
        }
        World = GetComponent<EnergyIslandDemo>();
        // Sets the demo's externalControls flag and clears showInterface.
        World.externalControls = true;
        World.showInterface = false;
        Simulation = new EnergyShiftSimulation();
        BestScore = PlayerPrefs.GetInt(BestKey, 0);
        Muted = PlayerPrefs.GetInt(SoundKey, 0) == 1;
        speaker = gameObject.AddComponent<AudioSource>();
        speaker.playOnAwake = false; speaker.spatialBlend = 0; speaker.volume = 0.24f;
        tones.Add(Tone("Action accepted", 620, 960, 0.12f)); tones.Add(Tone("Action unavailable", 170, 120, 0.17f));
        tones.Add(Tone("Grid warning", 880, 440, 0.32f)); tones.Add(Tone("Shift completed", 440, 1040, 0.90f));
        tones.Add(Tone("Grid offline", 330, 75, 0.80f)); tones.Add(Tone("Reserve dispatched", 300, 1400, 0.35f));
        tones.Add(Tone("Support delivered", 620, 1250, 0.5f));
        // Builds the markers, signals and repairCraft that UpdateFeedbackGeometry writes to every
        // frame.
        CreateFeedbackGeometry();
        gameObject.AddComponent<EnergyShiftHUD>();
        Learning = gameObject.AddComponent<EnergyLearningController>();
        // Command-line switches attach the capture components only for those runs.
        if (Array.IndexOf(Environment.GetCommandLineArgs(), "-gameSmokeTest") >= 0)
            gameObject.AddComponent<EnergyGameSmokeCapture>();
        if (Array.IndexOf(Environment.GetCommandLineArgs(), "-learningSmokeTest") >= 0)
            gameObject.AddComponent<EnergyLearningSmokeCapture>();
    }

    void Update()
    {
        if (Simulation == null || !World) return;
        // While the learning controller is active, the simulation is not ticked and none of the
        // feedback below runs.
        if (Learning && Learning.Active) return;
        // Unscaled time ignores Time.timeScale; the 0.25 s cap means a 1 s hitch advances the
        // simulation by only 0.25 s.
        float dt = Mathf.Min(Time.unscaledDeltaTime, 0.25f);
        Simulation.Tick(dt);
        // Notices count down only in Running or Menu, so a message stays visible while paused or
        // after the run ends.
        if (Simulation.State == EnergyShiftSimulation.Phase.Running || Simulation.State == EnergyShiftSimulation.Phase.Menu)
            ActionNoticeSeconds = Mathf.Max(0f, ActionNoticeSeconds - dt);
        EnergyShiftSimulation.Phase state = Simulation.State;
        World.SetPaused(state == EnergyShiftSimulation.Phase.Paused || state == EnergyShiftSimulation.Phase.Won ||
            state == EnergyShiftSimulation.Phase.Lost);
        bool gameplay = state != EnergyShiftSimulation.Phase.Menu;
        // In Menu the world gets progress 0 and fixed display values instead of simulation
        // readings; only station 0's fault flag is passed here.
        World.ApplyGameState(gameplay ? Simulation.Elapsed / Simulation.Duration : 0f,
            gameplay ? Simulation.WindPower : 7.86f,
            gameplay ? Simulation.SolarPower : 4.24f,
            gameplay ? Simulation.BatteryPercent : 72f,
            gameplay ? Simulation.BatteryPower : 0f, gameplay && Simulation.Faulted[0]);
        // Integrity is multiplied by 0.01, so 75 is passed as 0.75.
        World.ApplyDispatchFeedback(Simulation.Integrity * 0.01f, Simulation.BurstSeconds > 0,
            Simulation.ResponseSeconds > 0, Simulation.ContractActive);
        if (state == EnergyShiftSimulation.Phase.Running || state == EnergyShiftSimulation.Phase.Menu) visualClock += dt;
        UpdateFeedbackGeometry(gameplay);

        // A station notice and warning tone play only when a fault changes from false to true.
        for (int index = 0; index < 3; index++)
        {
            // Notice overwrites the previous message, so when several events fire in one frame,
            // the last one checked below is the one shown.
            if (Simulation.Faulted[index] && !previousFaults[index]) { Sound(2); Notice((index == 0 ? "风电" : index == 1 ? "光伏" : "储能") + "跳闸！选中设备按 E 抢修", false, 4f); }
            previousFaults[index] = Simulation.Faulted[index];
        }
        // Counters are compared with the snapshot, so two repairs finishing in the same frame
        // produce a single notice.
        if (Simulation.RepairsCompleted > previousRepairs) { Sound(6); Notice("抢修完成 · 设备已恢复并网", true, 3.2f); }
        // A contract that stops being active while Running without the completed count rising
        // shows the simulation's LastAction as a failure.
        if (Simulation.ContractsCompleted > previousContracts) { Sound(6); Notice("支援完成！资金与订单积分已到账", true, 4f); }
        else if (previousContractActive && !Simulation.ContractActive && state == EnergyShiftSimulation.Phase.Running)
            Notice(Simulation.LastAction, false, 4f);
        // The Elapsed > 1 s guard, together with StartGame setting previousStage, keeps a fresh
        // run from announcing its first stage.
        if (previousStage != Simulation.StageName && state == EnergyShiftSimulation.Phase.Running && Simulation.Elapsed > 1f)
            Notice("进入 " + Simulation.StageName + " · 留意出力与需求变化", true, 4f);
        // The snapshot is taken after every comparison, so each change is reported exactly once.
        previousRepairs = Simulation.RepairsCompleted;
        previousContracts = Simulation.ContractsCompleted;
        previousContractActive = Simulation.ContractActive;
        previousStage = Simulation.StageName;

        if (state != previousState)
        {
            // On entering Won or Lost, help is closed, the result tone plays (3 for a win, 4 for a
            // loss), and a higher score is saved immediately.
            if (state == EnergyShiftSimulation.Phase.Won || state == EnergyShiftSimulation.Phase.Lost)
            {
                HelpOpen = false;
                Sound(state == EnergyShiftSimulation.Phase.Won ? 3 : 4);
                if (Simulation.Score > BestScore) { BestScore = Simulation.Score; PlayerPrefs.SetInt(BestKey, BestScore); PlayerPrefs.Save(); }
            }
            previousState = state;
        }
        // The clock keeps running down in every state, so the first low-integrity frame alarms at
        // once; after that it repeats at most every 5 s.
        warningClock -= dt;
        if (state == EnergyShiftSimulation.Phase.Running && Simulation.Integrity < 28f && warningClock <= 0f) { warningClock = 5f; Sound(2); }
    }

    /// <summary>
    /// Leaves the learning mode first, then resets the edge-detection snapshot so the previous
    /// run's faults or counters can't suppress or fake notices.
    /// </summary>
    public void StartGame(int difficulty)
    {
        if (Learning && Learning.Active) Learning.ExitToGameMenu();
        // Any difficulty outside 0 to 1 is clamped, for example 5 becomes 1.
        savedDifficulty = Mathf.Clamp(difficulty, 0, 1);
        Simulation.Start(savedDifficulty, SelectedSeed);
        HelpOpen = false;
        resumeAfterHelp = false;
        Array.Clear(previousFaults, 0, previousFaults.Length);
        previousRepairs = previousContracts = 0;
        previousContractActive = false;
        previousStage = Simulation.StageName;
        World.SetView("Overview");
        Notice("先升级设施，再决定是否接取支援订单", true, 5f);
        Sound(0);
    }
    /// <summary>
    /// Only one notice exists at a time; each call replaces the text, colour flag and remaining
    /// seconds.
    /// </summary>
    void Notice(string message, bool success, float seconds = 3.2f)
    {
        ActionNotice = message;
        ActionSucceeded = success;
        ActionNoticeSeconds = seconds;
    }
    /// <summary>
    /// On success it shows the simulation's own LastAction and plays the given tone (0 by default);
    /// on failure it shows the fallback text and plays tone 1.
    /// </summary>
    void ActionResult(bool success, string unavailable = "当前无法执行，请检查资金、设备状态或冷却。", int sound = 0)
    {
        Notice(success ? Simulation.LastAction : unavailable, success);
        Sound(success ? sound : 1);
    }
    public void Repair(int station)
    {
        // Simulation.Repair still receives -1 when no station is selected; only the failure text
        // depends on that case.
        ActionResult(Simulation.Repair(station), station < 0 ? "先按 1 / 2 / 3 选择要抢修的设备" : "设备正常、正在抢修或资金不足");
    }
    public void Upgrade(int station)
    {
        ActionResult(Simulation.Upgrade(station), station < 0 ? "先按 1 / 2 / 3 选择要升级的设备" : "升级不可用：检查资金、故障或等级上限");
    }
    public void SetBattery(EnergyShiftSimulation.StorageMode mode) { ActionResult(Simulation.SetMode(mode)); }
    public void AcceptContract() { ActionResult(Simulation.AcceptContract(), "目前没有可接取的支援订单"); }
    public void DeclineContract() { ActionResult(Simulation.DeclineContract(), "目前没有待处理的支援订单"); }
    /// <summary>
    /// Tone 5 marks a successful reserve action.
    /// </summary>
    public void BatteryBurst() { ActionResult(Simulation.BatteryBurst(), "调频不可用：检查储能故障、电量与冷却", 5); }
    public void DemandResponse() { ActionResult(Simulation.DemandResponse(), "需求响应不可用：检查调度资金与冷却", 5); }
    public void NextScenario()
    {
        // Ignored during a run, so the scenario can change only from Menu, Won or Lost.
        if (Simulation.State == EnergyShiftSimulation.Phase.Running || Simulation.State == EnergyShiftSimulation.Phase.Paused) return;
        // Cycles 1 → 2 → 3 → 1, for example 3 % 3 + 1 = 1.
        SelectedSeed = SelectedSeed % 3 + 1; Sound(0);
    }
    /// <summary>
    /// When NextScenario is ignored (Running or Paused), this restarts the same scenario.
    /// </summary>
    public void NextRun() { NextScenario(); StartGame(savedDifficulty); }
    public void SelectStation(int station)
    {
        if (Learning && Learning.Active) { Learning.SelectStation(station); return; }
        // 2 maps to Storage and 1 to Solar; any other index, including out-of-range ones, falls
        // back to Wind.
        World.SetView(station == 2 ? "Storage" : station == 1 ? "Solar" : "Wind");
        Sound(0);
    }
    public void ViewOverview()
    {
        if (Learning && Learning.Active) { Learning.Overview(); return; }
        World.SetView("Overview");
    }
    public void TogglePause()
    {
        // With help open, pausing closes help instead, which may resume the run through
        // ToggleHelp.
        if (HelpOpen) { ToggleHelp(); return; }
        Simulation.PauseToggle(); Sound(0);
    }
    public void ToggleHelp()
    {
        if (!HelpOpen)
        {
            // Help pauses only a Running game and remembers doing so; on close, it resumes only if
            // the game is still Paused, so a win, loss or menu change meanwhile is left alone.
            resumeAfterHelp = Simulation.State == EnergyShiftSimulation.Phase.Running;
            if (resumeAfterHelp) Simulation.PauseToggle();
            HelpOpen = true;
        }
        else
        {
            HelpOpen = false;
            if (resumeAfterHelp && Simulation.State == EnergyShiftSimulation.Phase.Paused) Simulation.PauseToggle();
            resumeAfterHelp = false;
        }
        Sound(0);
    }
    public void Restart() { StartGame(savedDifficulty); }
    public void ToMenu()
    {
        // Clears the notice timer and help state so nothing from the run carries into the menu.
        Simulation.ToMenu(); HelpOpen = false; resumeAfterHelp = false; ActionNoticeSeconds = 0;
        previousContractActive = false;
        World.SetView("Overview");
    }
    /// <summary>
    /// Any target of 30 or less switches to 60; anything higher switches to 30.
    /// </summary>
    public void ToggleQuality() { World.SetFrameRate(World.targetFrameRate <= 30 ? 60 : 30); Sound(0); }
    public void ToggleSound()
    {
        Muted = !Muted; PlayerPrefs.SetInt(SoundKey, Muted ? 1 : 0); PlayerPrefs.Save();
        // Muting cuts off any playing one-shots; unmuting plays a confirmation tone.
        if (Muted) speaker.Stop(); else Sound(0);
    }
    public void QuitGame() { Application.Quit(); }
    public void ToggleFullscreen() { if (windowMode) windowMode.Toggle(); }

    /// <summary>
    /// F11 or Alt+Enter toggles fullscreen once per press. fullscreenKeyHeld ignores key repeats
    /// until the key is released, and while it is set, plain Enter presses are consumed so they
    /// don't start, restart or resume the game.
    /// </summary>
    public void HandleDisplayInput(Event current)
    {
        if (current == null) return;
        if (current.type == EventType.KeyUp && (current.keyCode == KeyCode.F11 || current.keyCode == KeyCode.Return || current.keyCode == KeyCode.KeypadEnter))
            fullscreenKeyHeld = false;
        if (current.type != EventType.KeyDown) return;
        KeyCode key = current.keyCode;
        if (key == KeyCode.F11 ||
            ((key == KeyCode.Return || key == KeyCode.KeypadEnter) && current.alt))
        {
            if (!fullscreenKeyHeld) ToggleFullscreen();
            // Event.Use marks the event as used, so later handlers no longer see it as KeyDown.
            fullscreenKeyHeld = true; current.Use(); return;
        }
        if (fullscreenKeyHeld && (key == KeyCode.Return || key == KeyCode.KeypadEnter)) current.Use();
    }

    /// <summary>
    /// With help open, only H and Escape act on keys. Enter depends on the phase, Space and Escape
    /// toggle pause, 0/R and 1–3 work only in Menu or Running, and action keys work only while
    /// Running. Every event, not only keys, is then forwarded to the scene.
    /// </summary>
    public void HandleInput(Event current, Vector2 screenMouse, Vector2 screenDelta, float scale, bool blocked)
    {
        if (current == null) return;
        if (current.type == EventType.KeyDown)
        {
            KeyCode key = current.keyCode; bool handled = true;
            if (key == KeyCode.H || (HelpOpen && key == KeyCode.Escape)) ToggleHelp();
            else if (HelpOpen) handled = false;
            else if (key == KeyCode.F) ToggleQuality();
            else if (key == KeyCode.M) ToggleSound();
            else if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
            {
                if (Simulation.State == EnergyShiftSimulation.Phase.Menu) StartGame(GetComponent<EnergyShiftHUD>().SelectedDifficulty);
                else if (Simulation.State == EnergyShiftSimulation.Phase.Won || Simulation.State == EnergyShiftSimulation.Phase.Lost)
                    Restart();
                else if (Simulation.State == EnergyShiftSimulation.Phase.Paused) TogglePause();
            }
            else if (key == KeyCode.Space || key == KeyCode.Escape) TogglePause();
            else if ((Simulation.State == EnergyShiftSimulation.Phase.Menu || Simulation.State == EnergyShiftSimulation.Phase.Running) && (key == KeyCode.Alpha0 || key == KeyCode.R)) ViewOverview();
            else if ((Simulation.State == EnergyShiftSimulation.Phase.Menu || Simulation.State == EnergyShiftSimulation.Phase.Running) && key >= KeyCode.Alpha1 && key <= KeyCode.Alpha3) SelectStation(key - KeyCode.Alpha1);
            else if (Simulation.State == EnergyShiftSimulation.Phase.Running && Time.unscaledTime >= actionKeyTime)
            {
                // Action keys are throttled to one per 0.18 s, and the timer is set only when a
                // key was actually handled.
                if (key == KeyCode.E) Repair(SelectedStation);
                else if (key == KeyCode.U) Upgrade(SelectedStation);
                else if (key == KeyCode.B) SetBattery((EnergyShiftSimulation.StorageMode)(((int)Simulation.Mode + 1) % 4));
                else if (key == KeyCode.Q) BatteryBurst();
                else if (key == KeyCode.W) DemandResponse();
                else if (key == KeyCode.C) AcceptContract();
                else if (key == KeyCode.X) DeclineContract();
                else handled = false;
                if (handled) actionKeyTime = Time.unscaledTime + 0.18f;
            }
            else handled = false;
            if (handled) current.Use();
        }
        // Scene input is blocked while help is open, paused, or after the run has ended, as well
        // as when the caller says so.
        bool suspended = HelpOpen || Simulation.State == EnergyShiftSimulation.Phase.Paused
            || Simulation.State == EnergyShiftSimulation.Phase.Won || Simulation.State == EnergyShiftSimulation.Phase.Lost;
        World.HandleGameSceneInput(current, screenMouse, screenDelta, scale, blocked || suspended);
    }

    void OnApplicationFocus(bool focused)
    {
        // A focus loss caused by a display-mode change keeps the held-key flag, so the toggling
        // key's repeats stay suppressed.
        if (!focused && (!windowMode || !windowMode.IsChanging)) fullscreenKeyHeld = false;
        // During a display change the pause decision is deferred until the change settles;
        // otherwise losing focus pauses a Running game. Regaining focus never resumes.
        if (!focused && windowMode && windowMode.IsChanging)
        {
            StartCoroutine(PauseAfterDisplayChange());
            return;
        }
        if (!focused && Simulation != null && Simulation.State == EnergyShiftSimulation.Phase.Running)
            Simulation.PauseToggle();
    }

    /// <summary>
    /// Waits frame by frame until the window-mode change ends, then pauses only if the application
    /// is still unfocused.
    /// </summary>
    IEnumerator PauseAfterDisplayChange()
    {
        while (windowMode && windowMode.IsChanging) yield return null;
        if (!Application.isFocused && Simulation != null && Simulation.State == EnergyShiftSimulation.Phase.Running)
            Simulation.PauseToggle();
    }

    /// <summary>Restrained PBR signal accents for the feedback geometry.</summary>
    Material SignalMaterial(string label, Color color)
    {
        // Copies the EnergyLit resource material and records the copy in ownedMaterials, so colour
        // changes never touch the shared asset.
        Material material = new Material(Resources.Load<Material>("EnergyLit"));
        material.name = label; material.SetColor("_BaseColor", color); material.EnableKeyword("_EMISSION");
        material.SetColor("_EmissionColor", color * 0.8f); ownedMaterials.Add(material); return material;
    }

    Transform Shape(string label, PrimitiveType type, Vector3 scale, Material material, Transform parent)
    {
        GameObject part = GameObject.CreatePrimitive(type); part.name = label; part.transform.SetParent(parent, false);
        part.transform.localScale = scale;
        // Removing the collider keeps these decorative shapes out of physics and raycasts; Destroy
        // takes effect at the end of the frame.
        UnityEngine.Object.Destroy(part.GetComponent<Collider>());
        MeshRenderer renderer = part.GetComponent<MeshRenderer>();
        // Uses sharedMaterial, so later SetColor calls on the signal material recolour the marker
        // directly.
        renderer.sharedMaterial = material; renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        return part.transform;
    }

    void CreateFeedbackGeometry()
    {
        Transform root = new GameObject("Game feedback / flow and maintenance").transform; root.SetParent(transform, false);
        for (int index = 0; index < 3; index++)
        {
            signals[index] = SignalMaterial("Station status " + index, new Color(0.15f, 0.85f, 0.72f));
            markers[index] = Shape("Station beacon " + index, PrimitiveType.Sphere, Vector3.one * 0.22f, signals[index], root);
            // Beacon positions are fixed per station index and are independent of the sites array.
            markers[index].position = new[] { new Vector3(-25f, 21.93f, 12.5f), new Vector3(8.8f, 1.4f, -4f), new Vector3(-27.7f, 3.52f, -21.5f) }[index];
        }
        Material drone = SignalMaterial("Maintenance drone safety yellow", new Color(0.46f, 0.49f, 0.47f));
        repairCraft = new GameObject("Automatic maintenance drone").transform; repairCraft.SetParent(root, false);
        Shape("Drone fuselage", PrimitiveType.Cube, new Vector3(1.4f, 0.4f, 1.0f), drone, repairCraft);
        // Rotors go to the four corners: index 0 at (-1, -0.8), 1 at (1, -0.8), 2 at (-1, 0.8), 3
        // at (1, 0.8).
        for (int index = 0; index < 4; index++)
            Shape("Repair drone rotor", PrimitiveType.Cylinder, new Vector3(1.2f, 0.04f, 1.2f), drone, repairCraft).localPosition =
                new Vector3(index % 2 == 0 ? -1f : 1f, 0.1f, index < 2 ? -0.8f : 0.8f);
        // Hidden until some station is being repaired.
        repairCraft.gameObject.SetActive(false);
    }

    void UpdateFeedbackGeometry(bool active)
    {
        int repair = -1;
        for (int index = 0; index < 3; index++)
        {
            // A station under repair is not shown as faulted; repairing takes colour precedence.
            // When inactive (Menu), every beacon is teal and small.
            bool fault = active && Simulation.Faulted[index] && Simulation.RepairSeconds[index] <= 0;
            bool repairing = active && Simulation.RepairSeconds[index] > 0;
            // The drone follows the first repairing station in index order.
            if (repairing && repair < 0) repair = index;
            Color color = repairing ? new Color(1f, 0.72f, 0.24f) : fault ? new Color(1f, 0.16f, 0.14f) : new Color(0.18f, 0.9f, 0.75f);
            signals[index].SetColor("_BaseColor", color);
            // Faulted beacons pulse their emission between 0.15 and 0.55 (0.35 ± 0.2); others glow
            // at a steady 0.08.
            signals[index].SetColor("_EmissionColor", color * (fault ? 0.35f + 0.2f * Mathf.Sin(visualClock * 3) : 0.08f));
            markers[index].localScale = Vector3.one * (fault ? 0.30f : 0.18f);
        }
        repairCraft.gameObject.SetActive(repair >= 0);
        if (repair >= 0)
        {
            // Station 0's drone target is 21 m above its site, the others 6 m.
            Vector3 target = sites[repair] + Vector3.up * (repair == 0 ? 21f : 6f);
            // Moves 8% of the remaining distance each frame with a 0.3 m bob, so its speed depends
            // on the frame rate.
            repairCraft.position = Vector3.Lerp(repairCraft.position, target + Vector3.up * Mathf.Sin(visualClock * 2) * 0.3f, 0.08f);
            repairCraft.rotation = Quaternion.Euler(0, visualClock * 20, 0);
        }
    }

    /// <summary>Programmatic, royalty-free cues: no copied samples and no fetched asset dependency.</summary>
    AudioClip Tone(string label, float from, float to, float duration)
    {
        // Mono at 22050 Hz; a 0.12 s cue gives ceil(2646) = 2646 samples.
        int rate = 22050; float[] samples = new float[Mathf.CeilToInt(rate * duration)]; float phase = 0;
        for (int index = 0; index < samples.Length; index++)
        {
            float position = index / (float)samples.Length;
            // Frequency sweeps linearly from `from` to `to`; accumulating phase keeps the waveform
            // continuous through the sweep.
            phase += 2 * Mathf.PI * Mathf.Lerp(from, to, position) / rate;
            // Attack reaches full level at 4% of the clip (0.04 × 25 = 1), then decays as (1 -
            // p)^1.5 to zero at the end.
            float envelope = Mathf.Min(1f, position * 25f) * Mathf.Pow(1f - position, 1.5f);
            // A second harmonic at 0.2 adds timbre; peak amplitude stays within 1.2 × 0.4 = 0.48.
            samples[index] = (Mathf.Sin(phase) + 0.2f * Mathf.Sin(phase * 2)) * envelope * 0.4f;
        }
        AudioClip clip = AudioClip.Create(label, samples.Length, 1, rate, false); clip.SetData(samples, 0); return clip;
    }

    /// <summary>
    /// Silent when muted, when the speaker is missing, or for any index outside the tone list.
    /// </summary>
    void Sound(int index) { if (!Muted && speaker && index >= 0 && index < tones.Count) speaker.PlayOneShot(tones[index]); }
    void OnDestroy()
    {
        // Generated clips and material copies are not part of the scene hierarchy, so they are
        // destroyed explicitly.
        foreach (AudioClip clip in tones) if (clip) Destroy(clip);
        foreach (Material material in ownedMaterials) if (material) Destroy(material);
    }
}

/*
 * Turns simulated time or externally pushed values into telemetry readouts, eases an orbit camera
 * toward a goal pose, and draws an IMGUI dashboard over the scene. View presets, mouse drags and
 * the scroll wheel only write goal focus, yaw, pitch and distance. PositionCamera is what moves
 * the real camera toward those goals. OnGUI draws the panels inside a scaled GUI matrix and
 * records their rectangles, then passes the same event to ProcessSceneInput, which uses those
 * rectangles to decide whether a click belongs to the interface or to the 3D scene. Styles and the
 * one-pixel texture are built on the first visible OnGUI and released in OnDestroy.
 */
using System;
using UnityEngine;

public sealed partial class EnergyIslandDemo : MonoBehaviour
{
    /// <summary>
    /// Each readout is a base value plus a slow sine of simulatedTime. Wind speed and wind output
    /// share the 0.052 frequency, so they rise and fall together. At t = 0: wind 7.86, solar 4.24 +
    /// sin(0.6)·0.19 ≈ 4.347, storage power 1.49, so grid ≈ 10.717. The text fields are formatted
    /// here, and OnGUI only reads them.
    /// </summary>
    void UpdateTelemetry()
    {
        float t = simulatedTime;
        windSpeed = 8.6f + Mathf.Sin(t * 0.052f) * 0.9f;
        windOutput = 7.86f + Mathf.Sin(t * 0.052f) * 0.78f;
        solarOutput = 4.24f + Mathf.Sin(t * 0.025f + 0.6f) * 0.19f;
        storagePower = 1.49f + Mathf.Sin(t * 0.037f) * 0.17f;
        storageSoc = 72.4f + Mathf.Sin(t * 0.013f) * 1.8f;
        // Power flowing into storage is subtracted from generation, so the grid figure is net
        // export.
        gridOutput = windOutput + solarOutput - storagePower;
        windText = windOutput.ToString("0.00");
        solarText = solarOutput.ToString("0.00");
        storageText = storageSoc.ToString("0.0");
        gridText = gridOutput.ToString("0.00");
        windSpeedText = windSpeed.ToString("0.0");
        storagePowerText = storagePower.ToString("0.00");
        int seconds = Mathf.FloorToInt(t);
        // Example: t = 125.7 floors to 125 and shows "02:05". Minutes never wrap, so 100 or more
        // minutes show three digits.
        clockText = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }

    void PositionCamera(bool immediate)
    {
        if (!sceneCamera) return;
        // This is frame-rate-independent exponential easing. At 60 fps the factor is 1 −
        // e^(−0.117) ≈ 0.11, so about 11% of the remaining gap closes each frame, and immediate
        // snaps fully. Unscaled time keeps the camera easing even when the time scale is zero.
        float lerp = immediate ? 1f : 1f - Mathf.Exp(-Time.unscaledDeltaTime * 7f);
        orbitFocus = Vector3.Lerp(orbitFocus, goalFocus, lerp);
        // LerpAngle takes the short way across the 360° wrap, which matters because drags add to
        // goalYaw without any bound.
        yaw = Mathf.LerpAngle(yaw, goalYaw, lerp);
        pitch = Mathf.Lerp(pitch, goalPitch, lerp);
        distance = Mathf.Lerp(distance, goalDistance, lerp);
        Quaternion rotation = Quaternion.Euler(pitch, yaw, 0);
        // The camera sits distance units back along the rotated −Z axis from the focus, then turns
        // to face it.
        sceneCamera.transform.position = orbitFocus + rotation * new Vector3(0, 0, -distance);
        sceneCamera.transform.LookAt(orbitFocus);
    }

    public void SetView(string view)
    {
        // The parse ignores case. A name that fails to parse leaves the view and goals unchanged.
        if (Enum.TryParse(view, true, out CameraView parsed)) SetView(parsed);
    }

    /// <summary>
    /// Sets only the goal pose and the label, and the camera reaches it through later
    /// PositionCamera calls. The default branch handles Overview and any other enum value.
    /// </summary>
    public void SetView(CameraView view)
    {
        activeView = view;
        switch (view)
        {
            case CameraView.Wind:
                goalFocus = new Vector3(-19f, 11.8f, 18f);
                goalYaw = -27f; goalPitch = 28f; goalDistance = 53f;
                activeViewText = "WIND GENERATION";
                break;
            case CameraView.Solar:
                goalFocus = new Vector3(20f, 1f, 4f);
                goalYaw = -28f; goalPitch = 49f; goalDistance = 43f;
                activeViewText = "PHOTOVOLTAIC FIELD";
                break;
            case CameraView.Storage:
                goalFocus = new Vector3(-23f, 2f, -18f);
                goalYaw = -32f; goalPitch = 30f; goalDistance = 36f;
                activeViewText = "BATTERY ENERGY STORAGE";
                break;
            default:
                goalFocus = new Vector3(0f, 5.8f, 0f);
                goalYaw = -31f; goalPitch = 39f; goalDistance = 106f;
                activeViewText = "ISLAND OVERVIEW";
                break;
        }
    }

    public void SetPaused(bool value)
    {
        paused = value;
        // Pausing drops any drag in progress, so a later MouseUp is not taken as the end of a drag
        // or as a click.
        if (value) { dragging = false; dragDistance = 0f; }
    }

    public bool IsPaused => paused;
    public string CurrentView => activeView.ToString();
    public Camera SceneCamera => sceneCamera;

    /// <summary>
    /// Replaces the sine-driven readouts with values supplied by the caller. Grid is the plain sum
    /// of the three powers, and wind speed is taken from wind output clamped to 0–16. The cached
    /// text strings are not reformatted here.
    /// </summary>
    public void ApplyGameState(float progress, float wind, float pv, float battery, float batteryPower, bool windFault)
    {
        windOutput = wind;
        solarOutput = pv;
        storageSoc = battery;
        storagePower = batteryPower;
        gridOutput = wind + pv + batteryPower;
        windSpeed = Mathf.Clamp(wind, 0f, 16f);
        windOffline = windFault;
        // Dusk stays at 0 until progress reaches 0.58, then eases smoothly to 1 at progress 1.
        // Example: progress 0.79 gives InverseLerp 0.5, SmoothStep 0.5, and a sun intensity of
        // 1.11.
        float dusk = Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.58f, 1f, progress));
        if (gameSun)
        {
            gameSun.intensity = Mathf.Lerp(1.5f, 0.72f, dusk);
            gameSun.color = Color.Lerp(new Color(1f, 0.95f, 0.84f), new Color(1f, 0.8f, 0.63f), dusk);
        }
        RenderSettings.ambientSkyColor = Color.Lerp(new Color(0.43f, 0.48f, 0.53f), new Color(0.19f, 0.27f, 0.4f), dusk);
        RenderSettings.ambientEquatorColor = Color.Lerp(new Color(0.24f, 0.26f, 0.27f), new Color(0.14f, 0.2f, 0.27f), dusk);
        RenderSettings.fogColor = Color.Lerp(new Color(0.38f, 0.46f, 0.51f), new Color(0.2f, 0.28f, 0.36f), dusk);
        // Matching the background to the fog colour lets distant geometry blend into the sky.
        sceneCamera.backgroundColor = RenderSettings.fogColor;
    }

    public void ApplyLearningState(float wind, float pv, float battery, float batteryPower, float metresPerSecond)
    {
        // Progress 0 keeps full daylight. Wind counts as offline below 3 m/s or at 25 m/s and
        // above. windSpeed is set afterwards because ApplyGameState overwrites it with clamped
        // output.
        ApplyGameState(0, wind, pv, battery, batteryPower, metresPerSecond < 3f || metresPerSecond >= 25f);
        windSpeed = metresPerSecond;
    }

    public void ApplyDispatchFeedback(float integrity, bool burst, bool response, bool contractActive)
    {
        // Integrity may come as a 0–1 fraction or as a percentage. For example, 85 becomes 0.85,
        // while 0.4 stays 0.4. The result blends the signal from red toward green.
        float healthy = Mathf.Clamp01(integrity > 1f ? integrity * 0.01f : integrity);
        SetSignal(healthSignal, Color.Lerp(new Color(0.95f, 0.27f, 0.13f), new Color(0.26f, 0.85f, 0.6f), healthy), 0.7f);
        // Inactive signals fall back to a dim shade with glow 0.08.
        SetSignal(burstSignal, burst ? new Color(0.23f, 0.89f, 0.95f) : new Color(0.06f, 0.25f, 0.29f), burst ? 1.15f : 0.08f);
        SetSignal(responseSignal, response ? new Color(0.39f, 0.96f, 0.64f) : new Color(0.07f, 0.24f, 0.19f), response ? 1f : 0.08f);
        SetSignal(contractSignal, contractActive ? new Color(1f, 0.72f, 0.28f) : new Color(0.27f, 0.23f, 0.13f), contractActive ? 0.9f : 0.08f);
    }

    /// <summary>
    /// Emission is the colour scaled by glow, so a glow above 1 makes the emission brighter than
    /// the base colour. A missing material is skipped.
    /// </summary>
    static void SetSignal(Material material, Color color, float glow)
    {
        if (!material) return;
        material.SetColor("_BaseColor", color);
        material.SetColor("_EmissionColor", color * glow);
    }

    public void HandleGameSceneInput(Event current, Vector2 screenPoint, Vector2 screenDelta, float scale, bool blocked)
    {
        // Blocked input cancels any drag before forwarding and also counts as over the interface.
        // Passing false keeps keyboard shortcuts from being handled on this path.
        if (blocked) { dragging = false; dragDistance = 0f; }
        ProcessSceneInput(current, screenPoint, screenDelta, scale, blocked, false);
    }

    public void SetFrameRate(int value)
    {
        // Any request snaps to 30 or 60. For example, 45 becomes 60 and 0 becomes 30.
        targetFrameRate = value <= 30 ? 30 : 60;
        Application.targetFrameRate = targetFrameRate;
        fpsText = targetFrameRate + " FPS TARGET";
    }

    public void SetCameraImmediate(string view)
    {
        // An unparseable name still snaps the camera to whatever goals are current.
        SetView(view);
        PositionCamera(true);
    }

    /// <summary>
    /// solarModules and batteryContainers are fixed constants. sceneRenderers searches the
    /// hierarchy on every call. rotorDegrees reads only the first rotor, or 0 when there are none.
    /// </summary>
    public RuntimeSnapshot CaptureState() => new()
    {
        view = activeView.ToString(),
        materialShader = white.shader.name,
        paused = paused,
        frameCount = demoFrames,
        frameRateTarget = targetFrameRate,
        windTurbines = rotors.Count,
        solarModules = 48,
        batteryContainers = 4,
        sceneRenderers = sceneRoot.GetComponentsInChildren<Renderer>().Length,
        staticBatchCandidates = staticBatchCandidates,
        staticBatchRenderers = staticBatchRenderers,
        simulationSeconds = simulatedTime,
        rotorDegrees = rotors.Count > 0 ? rotors[0].localEulerAngles.z : 0f,
        windMegawatts = windOutput,
        solarMegawatts = solarOutput,
        gridMegawatts = gridOutput,
        batteryStateOfCharge = storageSoc,
        cameraPosition = sceneCamera.transform.position,
        cameraFocus = orbitFocus
    };

    void InitialiseStyles()
    {
        // A single white pixel is tinted through GUI.color by Fill and also serves as the button
        // background. Apply(false, true) uploads the pixel and marks the texture non-readable.
        uiPixel = new Texture2D(1, 1, TextureFormat.RGBA32, false);
        uiPixel.SetPixel(0, 0, Color.white);
        uiPixel.Apply(false, true);
        // The font names form a fallback list. Each style then sets its own size.
        uiFont = Font.CreateDynamicFontFromOSFont(new[] { "Microsoft YaHei", "Segoe UI", "Arial" }, 18);

        titleStyle = TextStyle(23, new Color(0.91f, 0.97f, 0.99f), FontStyle.Bold);
        captionStyle = TextStyle(10, new Color(0.49f, 0.70f, 0.78f), FontStyle.Bold);
        bodyStyle = TextStyle(12, new Color(0.78f, 0.88f, 0.91f));
        smallStyle = TextStyle(10, new Color(0.47f, 0.63f, 0.69f));
        numberStyle = TextStyle(31, new Color(0.40f, 0.92f, 0.82f), FontStyle.Bold);
        chipStyle = TextStyle(10, new Color(0.45f, 0.95f, 0.79f), FontStyle.Bold);
        buttonStyle = TextStyle(12, new Color(0.76f, 0.90f, 0.94f), FontStyle.Bold);
        buttonStyle.alignment = TextAnchor.MiddleCenter;
        buttonStyle.normal.background = uiPixel;
        buttonStyle.hover.background = uiPixel;
        buttonStyle.active.background = uiPixel;
        buttonStyle.hover.textColor = Color.white;
        buttonStyle.active.textColor = Color.white;
        // The flag is set last so that OnGUI keeps retrying until every style exists.
        stylesReady = true;
    }

    /// <summary>
    /// Each style starts as a fresh copy of the label skin, so later tint changes do not leak
    /// between styles. GUI.skin is only usable inside OnGUI, which is where this runs.
    /// </summary>
    GUIStyle TextStyle(int size, Color color, FontStyle weight = FontStyle.Normal) => new(GUI.skin.label)
    {
        font = uiFont,
        fontSize = size,
        fontStyle = weight,
        normal = { textColor = color },
        padding = new RectOffset(0, 0, 0, 0),
        wordWrap = false,
        clipping = TextClipping.Clip
    };

    void OnGUI()
    {
        // When externalControls is set, nothing is drawn and no scene input is handled here.
        if (externalControls) return;
        Event current = Event.current;
        Vector2 screenPoint = current.mousePosition;
        Vector2 screenDelta = current.delta;
        if (!showInterface)
        {
            // With the interface hidden, input is still handled at scale 1, and the panel
            // rectangles are ignored because showInterface is false.
            ProcessSceneInput(current, screenPoint, screenDelta, 1f, false, true);
            return;
        }
        if (!stylesReady) InitialiseStyles();

        // Scale follows the tighter axis against a 1280×720 reference. Example: 1920×1080 gives
        // 1.5, while 640×480 gives 0.5, which is clamped to 0.55.
        uiScale = Mathf.Clamp(Mathf.Min(Screen.width / 1280f, Screen.height / 720f), 0.55f, 1.6f);
        Matrix4x4 previousMatrix = GUI.matrix;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * uiScale);
        // Width and height are in virtual units, so the layout below uses fixed coordinates
        // regardless of resolution.
        float width = Screen.width / uiScale;
        float height = Screen.height / uiScale;
        // These rectangles are kept in GUI space so ProcessSceneInput can tell whether a click
        // landed on a panel.
        topBar = new Rect(0, 0, width, 82);
        leftPanel = new Rect(24, 106, 224, 240);
        rightPanel = new Rect(width - 248f, 106, 224, 201);
        bottomBar = new Rect(24, height - 118f, width - 48f, 94);

        Panel(topBar, new Color(0.025f, 0.065f, 0.1f, 0.94f), false);
        Fill(new Rect(0, 81, width, 1), new Color(0.15f, 0.3f, 0.36f, 0.9f));
        Fill(new Rect(25, 24, 5, 33), new Color(0.25f, 0.86f, 0.76f));
        GUI.Label(new Rect(42, 17, 500, 30), "ENERGY ISLAND", titleStyle);
        GUI.Label(new Rect(43, 50, 540, 18), "DRARAREN   /   UNITY REALTIME INDUSTRIAL DEMO", captionStyle);

        Chip(new Rect(width - 211, 25, 185, 28), paused ? "SIMULATION PAUSED" : "SIMULATED DATA / LIVE", paused ? orange.color : green.color);

        Panel(leftPanel, new Color(0.027f, 0.078f, 0.11f, 0.92f));
        GUI.Label(new Rect(42, 120, 195, 20), "GRID DISPATCH", captionStyle);
        GUI.Label(new Rect(42, 145, 180, 42), gridText, numberStyle);
        GUI.Label(new Rect(156, 164, 60, 20), "MW", bodyStyle);
        GUI.Label(new Rect(42, 190, 200, 20), "Net export to utility grid", smallStyle);
        Fill(new Rect(42, 219, 187, 1), new Color(0.13f, 0.28f, 0.33f));
        MetricRow(42, 231, "Wind speed", windSpeedText, "m/s");
        MetricRow(42, 263, "Battery charging", storagePowerText, "MW");
        MetricRow(42, 295, "Simulation clock", clockText, "");
        GUI.Label(new Rect(42, 324, 196, 15), "ILLUSTRATIVE / NO LIVE SITE DATA", smallStyle);

        Panel(rightPanel, new Color(0.027f, 0.078f, 0.11f, 0.91f));
        GUI.Label(new Rect(width - 230, 120, 196, 20), "EXPLORE THE ISLAND", captionStyle);
        GUI.Label(new Rect(width - 230, 146, 198, 20), activeViewText, bodyStyle);
        GUI.Label(new Rect(width - 230, 177, 200, 20), "拖动旋转 · 滚轮缩放", bodyStyle);
        GUI.Label(new Rect(width - 230, 203, 200, 20), "点击设备或下方按钮切换视角", bodyStyle);
        GUI.Label(new Rect(width - 230, 233, 200, 18), "1-4: view   SPACE: pause", smallStyle);
        GUI.Label(new Rect(width - 230, 255, 200, 18), "R: reset   F: 30 / 60 FPS", smallStyle);
        GUI.Label(new Rect(width - 230, 278, 200, 18), fpsText, chipStyle);

        // Four buttons centred above the bottom bar: 4·104 + 3·8 = 440 units wide.
        float y = height - 162;
        float buttonWidth = 104;
        float gap = 8;
        float total = buttonWidth * 4 + gap * 3;
        float startX = (width - total) * 0.5f;
        if (Button(new Rect(startX, y, buttonWidth, 32), "01 Overview", activeView == CameraView.Overview)) SetView(CameraView.Overview);
        if (Button(new Rect(startX + buttonWidth + gap, y, buttonWidth, 32), "02 Wind", activeView == CameraView.Wind)) SetView(CameraView.Wind);
        if (Button(new Rect(startX + (buttonWidth + gap) * 2, y, buttonWidth, 32), "03 Solar", activeView == CameraView.Solar)) SetView(CameraView.Solar);
        if (Button(new Rect(startX + (buttonWidth + gap) * 3, y, buttonWidth, 32), "04 Storage", activeView == CameraView.Storage)) SetView(CameraView.Storage);
        if (Button(new Rect(24, y, 111, 32), paused ? "Resume ▶" : "Pause II", false)) paused = !paused;
        // The label reflects the current target, and pressing the button toggles it.
        if (Button(new Rect(width - 142, y, 118, 32), targetFrameRate <= 30 ? "Smooth: 30 FPS" : "Smooth: 60 FPS", false)) ToggleFrameRate();

        Panel(bottomBar, new Color(0.028f, 0.073f, 0.104f, 0.96f));
        // The bottom bar is split into four equal columns.
        float columns = (width - 48f) / 4f;
        DrawBottomMetric(24, height - 104, columns, "01 / WIND GENERATION", windText, "MW", "3 turbines / rotor simulation", cyan.color);
        DrawBottomMetric(24 + columns, height - 104, columns, "02 / SOLAR GENERATION", solarText, "MW", "48 panels / cell texture", new Color(0.45f, 0.72f, 0.94f));
        DrawBottomMetric(24 + columns * 2, height - 104, columns, "03 / BATTERY SOC", storageText, "%", "4 containers / charging", green.color);
        // 55 is a literal matching 3 + 48 + 4.
        DrawBottomMetric(24 + columns * 3, height - 104, columns, "04 / DEVICE UNITS", "55", "units", "3 WTG / 48 PV / 4 BESS", new Color(0.98f, 0.72f, 0.35f));

        // Scene input runs after the buttons have drawn. A button that uses the event changes its
        // type, so the same click does not also reach the scene. The matrix is restored
        // afterwards.
        ProcessSceneInput(current, screenPoint, screenDelta, uiScale);
        GUI.matrix = previousMatrix;
    }

    void MetricRow(float x, float y, string label, string value, string unit)
    {
        GUI.Label(new Rect(x, y, 110, 20), label, bodyStyle);
        GUI.Label(new Rect(x + 115, y, 49, 20), value, chipStyle);
        GUI.Label(new Rect(x + 163, y, 35, 20), unit, smallStyle);
    }

    /// <summary>
    /// numberStyle is shared, so its colour is changed only around this label and then restored.
    /// </summary>
    void DrawBottomMetric(float x, float y, float width, string label, string value, string unit, string note, Color color)
    {
        Fill(new Rect(x, y + 7, 2, 55), color);
        GUI.Label(new Rect(x + 19, y, width - 30, 18), label, captionStyle);
        Color prior = numberStyle.normal.textColor;
        numberStyle.normal.textColor = color;
        GUI.Label(new Rect(x + 19, y + 17, 136, 38), value, numberStyle);
        numberStyle.normal.textColor = prior;
        GUI.Label(new Rect(x + 141, y + 33, 50, 18), unit, bodyStyle);
        GUI.Label(new Rect(x + 19, y + 58, width - 28, 18), note, smallStyle);
    }

    void Chip(Rect rect, string label, Color color)
    {
        // The chip background is the accent colour at 12% with near-opaque alpha.
        Fill(rect, new Color(color.r * 0.12f, color.g * 0.12f, color.b * 0.12f, 0.97f));
        Fill(new Rect(rect.x, rect.y, 2, rect.height), color);
        Color previous = chipStyle.normal.textColor;
        chipStyle.normal.textColor = color;
        GUI.Label(new Rect(rect.x + 12, rect.y + 7, rect.width - 15, 18), label, chipStyle);
        chipStyle.normal.textColor = previous;
    }

    bool Button(Rect rect, string label, bool selected)
    {
        Color previous = GUI.backgroundColor;
        GUI.backgroundColor = selected ? new Color(0.10f, 0.43f, 0.43f, 0.98f) : new Color(0.045f, 0.12f, 0.17f, 0.97f);
        bool pressed = GUI.Button(rect, label, buttonStyle);
        // Clears keyboard focus after a press.
        if (pressed) GUI.FocusControl(null);
        GUI.backgroundColor = previous;
        // The selection underline is drawn after the button so it appears on top.
        if (selected) Fill(new Rect(rect.x, rect.y + rect.height - 2, rect.width, 2), new Color(0.31f, 0.92f, 0.78f));
        return pressed;
    }

    void Panel(Rect rect, Color color, bool border = true)
    {
        // The four border lines are one unit thick and lie inside the rectangle.
        Fill(rect, color);
        if (!border) return;
        Color edge = new Color(0.20f, 0.40f, 0.46f, 0.65f);
        Fill(new Rect(rect.x, rect.y, rect.width, 1), edge);
        Fill(new Rect(rect.x, rect.yMax - 1, rect.width, 1), edge);
        Fill(new Rect(rect.x, rect.y, 1, rect.height), edge);
        Fill(new Rect(rect.xMax - 1, rect.y, 1, rect.height), edge);
    }

    void Fill(Rect rect, Color color)
    {
        Color previous = GUI.color;
        // GUI.color tints the white pixel, and the previous tint is restored so later drawing is
        // unaffected.
        GUI.color = color;
        GUI.DrawTexture(rect, uiPixel);
        GUI.color = previous;
    }

    void ProcessSceneInput(Event current, Vector2 screenPoint, Vector2 screenDelta, float scale, bool blocked = false, bool handleKeys = true)
    {
        if (current == null || !sceneCamera) return;
        // The mouse position is divided by scale to compare against GUI-space rectangles. Anything
        // within 171 units of the bottom counts as interface, which covers both the button row and
        // the bottom bar.
        Vector2 guiPoint = screenPoint / scale;
        bool overInterface = blocked || (showInterface && (topBar.Contains(guiPoint) || leftPanel.Contains(guiPoint) || rightPanel.Contains(guiPoint) || guiPoint.y > Screen.height / scale - 171f));

        // A drag can only start with the left button outside the interface. Once started, drag and
        // release are honoured anywhere because they check dragging instead.
        if (current.type == EventType.MouseDown && current.button == 0 && !overInterface)
        {
            dragging = true;
            dragDistance = 0;
            current.Use();
        }
        else if (current.type == EventType.MouseDrag && dragging)
        {
            Vector2 delta = screenDelta / scale;
            dragDistance += delta.magnitude;
            goalYaw += delta.x * 0.36f;
            // 10 units of rightward movement adds 3.6° of yaw. Pitch stays within 14–72° while yaw
            // is unbounded.
            goalPitch = Mathf.Clamp(goalPitch - delta.y * 0.26f, 14f, 72f);
            current.Use();
        }
        else if (current.type == EventType.MouseUp && dragging)
        {
            dragging = false;
            // Total movement under 5 GUI units counts as a click rather than a drag.
            if (dragDistance < 5f && !overInterface)
            {
                // IMGUI measures y from the top while ScreenPointToRay measures it from the
                // bottom, so y is flipped. The unscaled pixel position is used here.
                Ray ray = sceneCamera.ScreenPointToRay(new Vector3(screenPoint.x, Screen.height - screenPoint.y, 0));
                if (Physics.Raycast(ray, out RaycastHit hit, 300f) && pickTargets.TryGetValue(hit.collider, out CameraView hitView))
                {
                    // While learning is active, the click selects a station instead: Wind maps to
                    // 0, Solar to 1, and any other view to 2.
                    var learning = GetComponent<EnergyLearningController>();
                    if (learning && learning.Active)
                        learning.SelectStation(hitView == CameraView.Solar ? 1 : hitView == CameraView.Wind ? 0 : 2, hit.transform);
                    else
                        SetView(hitView);
                }
            }
            // The release is consumed whether or not anything was hit.
            current.Use();
        }
        else if (current.type == EventType.ScrollWheel && !overInterface)
        {
            // During inspection, zoom steps are smaller and the minimum distance drops from 22 to
            // 4. The maximum stays at 125.
            goalDistance = Mathf.Clamp(goalDistance + current.delta.y * (InspectionActive ? .55f : 2.3f), InspectionActive ? 4f : 22f, 125f);
            current.Use();
        }
        else if (handleKeys && current.type == EventType.KeyDown)
        {
            // R resets to Overview, the same as key 1. Unhandled keys return without Use so other
            // code can still consume them.
            if (current.keyCode == KeyCode.Alpha1) SetView(CameraView.Overview);
            else if (current.keyCode == KeyCode.Alpha2) SetView(CameraView.Wind);
            else if (current.keyCode == KeyCode.Alpha3) SetView(CameraView.Solar);
            else if (current.keyCode == KeyCode.Alpha4) SetView(CameraView.Storage);
            else if (current.keyCode == KeyCode.R) SetView(CameraView.Overview);
            else if (current.keyCode == KeyCode.Space) paused = !paused;
            else if (current.keyCode == KeyCode.F) ToggleFrameRate();
            else return;
            current.Use();
        }
    }

    void ToggleFrameRate()
    {
        targetFrameRate = targetFrameRate <= 30 ? 60 : 30;
        Application.targetFrameRate = targetFrameRate;
        fpsText = targetFrameRate + " FPS TARGET";
    }

    void OnDestroy()
    {
        // Owned assets are destroyed here, and entries that are already destroyed fail the check
        // and are skipped.
        for (int i = 0; i < ownedMaterials.Count; i++) if (ownedMaterials[i]) Destroy(ownedMaterials[i]);
        for (int i = 0; i < ownedMeshes.Count; i++) if (ownedMeshes[i]) Destroy(ownedMeshes[i]);
        if (uiPixel) Destroy(uiPixel);
        if (uiFont) Destroy(uiFont);
    }
}

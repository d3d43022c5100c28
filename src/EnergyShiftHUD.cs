/*
 * Draws the whole HUD for the energy island game through Unity's OnGUI, in two layouts: a
 * free-exploration teaching view, and the timed dispatch game with its menu, live screen and
 * pause, help or result overlays. Each OnGUI call computes a uniform scale from a 1280×720
 * reference and lays everything out in logical units under a scaled GUI.matrix. Text is drawn
 * separately at physical pixel size with rescaled font sizes. While drawing, every panel and
 * button adds its rectangle to a per-call blocker list, and every button records its screen centre
 * by action name. After drawing, the pointer is tested against the blockers and the result is
 * passed to the game's input handler. Buttons only report clicks; every state change goes through
 * calls on the EnergyIslandGame component, its Simulation or its Learning object.
 */
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public sealed class EnergyShiftHUD : MonoBehaviour
{
    /// <summary>
    /// Width of both teaching side panels; GetLearningSceneRect hard-codes 328 = 24 margin + 288 +
    /// 16 gap, so the two values must change together.
    /// </summary>
    private const float LearningSideWidth = 288f;
    /// <summary>
    /// Supplies all displayed state and receives every command; OnEnable and OnGUI look it up on
    /// the same GameObject when it is not assigned.
    /// </summary>
    public EnergyIslandGame Game;
    /// <summary>
    /// Centre of each button drawn in the current OnGUI pass, in physical screen pixels, keyed by
    /// action name; cleared at the start of every pass and read by GetActionCenter.
    /// </summary>
    private readonly Dictionary<string, Vector2> actionCenters = new Dictionary<string, Vector2>(32);
    /// <summary>
    /// Logical-space rectangles of HUD elements drawn in the current pass (panels, buttons, bars,
    /// masks); rebuilt every pass and used both for the pointer-over-HUD test and to hide part
    /// markers that would overlap the HUD.
    /// </summary>
    private readonly List<Rect> blockers = new List<Rect>(16);
    /// <summary>
    /// Parallel arrays indexed by station id 0..2 (wind, solar, storage, as the labels show);
    /// DrawStation indexes them directly, so each must keep three entries.
    /// </summary>
    private readonly string[] stationNames = { "海岸风电", "光伏阵列", "岛屿储能" };
    private readonly string[] stationLabels = { "01 / WIND", "02 / SOLAR", "03 / STORAGE" };
    /// <summary>
    /// Accent colour per station id, also reused by the teaching panels for the selected device and
    /// for the battery and grid readouts.
    /// </summary>
    private readonly Color[] stationColors =
    {
        new Color(.34f, .81f, 1f), new Color(1f, .75f, .36f), new Color(.32f, .92f, .72f)
    };
    /// <summary>
    /// Action names for the three teaching device buttons, which double as actionCenters keys;
    /// indexed together with learningDeviceLabels.
    /// </summary>
    private readonly string[] learningDeviceActions = { "learnWind", "learnSolar", "learnStorage" };
    private readonly string[] learningDeviceLabels = { "01  海岸风电", "02  光伏阵列", "03  电池储能" };
    /// <summary>
    /// Four storage mode labels whose index is passed straight to SetStorageMode and compared with
    /// the model's StorageMode.
    /// </summary>
    private readonly string[] learningStorageLabels = { "自动", "充电", "放电", "待机" };
    /// <summary>
    /// Five pipeline chip captions drawn left to right with arrows between them;
    /// DrawLearningProcess highlights index 2.
    /// </summary>
    private readonly string[] learningPipeline = { "采集", "预测", "优化", "下发", "反馈" };
    private readonly Color ink = new Color(.9f, .96f, .98f);
    private readonly Color muted = new Color(.54f, .68f, .74f);
    private readonly Color teal = new Color(.32f, .92f, .72f);
    private readonly Color amber = new Color(1f, .72f, .34f);
    private readonly Color red = new Color(1f, .39f, .36f);
    /// <summary>
    /// Panel background; also used as the text colour of the header's "E" mark, so the letter reads
    /// as cut out of the teal square.
    /// </summary>
    private readonly Color panel = new Color(.025f, .074f, .108f, .96f);
    private readonly Color line = new Color(.2f, .36f, .43f, .8f);
    /// <summary>
    /// pixelStyles and logicalFontSizes are parallel lists filled by MakeStyle: entry i holds a
    /// style and its size in logical points, so ConfigurePixelTypography can rescale every
    /// registered style.
    /// </summary>
    private readonly List<GUIStyle> pixelStyles = new List<GUIStyle>(16);
    private readonly List<float> logicalFontSizes = new List<float>(16);
    /// <summary>
    /// Reused by MeasureTextHeight so every measurement goes through one GUIContent.
    /// </summary>
    private readonly GUIContent measureContent = new GUIContent();
    /// <summary>
    /// Scale the font sizes were last computed for; -1 can never equal a real scale, which is at
    /// least .25, so the first pass always configures them.
    /// </summary>
    private float typeScale = -1f;
    /// <summary>
    /// Created once by InitialiseStyles; Text overwrites textColor and alignment on these shared
    /// styles at every call, so at any moment they hold the settings of the last label drawn.
    /// </summary>
    private GUIStyle tiny, small, body, bold, heading, large, display, button, buttonSmall, notice;
    private GUIStyle numeric, numericSmall, numericHero, hitStyle;
    /// <summary>
    /// 1×1 white texture; Fill tints it with GUI.color to draw every solid rectangle.
    /// </summary>
    private Texture2D pixel;
    private Font font, titleFont, numberFont;
    /// <summary>
    /// Set at the end of InitialiseStyles; both diagnostic methods return a placeholder message
    /// until it is true.
    /// </summary>
    private bool stylesReady;
    /// <summary>
    /// Difficulty chosen on the ready screen, 0 or 1; passed to StartGame and exposed through
    /// SelectedDifficulty.
    /// </summary>
    private int readyDifficulty;
    /// <summary>
    /// Logical-to-physical factor for the current pass; width and height are the screen size
    /// divided by it, so layout code works in a space that is 1280 wide or 720 high, whichever axis
    /// limits.
    /// </summary>
    private float scale = 1f;
    private float width, height;
    /// <summary>
    /// Mouse position in logical units, compared against button and blocker rects.
    /// </summary>
    private Vector2 pointer;

    /// <summary>
    /// Returns the logical rectangle left free for the 3D teaching scene. The 328 margins clear the
    /// side panels (24 + 288 + 16), the top 120 clears the header and action strip, and the 284
    /// leaves 164 at the bottom for the process panel. At 1920×1080 the scale is 1.5, the logical
    /// size is 1280×720 and the rect is (328, 120, 624, 436).
    /// </summary>
    public Rect GetLearningSceneRect()
    {
        // Recomputed from Screen rather than read from the scale field, so callers outside OnGUI
        // get the same answer; 2560×1080 gives min(2, 1.5) = 1.5.
        float outsideScale = Mathf.Max(.25f, Mathf.Min(Screen.width / 1280f, Screen.height / 720f));
        float logicalWidth = Screen.width / outsideScale;
        float logicalHeight = Screen.height / outsideScale;
        // Mathf.Max keeps width and height at least 1 when the window is smaller than the margins.
        return new Rect(328f, 120f, Mathf.Max(1f, logicalWidth - 656f), Mathf.Max(1f, logicalHeight - 284f));
    }

    /// <summary>
    /// Draws the teaching layout. Order matters: masks and panels are drawn and registered as
    /// blockers first, and DrawLearningPartMarkers runs last so it can drop markers that would
    /// overlap anything already drawn.
    /// </summary>
    private void DrawLearning()
    {
        var learning = Game.Learning;
        Rect viewport = GetLearningSceneRect();
        // The four opaque masks cover the top band, the strips left and right of the viewport and
        // the bottom band, so the 3D scene shows only inside the viewport; as blockers they also
        // make pointer input over them count as HUD input.
        LearningMask(new Rect(0f, 0f, width, viewport.y));
        LearningMask(new Rect(0f, viewport.y, viewport.x, viewport.height));
        LearningMask(new Rect(viewport.xMax, viewport.y, width - viewport.xMax, viewport.height));
        LearningMask(new Rect(0f, viewport.yMax, width, height - viewport.yMax));
        DrawLearningHeader();
        // Until the learning model exists, only the masks, the header and a loading panel are
        // drawn, because the remaining panels read Model fields.
        if (learning.Model == null)
        {
            Panel(new Rect(24f, 82f, 390f, 92f), teal);
            Text(new Rect(42f, 98f, 354f, 52f), "正在准备能源教学场景…", body, ink);
            return;
        }
        DrawLearningDevicePanel(new Rect(24f, 82f, LearningSideWidth, 474f));
        DrawLearningDispatchPanel(new Rect(width - LearningSideWidth - 24f, 82f, LearningSideWidth, 474f));
        DrawLearningProcess(new Rect(24f, height - 152f, width - 48f, 136f));
        // centerX 328 matches the viewport's side margin, so the action strip is centred over the
        // viewport: at width 1280, centerWidth is 624 and the 438-wide strip starts at 328 + 93 =
        // 421.
        float centerX = 328f;
        float centerWidth = width - centerX * 2f;
        Rect action = new Rect(centerX + (centerWidth - 438f) * .5f, 82f, 438f, 32f);
        Fill(action, new Color(.025f, .074f, .108f, .88f));
        // Added by hand because Fill, unlike Panel and Button, does not register a blocker.
        blockers.Add(action);
        Text(action, learning.Exploded ? "部件编号可点击 · E 复原 · R 全景 · 拖动 / 滚轮" : "1 / 2 / 3 选设备 · E 拆解 · 拖动旋转 / 滚轮缩放", small, ink, TextAnchor.MiddleCenter);
        DrawLearningPartMarkers();
    }

    private void LearningMask(Rect r)
    {
        Fill(r, new Color(.018f, .043f, .064f, 1f));
        blockers.Add(r);
    }

    /// <summary>
    /// Header bar for the teaching view; its command buttons use the same action names as the game
    /// header (quality, fullscreen, quit), so GetActionCenter returns whichever header was drawn in
    /// the current pass.
    /// </summary>
    private void DrawLearningHeader()
    {
        Rect bar = new Rect(0f, 0f, width, 64f);
        blockers.Add(bar);
        Fill(bar, new Color(.018f, .045f, .07f, .97f));
        Rule(0f, 63f, width);
        Fill(new Rect(24f, 17f, 29f, 29f), teal);
        Text(new Rect(24f, 15f, 29f, 31f), "E", numericSmall, panel, TextAnchor.MiddleCenter);
        Text(new Rect(65f, 8f, 390f, 33f), "能源岛 · 虚拟电厂", heading, ink);
        Text(new Rect(66f, 38f, 410f, 18f), "EXPLORE / LEARN / CONTROL  ·  自由探索", tiny, muted);
        // The four buttons and their three 8-unit gaps span 488 units from commandsLeft = width -
        // 518, ending 30 units from the right edge.
        float commandsLeft = width - 518f;
        if (Button(new Rect(commandsLeft, 15f, 174f, 34f), "challenge", "切换：180 秒调度挑战", false))
            Game.Learning.ExitToGameMenu();
        // Falls back to 30 for the label when there is no World.
        int fps = Game.World != null ? Game.World.targetFrameRate : 30;
        if (Button(new Rect(commandsLeft + 182f, 15f, 86f, 34f), "quality", fps + " FPS", false)) Game.ToggleQuality();
        if (Button(new Rect(commandsLeft + 276f, 15f, 118f, 34f), "fullscreen", Game.IsFullscreen ? "窗口  F11" : "全屏  F11", true)) Game.ToggleFullscreen();
        if (Button(new Rect(commandsLeft + 402f, 15f, 86f, 34f), "quit", "退出", false)) Game.QuitGame();
    }

    /// <summary>
    /// Left panel: the overview button and three device buttons, then either an introduction when
    /// no device is selected or the selected device's live output, summary, explode toggle and up
    /// to six part buttons. Clicks go to Learning; the output figure is read from Model.
    /// </summary>
    private void DrawLearningDevicePanel(Rect r)
    {
        var learning = Game.Learning;
        int id = learning.SelectedStation;
        // Only ids 0..2 count as a selection; any other value shows the introduction.
        bool selected = id >= 0 && id < 3;
        Panel(r, selected ? stationColors[id] : teal);
        float x = r.x + 16f;
        // Inner content width (panel minus 16 units of padding each side); this local hides the
        // width field for the rest of the method.
        float width = r.width - 32f;
        Text(new Rect(x, r.y + 10f, 150f, 27f), "探索设备", bold, ink);
        // The overview button is drawn as primary while no device is selected (id < 0).
        if (Button(new Rect(r.xMax - 99f, r.y + 10f, 83f, 28f), "learnOverview", "全景 R", id < 0, true, true)) learning.Overview();
        for (int index = 0; index < 3; index++)
        {
            // Device buttons stack every 40 units from r.y + 49, so the third ends at r.y + 163,
            // above the rule at 176.
            if (Button(new Rect(x, r.y + 49f + index * 40f, width, 34f), learningDeviceActions[index], learningDeviceLabels[index], id == index)) learning.SelectStation(index);
        }
        Rule(x, r.y + 176f, width);
        if (!selected)
        {
            Text(new Rect(x, r.y + 188f, width, 29f), "从一台设备开始", bold, ink);
            Text(new Rect(x, r.y + 227f, width, 61f), "观察风、光、电池怎样协同。\n没有倒计时，也没有输赢；\n可以随时换天气、拆解设备。", small, muted);
            LearningIntroLine(x, r.y + 305f, "01", "选设备，观察构造与出力");
            LearningIntroLine(x, r.y + 347f, "02", "拆开部件，理解能量转换");
            LearningIntroLine(x, r.y + 389f, "03", "改天气，看电力怎样平衡");
            Text(new Rect(x, r.y + 437f, width, 25f), "教学仿真 · 非真实电站运行数据", small, teal);
            return;
        }
        var device = EnergyLearningCatalog.GetDevice(id);
        Text(new Rect(x, r.y + 187f, width * .53f, 29f), device.Title, bold, ink);
        // Picks the model output for the selected station; storage uses the signed BatteryMW.
        float output = id == 0 ? learning.Model.WindMW : id == 1 ? learning.Model.SolarMW : learning.Model.BatteryMW;
        // Only storage gets a direction prefix: below -.01 MW it takes the charging prefix,
        // otherwise the discharging one, and the magnitude is printed through Abs, so BatteryMW =
        // -3.24 shows the charging prefix with 3.2 MW.
        string flow = id == 2 ? (output < -.01f ? "充 " : "放 ") : "";
        Text(new Rect(x + width * .53f, r.y + 187f, width * .47f, 29f), flow + Mathf.Abs(output).ToString("0.0") + " MW", small, stationColors[id], TextAnchor.MiddleRight);
        Text(new Rect(x, r.y + 218f, width, 59f), device.Summary, small, muted);
        if (Button(new Rect(x, r.y + 284f, width, 37f), "explode", learning.Exploded ? "复原设备结构  E" : "拆解设备 · 看内部部件  E", true)) learning.ToggleExploded();
        Text(new Rect(x, r.y + 326f, width, 21f), "关键部件 / 点击阅读", small, muted);
        // At most six parts are shown, and a null Parts array counts as zero parts.
        int partCount = Mathf.Min(6, device.Parts == null ? 0 : device.Parts.Length);
        // Two columns with an 8-unit gutter: with the 256-unit content width each cell is 124
        // wide.
        float cell = (width - 8f) * .5f;
        for (int index = 0; index < partCount; index++)
        {
            // index % 2 picks the column and index / 2 the row, so part 3 lands in column 1, row
            // 1, at x + 132 and r.y + 386.
            Rect part = new Rect(x + (index % 2) * (cell + 8f), r.y + 350f + (index / 2) * 36f, cell, 30f);
            if (Button(part, "part" + index, (index + 1).ToString("00") + " " + device.Parts[index].Name, learning.SelectedPart == index, true, true)) learning.SelectPart(index);
        }
        Text(new Rect(x, r.y + 456f, width, 14f), "部件说明见下方 · 拆解仅为结构示意", tiny, muted);
    }

    /// <summary>
    /// Draws one numbered introduction step, with the number in the numeric font and the
    /// description 41 units to its right.
    /// </summary>
    private void LearningIntroLine(float x, float y, string number, string description)
    {
        Text(new Rect(x, y, 33f, 31f), number, numericSmall, teal);
        Text(new Rect(x + 41f, y + 1f, 215f, 28f), description, small, ink);
    }

    /// <summary>
    /// Right panel: weather buttons and readouts, the live power balance, state of charge, storage
    /// mode, load level and the demand response toggle. Each control forwards its index or toggle
    /// to Learning, and each button's selected state is read back from Learning or Model in the
    /// same pass.
    /// </summary>
    private void DrawLearningDispatchPanel(Rect r)
    {
        var learning = Game.Learning;
        var m = learning.Model;
        Panel(r, teal);
        float x = r.x + 16f;
        float width = r.width - 32f;
        Text(new Rect(x, r.y + 10f, width, 27f), "环境与调度", bold, ink);
        // Four weather buttons share the width with three 6-unit gaps: (256 - 18) / 4 = 59.5 each.
        float each = (width - 18f) / 4f;
        for (int index = 0; index < 4; index++)
        {
            // The loop index is both the weather id passed to SetWeather and the id whose name is
            // looked up.
            if (Button(new Rect(x + index * (each + 6f), r.y + 46f, each, 32f), "weather" + index, EnergyLearningCatalog.GetWeatherName(index), learning.Weather == index, true, true)) learning.SetWeather(index);
        }
        Text(new Rect(x, r.y + 84f, width, 55f), EnergyLearningCatalog.GetWeatherDetail(learning.Weather), small, muted);
        float metricWidth = width / 3f;
        LearningWeatherMetric(new Rect(x, r.y + 141f, metricWidth, 55f), "风速 m/s", m.WindSpeedMS.ToString("0.0"));
        LearningWeatherMetric(new Rect(x + metricWidth, r.y + 141f, metricWidth, 55f), "辐照 W/m²", m.IrradianceWM2.ToString("0"));
        LearningWeatherMetric(new Rect(x + metricWidth * 2f, r.y + 141f, metricWidth, 55f), "温度 °C", m.TemperatureC.ToString("0.0"));
        Rule(x, r.y + 199f, width);
        Text(new Rect(x, r.y + 202f, width, 26f), "实时功率平衡", bold, ink);
        float half = (width - 12f) * .5f;
        // Generation here is wind plus solar; battery and grid are shown separately below.
        LearningPowerMetric(new Rect(x, r.y + 229f, half, 45f), "风光发电 MW", m.WindMW + m.SolarMW, teal);
        LearningPowerMetric(new Rect(x + half + 12f, r.y + 229f, half, 45f), "实际负荷 MW", m.LoadMW, ink);
        // Signed values are split into a direction label and a magnitude: below -.01 the battery
        // is charging and the grid is exporting, otherwise discharging and importing.
        LearningPowerMetric(new Rect(x, r.y + 279f, half, 45f), m.BatteryMW < -.01f ? "电池充电 MW" : "电池放电 MW", Mathf.Abs(m.BatteryMW), stationColors[2]);
        // Grid import above .01 MW is coloured amber; export or a near-zero value uses the wind
        // accent.
        LearningPowerMetric(new Rect(x + half + 12f, r.y + 279f, half, 45f), m.GridMW < -.01f ? "余电上网 MW" : "外网购电 MW", Mathf.Abs(m.GridMW), m.GridMW > .01f ? amber : stationColors[0]);
        Text(new Rect(x, r.y + 329f, width, 23f), "储能电量  " + m.SocPercent.ToString("0") + "%", small, ink);
        // SocPercent is converted to 0..1, and Progress clamps anything outside that range.
        Progress(new Rect(x, r.y + 352f, width, 4f), m.SocPercent / 100f, teal);
        // (width - 15) / 4 leaves three 5-unit gaps between the four mode buttons.
        float modeWidth = (width - 15f) / 4f;
        for (int index = 0; index < 4; index++) if (Button(new Rect(x + index * (modeWidth + 5f), r.y + 363f, modeWidth, 28f), "storage" + index, learningStorageLabels[index], m.StorageMode == index, true, true)) learning.SetStorageMode(index);
        if (Button(new Rect(x, r.y + 400f, (width - 8f) * .5f, 27f), "load0", "正常负荷", m.LoadLevel == 0, true, true)) learning.SetLoadLevel(0);
        // The second load button starts at x + (width + 8) / 2, half the width plus half the
        // 8-unit gap, so both buttons are (width - 8) / 2 wide.
        if (Button(new Rect(x + (width + 8f) * .5f, r.y + 400f, (width - 8f) * .5f, 27f), "load1", "高峰负荷", m.LoadLevel == 1, true, true)) learning.SetLoadLevel(1);
        if (Button(new Rect(x, r.y + 436f, width, 28f), "demandResponse", m.DemandResponseEnabled ? "需求响应 开 · 减少 15% 负荷" : "需求响应 关 · 点击削峰", m.DemandResponseEnabled, true, true)) learning.ToggleDemandResponse();
    }

    /// <summary>
    /// Caption above and value below in the small numeric font; the value arrives already
    /// formatted.
    /// </summary>
    private void LearningWeatherMetric(Rect r, string label, string value)
    {
        Text(new Rect(r.x, r.y, r.width, 21f), label, small, muted);
        Text(new Rect(r.x, r.y + 19f, r.width, 35f), value, numericSmall, ink);
    }

    /// <summary>
    /// Same layout as LearningWeatherMetric, but formats a float to one decimal and takes the value
    /// colour.
    /// </summary>
    private void LearningPowerMetric(Rect r, string label, float value, Color color)
    {
        Text(new Rect(r.x, r.y, r.width, 20f), label, small, muted);
        Text(new Rect(r.x, r.y + 19f, r.width, 29f), value.ToString("0.0"), numericSmall, color);
    }

    /// <summary>
    /// Bottom panel split at dividerX: the left side shows the fixed five-step pipeline and a
    /// notice, and the right side explains the current selection and shows demand and exploration
    /// progress.
    /// </summary>
    private void DrawLearningProcess(Rect r)
    {
        var learning = Game.Learning;
        var m = learning.Model;
        Panel(r, teal);
        float dividerX = 424f;
        float x = r.x + 16f;
        Text(new Rect(x, r.y + 10f, dividerX - 32f, 27f), "通用 VPP / 软件协同链路", bold, ink);
        // Five chips and four 13-unit gaps fill the 392-unit left column: (424 - 32 - 52) / 5 = 68
        // per chip.
        float chipWidth = (dividerX - 32f - 52f) / 5f;
        for (int index = 0; index < 5; index++)
        {
            Rect chip = new Rect(x + index * (chipWidth + 13f), r.y + 45f, chipWidth, 29f);
            Fill(chip, new Color(.07f, .15f, .2f));
            Text(chip, learningPipeline[index], small, index == 2 ? teal : ink, TextAnchor.MiddleCenter);
            // Arrows sit in the gaps between chips, so only the first four chips get one.
            if (index < 4) Text(new Rect(chip.xMax, chip.y, 13f, 29f), "→", small, muted, TextAnchor.MiddleCenter);
        }
        Text(new Rect(x, r.y + 83f, dividerX - 32f, 44f), "本例使用预设工况与规则调度，未接现场设备。\n教学时间 ×60 · 示例容量与出力", small, muted);
        Fill(new Rect(r.x + dividerX, r.y + 15f, 1f, r.height - 30f), line);
        float rightX = r.x + dividerX + 18f;
        // rightWidth = (width - 48) - 424 - 36 = width - 508, the same width
        // GetLearningTypographyDiagnostics measures against.
        float rightWidth = r.width - dividerX - 36f;
        int selectedStation = learning.SelectedStation;
        string title;
        string detail;
        // Detail source: a valid selected part shows that part; a selected device without a valid
        // part shows its flow and role; no selected device shows the model's dispatch explanation.
        if (selectedStation >= 0 && selectedStation < 3)
        {
            var device = EnergyLearningCatalog.GetDevice(selectedStation);
            int part = learning.SelectedPart;
            if (part >= 0 && device.Parts != null && part < device.Parts.Length) { title = (part + 1).ToString("00") + " / " + device.Parts[part].Name; detail = device.Parts[part].Description; }
            else { title = device.Title + " / 能量如何参与调度"; detail = device.Flow + "  " + device.Role; }
        }
        else { title = "软件连接分散资源，协调发电、储能与可调负荷"; detail = m.DispatchExplanation; }
        Text(new Rect(rightX, r.y + 10f, rightWidth, 27f), title, bold, ink);
        Text(new Rect(rightX, r.y + 43f, rightWidth, 45f), detail, body, muted);
        Rule(rightX, r.y + 95f, rightWidth);
        // Shows requested and actual load side by side; the suffix depends only on the
        // DemandResponseEnabled flag.
        string demand = "请求负荷 " + m.RequestedLoadMW.ToString("0.0") + " → 实际 " + m.LoadMW.ToString("0.0") + " MW";
        Text(new Rect(rightX, r.y + 102f, rightWidth * .55f, 23f), demand + (m.DemandResponseEnabled ? " · 教学削减 15%" : " · 响应关闭"), small, teal);
        // Progress counters come from Learning and are printed against fixed totals of 3, 18 and
        // 4.
        Text(new Rect(rightX + rightWidth * .55f, r.y + 102f, rightWidth * .45f, 23f), "已看 " + learning.VisitedStationCount + "/3 设备 · " + learning.ExploredPartCount + "/18 部件 · " + learning.LearnedWeatherCount + "/4 天气", small, muted, TextAnchor.MiddleRight);
    }

    /// <summary>
    /// Projects each part's world point into the HUD and draws a numbered button there while the
    /// device is exploded. A marker is skipped when its point is behind the camera, when the
    /// 34-unit square leaves the band between the header (64) and the process panel (height - 152),
    /// or when it overlaps any blocker drawn earlier in the pass. Because the masks are blockers,
    /// markers only appear inside the viewport.
    /// </summary>
    private void DrawLearningPartMarkers()
    {
        var learning = Game.Learning;
        // Markers need an exploded device with a selected id of 0..2 and a scene camera; otherwise
        // nothing is drawn.
        if (!learning.Exploded || learning.SelectedStation < 0 || learning.SelectedStation > 2 || Game.World == null || Game.World.SceneCamera == null) return;
        var device = EnergyLearningCatalog.GetDevice(learning.SelectedStation);
        int partCount = Mathf.Min(6, device.Parts == null ? 0 : device.Parts.Length);
        for (int index = 0; index < partCount; index++)
        {
            Vector3 screen3 = Game.World.SceneCamera.WorldToScreenPoint(Game.World.InspectionPartWorldPoint(index));
            // z <= 0 means the point lies behind the camera, where the projected x and y do not
            // give a visible position.
            if (screen3.z <= 0f) continue;
            // screen3 is in physical pixels; the HUD draws in the same logical space as its mouse events.
            Vector2 screen = new Vector2(screen3.x / scale, (Screen.height - screen3.y) / scale);
            Rect marker = new Rect(screen.x - 17f, screen.y - 17f, 34f, 34f);
            if (marker.x < 0f || marker.y < 64f || marker.xMax > width || marker.yMax > height - 152f) continue;
            bool overlaps = false;
            // Rect.Overlaps is strict, so a marker that only touches a blocker's edge is still
            // drawn.
            for (int blocker = 0; blocker < blockers.Count && !overlaps; blocker++) overlaps = blockers[blocker].Overlaps(marker);
            if (overlaps) continue;
            // Marker buttons register as blockers themselves, so a later marker overlapping an
            // earlier one is skipped.
            if (Button(marker, "worldPart" + index, (index + 1).ToString("00"), learning.SelectedPart == index, true, false)) learning.SelectPart(index);
        }
    }

    /// <summary>
    /// Measures the tallest text each teaching box must hold and reports it against the box height
    /// the draw code uses (55, 59, 45), so overflow shows up as a measured value above its limit.
    /// The widths match the draw code: 256 is the side panel content width and width - 508 is the
    /// right half of the process panel. width and scale come from the last OnGUI pass.
    /// </summary>
    public string GetLearningTypographyDiagnostics()
    {
        if (!stylesReady) return "Typography has not rendered yet.";
        float maxWeather = 0f;
        float maxDevice = 0f;
        float maxLongDetail = 0f;
        for (int index = 0; index < 4; index++) maxWeather = Mathf.Max(maxWeather, MeasureTextHeight(small, EnergyLearningCatalog.GetWeatherDetail(index), 256f));
        for (int index = 0; index < 3; index++)
        {
            var device = EnergyLearningCatalog.GetDevice(index);
            maxDevice = Mathf.Max(maxDevice, MeasureTextHeight(small, device.Summary, 256f));
            maxLongDetail = Mathf.Max(maxLongDetail, MeasureTextHeight(body, device.Flow + "  " + device.Role, width - 508f));
            if (device.Parts != null) for (int part = 0; part < device.Parts.Length; part++) maxLongDetail = Mathf.Max(maxLongDetail, MeasureTextHeight(body, device.Parts[part].Description, width - 508f));
        }
        return "Teaching viewport(logical)=" + GetLearningSceneRect() + "; maximum weather=" + maxWeather.ToString("0.0") + "/55; device summary=" + maxDevice.ToString("0.0") + "/59; part/flow description=" + maxLongDetail.ToString("0.0") + "/45; side panels=" + LearningSideWidth + "+" + LearningSideWidth + "; bottom panel=136; labels use physical pixel fonts.";
    }

    public int SelectedDifficulty { get { return readyDifficulty; } }
    /// <summary>
    /// Looks up the physical-pixel centre of a button drawn in the latest pass; (-1, -1) means no
    /// button with that name was drawn. This includes game buttons behind an open modal, whose
    /// centres are cleared.
    /// </summary>
    public Vector2 GetActionCenter(string action)
    {
        Vector2 center;
        return actionCenters.TryGetValue(action, out center) ? center : new Vector2(-1, -1);
    }
    private void OnEnable() { if (!Game) Game = GetComponent<EnergyIslandGame>(); }

    /// <summary>
    /// Unity calls this once per GUI event, so the blockers and action centres are rebuilt on every
    /// call. The order is: resolve Game, stop unless the teaching view is active or a Simulation
    /// exists, pass the raw event to HandleDisplayInput, build styles once, save GUI state, compute
    /// scale and logical size, rescale fonts, draw, then hand the event to the matching input
    /// handler with a pointer-over-HUD flag. The finally block restores the matrix, colours and
    /// enabled state even when drawing throws.
    /// </summary>
    private void OnGUI()
    {
        if (!Game) Game = GetComponent<EnergyIslandGame>();
        if (!Game) return;
        bool learning = Game.Learning != null && Game.Learning.Active;
        // Outside the teaching view the game branch below dereferences Simulation, so it is only
        // reached with a Simulation present.
        if (!learning && Game.Simulation == null) return;
        // Receives the event before any HUD control is drawn in this pass.
        Game.HandleDisplayInput(Event.current);
        if (!stylesReady) InitialiseStyles();
        Matrix4x4 previousMatrix = GUI.matrix;
        Color previousColor = GUI.color;
        Color previousBackground = GUI.backgroundColor;
        Color previousContent = GUI.contentColor;
        bool previousEnabled = GUI.enabled;
        // The raw pointer and delta are captured before drawing and passed on unscaled, together
        // with scale, so the input handlers get physical values.
        Vector2 rawPointer = Event.current.mousePosition;
        Vector2 rawDelta = Event.current.delta;
        // For example, 1280×1024 gives min(1, 1.42) = 1 and a 1280×1024 logical space, while
        // 3840×2160 gives 3 and a 1280×720 logical space.
        scale = Mathf.Max(.25f, Mathf.Min(Screen.width / 1280f, Screen.height / 720f));
        width = Screen.width / scale;
        height = Screen.height / scale;
        // Must follow the scale update so every style's pixel font size matches this pass.
        ConfigurePixelTypography();
        pointer = rawPointer / scale;
        // Both collections are refilled by the drawing below; entries from the previous event must
        // not carry over.
        blockers.Clear(); actionCenters.Clear();
        // Modal covers the help overlay and the paused, won and lost phases; it never applies in
        // the teaching view.
        bool modal = !learning && (Game.HelpOpen || Game.Simulation.State == EnergyShiftSimulation.Phase.Paused || Game.Simulation.State == EnergyShiftSimulation.Phase.Won || Game.Simulation.State == EnergyShiftSimulation.Phase.Lost);
        try
        {
            // Scales all Fill drawing and GUI.Button hit tests from logical units to pixels; Text
            // bypasses it with the identity matrix.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));
            GUI.contentColor = Color.white;
            GUI.backgroundColor = Color.white;
            GUI.color = Color.white;
            if (learning)
            {
                GUI.enabled = previousEnabled;
                DrawLearning();
                bool learningPointer = false;
                // The pointer counts as over the HUD when any blocker contains it, including the
                // four viewport masks.
                for (int blocker = 0; blocker < blockers.Count && !learningPointer; blocker++) learningPointer = blockers[blocker].Contains(pointer);
                // Teaching input is handled here and the method returns before any game drawing;
                // the finally block still restores GUI state.
                Game.Learning.HandleInput(Event.current, rawPointer, rawDelta, scale, learningPointer);
                return;
            }
            // While a modal is open, the header and game controls are drawn with GUI.enabled
            // false, so they show inactive colours and never report clicks.
            GUI.enabled = previousEnabled && !modal;
            DrawHeader();
            // The Ready phase shows the start menu; every other phase draws the live game, with an
            // overlay added below when modal.
            if (Game.Simulation.State == EnergyShiftSimulation.Phase.Ready) DrawReady(); else DrawGame();
            GUI.enabled = previousEnabled;
            if (modal)
            {
                // Full-screen translucent fill that dims the game behind the overlay; it adds no
                // blocker, because the modal flag alone captures the pointer.
                Fill(new Rect(0, 0, width, height), new Color(.008f, .026f, .045f, .70f));
                // Clears the centres recorded by the disabled game controls, so GetActionCenter
                // reports only the overlay's buttons.
                actionCenters.Clear();
                // Help takes precedence over pause and results when both apply.
                if (Game.HelpOpen) DrawHelp(); else if (Game.Simulation.State == EnergyShiftSimulation.Phase.Paused) DrawPause(); else DrawResult();
            }
            // With a modal open every pointer event counts as captured; otherwise only events over
            // a blocker do.
            bool captured = modal;
            for (int index = 0; index < blockers.Count && !captured; index++) captured = blockers[index].Contains(pointer);
            Game.HandleInput(Event.current, rawPointer, rawDelta, scale, captured);
        }
        finally { GUI.matrix = previousMatrix; GUI.color = previousColor; GUI.backgroundColor = previousBackground; GUI.contentColor = previousContent; GUI.enabled = previousEnabled; }
    }

    /// <summary>
    /// Game header bar; the six command buttons span 562 units from commandsLeft = width - 586,
    /// ending 24 units from the right edge.
    /// </summary>
    private void DrawHeader()
    {
        Rect bar = new Rect(0, 0, width, 64);
        blockers.Add(bar);
        Fill(bar, new Color(.018f, .045f, .07f, .97f));
        Fill(new Rect(0, 63, width, 1), line);
        Fill(new Rect(24, 17, 29, 29), teal);
        Text(new Rect(24, 15, 29, 31), "E", numericSmall, panel, TextAnchor.MiddleCenter);
        Text(new Rect(65, 8, 240, 33), "能源岛", heading, ink);
        Text(new Rect(66, 38, 325, 18), "ENERGY ISLAND  /  DISPATCH SURVIVAL", tiny, muted);
        float commandsLeft = width - 586;
        if (Button(new Rect(commandsLeft, 15, 78, 34), "help", "玩法  H", false)) Game.ToggleHelp();
        if (Button(new Rect(commandsLeft + 86, 15, 78, 34), "sound", Game.Muted ? "声音  关" : "声音  开", false)) Game.ToggleSound();
        int fps = Game.World != null ? Game.World.targetFrameRate : 30;
        if (Button(new Rect(commandsLeft + 172, 15, 92, 34), "quality", fps + " FPS  F", false)) Game.ToggleQuality();
        // Pause is enabled only while Running or Paused, so the same button both pauses and
        // resumes.
        bool canPause = Game.Simulation.State == EnergyShiftSimulation.Phase.Running || Game.Simulation.State == EnergyShiftSimulation.Phase.Paused;
        if (Button(new Rect(commandsLeft + 272, 15, 78, 34), "pause", "暂停  ‖", false, canPause)) Game.TogglePause();
        if (Button(new Rect(commandsLeft + 358, 15, 118, 34), "fullscreen", Game.IsFullscreen ? "窗口  F11" : "全屏  F11", true)) Game.ToggleFullscreen();
        if (Button(new Rect(commandsLeft + 484, 15, 78, 34), "quit", "退出", false)) Game.QuitGame();
    }

    /// <summary>
    /// Start screen: a 602-unit panel on the left with goals, the scenario switcher, the difficulty
    /// choice and the start and exploration buttons, plus control hints and the best score at the
    /// lower right.
    /// </summary>
    private void DrawReady()
    {
        // Centres the panel vertically but never above 80, below the 64-unit header; at a logical
        // height of 720, (720 - 602) / 2 = 59, so y becomes 80.
        float y = Mathf.Max(80f, (height - 602f) * .5f);
        Rect r = new Rect(24, y, 492, 602);
        Panel(r, teal);
        Text(new Rect(r.x + 26, y + 20, 440, 23), "离网运行  /  一座岛，一次调度班次", small, teal);
        Text(new Rect(r.x + 24, y + 59, 91, 49), "最后", large, ink);
        Text(new Rect(r.x + 117, y + 39, 156, 82), "180", numericHero, ink);
        Text(new Rect(r.x + 252, y + 59, 61, 49), "秒", large, ink);
        Text(new Rect(r.x + 26, y + 121, 440, 49), "读懂天气，选择何时冒险。\n接管风电、光伏与储能，守到主网重连。", body, muted);
        Rule(r.x + 26, y + 177, 440);
        Goal(r.x + 26, y + 190, "01", "保住电网，积累稳供奖励", "选站后 E 抢修、U 升级；连续供电提高得分倍率。");
        Goal(r.x + 26, y + 252, "02", "支援订单：有把握再接", "接单会增加负荷，成功得奖金；拒绝或忽略无惩罚。");
        Goal(r.x + 26, y + 314, "03", "Q / W 救场，要留好资源", "Q 用电量加强放电；W 花资金削减基础负荷。");
        Text(new Rect(r.x + 26, y + 382, 291, 26), "本局情景 · " + Game.SelectedScenarioName, bold, ink);
        if (Button(new Rect(r.x + 329, y + 376, 137, 36), "scenarioNext", "切换天气  →", false)) Game.NextScenario();
        Text(new Rect(r.x + 26, y + 415, 440, 23), "3 种天气情景 · 同局复盘，新情景改变节奏", small, muted);
        float mode = y + 448f;
        // The difficulty buttons only update readyDifficulty; the choice reaches the game when
        // start is pressed.
        if (Button(new Rect(r.x + 26, mode, 215, 38), "difficultyStandard", "标准 / 首次推荐", readyDifficulty == 0)) readyDifficulty = 0;
        if (Button(new Rect(r.x + 251, mode, 215, 38), "difficultyChallenge", "挑战 / 更高压力", readyDifficulty == 1)) readyDifficulty = 1;
        if (Button(new Rect(r.x + 26, y + 497, 440, 46), "start", "接管能源岛     ENTER  →", true)) Game.StartGame(readyDifficulty);
        // Enabled only when a Learning object exists, because the click calls Game.Learning.Enter.
        if (Button(new Rect(r.x + 26, y + 552, 440, 38), "learn", "自由探索虚拟电厂  →", false, Game.Learning != null, false)) Game.Learning.Enter();
        Text(new Rect(width - 394, height - 144, 370, 39), "风电 × 光伏 × 储能", heading, ink, TextAnchor.MiddleRight);
        Text(new Rect(width - 494, height - 101, 470, 44), "鼠标拖动旋转 · 滚轮缩放 · R 返回全景\n空格暂停 · H 玩法 · F11 / Alt+Enter 全屏", small, muted, TextAnchor.MiddleRight);
        // The best score line appears only once a positive best exists.
        if (Game.BestScore > 0) Text(new Rect(width - 394, height - 43, 370, 28), "你的最佳记录  " + Game.BestScore.ToString("N0") + " 分", bold, teal, TextAnchor.MiddleRight);
    }

    /// <summary>
    /// Live game screen: a top row of four metrics and a progress bar, the supply and two emergency
    /// cards on the left, the event and contract cards on the right, and three station cards and
    /// the footer along the bottom. Every value is read from Simulation in this pass, and each
    /// button forwards to a Game command.
    /// </summary>
    private void DrawGame()
    {
        var s = Game.Simulation;
        float y = 78, gap = 12, wide = width - 48, tile = 218;
        // Three equal tiles share what the 218-unit clock tile and three 12-unit gaps leave: at
        // width 1280, (1232 - 218 - 36) / 3 = 326, and the last tile ends at 1256, 24 units from
        // the edge.
        float metricWidth = (wide - tile - gap * 3f) / 3f;
        // The clock's remaining time is clamped at zero and turns amber below 25 seconds.
        Metric(new Rect(24, y, tile, 86), "距离主网重连", Clock(Mathf.Max(0, s.Duration - s.Elapsed)), s.Duration - s.Elapsed < 25 ? amber : ink, "坚持到 00:00 即可通关");
        // Below 35% integrity the value turns red and the hint switches to the urgent message.
        Metric(new Rect(24 + tile + gap, y, metricWidth, 86), "电网完整度", s.Integrity.ToString("0") + "%", s.Integrity < 35 ? red : teal, s.Integrity < 35 ? "紧急：补足供电缺口" : "缺电会损伤电网");
        Metric(new Rect(24 + tile + gap * 2 + metricWidth, y, metricWidth, 86), "调度资金", "¥ " + s.Credits.ToString("N0"), ink, "供电获得收益 · 抢修 / 升级");
        Metric(new Rect(24 + tile + gap * 3 + metricWidth * 2, y, metricWidth, 86), "本局得分  ×" + s.ScoreMultiplier.ToString("0.00"), s.Score.ToString("N0"), amber, "连续稳供 " + s.StableSeconds.ToString("0") + " 秒 · 倍率加分");
        // The Duration guard draws an empty bar instead of dividing by zero.
        Progress(new Rect(24, y + 89, width - 48, 3), s.Duration > 0 ? s.Elapsed / s.Duration : 0, teal);
        Text(new Rect(24, 174, 470, 24), s.ScenarioName + "  /  " + s.StageName, small, ink);
        Text(new Rect(width - 476, 174, 452, 24), "支援完成 " + s.ContractsCompleted + " 单  ·  最长稳供 " + s.BestStableSeconds.ToString("0") + " 秒", small, teal, TextAnchor.MiddleRight);

        // Station cards start 185 units above the bottom and are 140 tall, so they end 45 above
        // it, clear of the 33-unit footer.
        float bottom = height - 185;
        float top = 206;
        DrawSupply(new Rect(24, top, 220, 112));
        DrawEmergency(new Rect(24, top + 120, 220, 88), true);
        DrawEmergency(new Rect(24, top + 216, 220, 88), false);
        DrawEvent(new Rect(width - 294, top, 270, 144));
        DrawContract(new Rect(width - 294, top + 152, 270, 164));
        // The centre column lies between the 220-wide left cards, which end at 244, and the right
        // cards, which start at width - 294.
        float centerLeft = 260, centerWidth = width - 570;
        if (Button(new Rect(centerLeft + centerWidth * .5f - 66, bottom - 72, 132, 29), "overview", "返回全景  R", false)) Game.ViewOverview();
        DrawActionNotice(new Rect(centerLeft + 10, bottom - 36, centerWidth - 20, 30));
        // Three station cards with two 12-unit gaps fill width - 48: each is (width - 72) / 3,
        // about 402.7 at width 1280.
        float spacing = (width - 72f) / 3f;
        for (int i = 0; i < 3; i++) DrawStation(new Rect(24 + i * (spacing + 12), bottom, spacing, 140), i);
        DrawFooter();
    }

    /// <summary>
    /// Shows supply over demand as numbers, two bars scaled to the larger of the two values, and a
    /// one-line status.
    /// </summary>
    private void DrawSupply(Rect r)
    {
        var s = Game.Simulation;
        Panel(r);
        float x = r.x + 17, width = r.width - 34;
        Text(new Rect(x, r.y + 8, width, 23), "供给 / 需求  MW", small, muted);
        Text(new Rect(x, r.y + 31, width, 35), s.Supply.ToString("0.0") + " / " + s.Demand.ToString("0.0"), numericSmall, ink);
        // range is at least 1 so the bars never divide by zero; supply 12 and demand 15 give bars
        // of .8 and 1.
        float range = Mathf.Max(1, Mathf.Max(s.Demand, s.Supply));
        Progress(new Rect(x, r.y + 66, width, 4), s.Supply / range, teal);
        Progress(new Rect(x, r.y + 74, width, 4), s.Demand / range, amber);
        // margin counts only wind and solar against demand, so it measures the renewable surplus
        // without the battery.
        float margin = s.WindPower + s.SolarPower - s.Demand;
        string state; Color color = teal;
        // The status is chosen in priority order: a deficit (Balance below -.1) in red, then a
        // renewable surplus above .1, then battery discharge above .1, else balanced. With Balance
        // at -2.5 the deficit line shows 2.5 MW even if renewables exceed demand.
        if (s.Balance < -.1f) { state = "供电缺口 " + (-s.Balance).ToString("0.0") + " MW"; color = red; }
        else if (margin > .1f) state = "发电富余 " + margin.ToString("0.0") + " MW";
        else if (s.BatteryPower > .1f) state = "储能支援 " + s.BatteryPower.ToString("0.0") + " MW";
        else state = "供需平衡";
        Text(new Rect(x, r.y + 82, width, 28), state, bold, color);
    }

    /// <summary>
    /// Event card: the title and detail come from Simulation and are drawn in fixed boxes under an
    /// amber caption.
    /// </summary>
    private void DrawEvent(Rect r)
    {
        var s = Game.Simulation;
        Panel(r, amber);
        float x = r.x + 17, width = r.width - 34;
        Text(new Rect(x, r.y + 8, width, 23), "电台预警", small, amber);
        Text(new Rect(x, r.y + 31, width, 48), s.EventTitle, bold, ink);
        Text(new Rect(x, r.y + 82, width, 59), s.EventDetail, small, muted);
    }

    /// <summary>
    /// Draws the burst (Q) card when burst is true and the demand response (W) card otherwise,
    /// reading the matching timers, availability and costs from Simulation.
    /// </summary>
    private void DrawEmergency(Rect r, bool burst)
    {
        var s = Game.Simulation;
        float remaining = burst ? s.BurstSeconds : s.ResponseSeconds;
        float cooldown = burst ? s.BurstCooldown : s.ResponseCooldown;
        bool canUse = burst ? s.CanBurst : s.CanRespond;
        Panel(r, remaining > 0 ? teal : line);
        string label = burst ? "Q  紧急调频" : "W  需求响应";
        // An active effect replaces the label with its remaining seconds rounded up (3.2 becomes
        // 4); otherwise a running cooldown appends its rounded-up seconds to the key label.
        if (remaining > 0) label = (burst ? "调频生效  " : "响应生效  ") + Mathf.CeilToInt(remaining) + " 秒";
        else if (cooldown > 0) label += " · " + Mathf.CeilToInt(cooldown) + "s";
        Rect action = new Rect(r.x + 12, r.y + 8, r.width - 24, 31);
        // primary and enabled both follow canUse, so an unusable card shows the inactive button
        // colours.
        if (Button(action, burst ? "burst" : "response", label, canUse, canUse)) { if (burst) Game.BatteryBurst(); else Game.DemandResponse(); }
        // When the button is disabled, its label is drawn again in the button style over the
        // greyed label Button drew: teal while the effect is active, muted otherwise.
        if (!canUse)
        {
            bool old = GUI.enabled;
            try { GUI.enabled = true; Text(action, label, button, remaining > 0 ? teal : muted, TextAnchor.MiddleCenter); } finally { GUI.enabled = old; }
        }
        string detail = burst ? "耗 " + s.BurstEnergyCost.ToString("0.0") + " MWh · 电量 " + s.BatteryPercent.ToString("0") + "%\n10 秒加强放电上限" : "花费 ¥" + s.ResponseCost + " · 当前 ¥" + s.Credits.ToString("0") + "\n12 秒降低基础负荷";
        // Detail priority: a storage fault overrides the burst card first; then a running cooldown
        // with no active effect; then, only in the Running phase, missing resources with nothing
        // active or cooling down. Otherwise the cost line built above stays.
        if (burst && s.Faulted[2]) detail = "储能故障，先抢修\n恢复后才可使用调频";
        else if (cooldown > 0 && remaining <= 0) detail = "冷却 " + Mathf.CeilToInt(cooldown) + " 秒后可用\n" + (burst ? "为下一次险情保存电量" : "为下一次响应预留 ¥" + s.ResponseCost);
        else if (!canUse && remaining <= 0 && cooldown <= 0 && s.State == EnergyShiftSimulation.Phase.Running) detail = burst ? "电量不足，先给电池充电\n至少需要 2.2 MWh" : "资金不足，继续供电获得收益\n需要 ¥" + s.ResponseCost;
        Text(new Rect(r.x + 13, r.y + 43, r.width - 26, 42), detail, small, remaining > 0 ? teal : muted);
    }

    /// <summary>
    /// Contract card with four states checked in order: an open offer (countdown, accept and
    /// decline), an active contract (time left, progress and stress bars), a past contract whose
    /// reward is still above zero (title and detail), or the default explanation.
    /// </summary>
    private void DrawContract(Rect r)
    {
        var s = Game.Simulation;
        Panel(r, s.ContractAvailable ? amber : s.ContractActive ? teal : line);
        float x = r.x + 15;
        float width = r.width - 30;
        string head = s.ContractAvailable ? "接单窗口 " + Mathf.CeilToInt(s.ContractOfferSeconds) + "s" : s.ContractActive ? "支援执行中" : "自愿支援订单";
        Text(new Rect(x, r.y + 8, width, 24), head, small, s.ContractAvailable ? amber : teal);
        if (s.ContractAvailable)
        {
            Text(new Rect(x, r.y + 34, width, 24), s.ContractTitle, bold, ink);
            Text(new Rect(x, r.y + 63, width, 43), s.ContractDetail, small, muted);
            float column = (width - 8f) * .5f;
            if (Button(new Rect(x, r.y + 117, column, 33), "contractAccept", "接单  +¥" + s.ContractReward, true)) Game.AcceptContract();
            if (Button(new Rect(x + column + 8f, r.y + 117, column, 33), "contractDecline", "拒绝 / 无惩罚", false)) Game.DeclineContract();
        }
        else if (s.ContractActive)
        {
            Text(new Rect(x, r.y + 34, width, 24), s.ContractTitle, bold, ink);
            Text(new Rect(x, r.y + 64, width, 24), "剩余 " + Mathf.CeilToInt(s.ContractSeconds) + " 秒  ·  成功 +¥" + s.ContractReward, small, ink);
            Progress(new Rect(x, r.y + 92, width, 7), s.ContractProgress, teal);
            // Stress is shown as a percentage and turns red above .6; the bar below uses the same
            // threshold.
            Text(new Rect(x, r.y + 107, width, 25), "缺供压力 " + (s.ContractStress * 100).ToString("0") + "% · 满格失败", small, s.ContractStress > .6f ? red : muted);
            Progress(new Rect(x, r.y + 139, width, 6), s.ContractStress, s.ContractStress > .6f ? red : amber);
        }
        else if (s.ContractReward > 0)
        {
            Text(new Rect(x, r.y + 34, width, 24), s.ContractTitle, bold, ink);
            Text(new Rect(x, r.y + 65, width, 68), s.ContractDetail, small, muted);
            Text(new Rect(x, r.y + 137, width, 24), "本局已交付 " + s.ContractsCompleted + " 单", small, teal);
        }
        else
        {
            Text(new Rect(x, r.y + 39, width, 27), "有余量，再接支援", bold, ink);
            Text(new Rect(x, r.y + 77, width, 74), "支援会增加额外负荷。\n有余量再接，没把握可以拒绝。\n先保住岛，再争取额外奖金。", small, muted);
        }
    }

    /// <summary>
    /// Shows the last action message in the centre column while its timer is positive and the text
    /// is non-empty, with a teal frame for success and amber for failure.
    /// </summary>
    private void DrawActionNotice(Rect r)
    {
        if (Game.ActionNoticeSeconds <= 0f || string.IsNullOrEmpty(Game.ActionNotice)) return;
        Panel(r, Game.ActionSucceeded ? teal : amber);
        Text(new Rect(r.x + 12f, r.y + 3f, r.width - 24f, r.height - 6f), Game.ActionNotice, notice, Game.ActionSucceeded ? ink : amber, TextAnchor.MiddleCenter);
    }

    /// <summary>
    /// Draws station card i: selection, fault and repair status, the power readout, mode buttons or
    /// a hint line, and repair and upgrade buttons whose enabled state is worked out from credits,
    /// fault and repair timer.
    /// </summary>
    private void DrawStation(Rect r, int i)
    {
        var s = Game.Simulation;
        bool selected = Game.SelectedStation == i;
        bool broken = s.Faulted[i];
        float repair = s.RepairSeconds[i];
        Color accent = broken ? red : stationColors[i];
        // The frame takes the accent when the station is selected or faulted; a faulted station's
        // accent is red regardless of selection.
        Panel(r, selected || broken ? accent : line);
        float x = r.x + 16, width = r.width - 32;
        Text(new Rect(x, r.y + 4, 112, 18), stationLabels[i], tiny, muted);
        // Status priority: a repair in progress, then a fault, then normal operation.
        string status = repair > 0 ? "抢修中 " + repair.ToString("0.0") + "s" : broken ? "设备故障" : "运行正常";
        Text(new Rect(r.xMax - 145, r.y + 2, 127, 21), status, small, accent, TextAnchor.MiddleRight);
        if (Button(new Rect(x, r.y + 23, 172, 28), "station" + i, "[" + (i + 1) + "] " + stationNames[i], selected, true, true)) Game.SelectStation(i);
        // Wind and solar show megawatts; storage shows its charge percentage, and its flow goes on
        // the detail line.
        string power = i == 0 ? s.WindPower.ToString("0.0") + " MW" : i == 1 ? s.SolarPower.ToString("0.0") + " MW" : s.BatteryPercent.ToString("0") + "%";
        Text(new Rect(r.xMax - 147, r.y + 21, 130, 34), power, numericSmall, accent, TextAnchor.MiddleRight);
        string detail = i == 2 ? "Lv." + s.Level[i] + " · " + BatteryFlow(s.BatteryPower) : "设备等级  Lv." + s.Level[i];
        Text(new Rect(x, r.y + 53, width, 21), detail, small, muted);
        if (i == 2)
        {
            float modeWidth = (width - 15) / 4;
            BatteryButton(new Rect(x, r.y + 74, modeWidth, 25), EnergyShiftSimulation.StorageMode.Auto, "自动");
            BatteryButton(new Rect(x + modeWidth + 5, r.y + 74, modeWidth, 25), EnergyShiftSimulation.StorageMode.Charge, "充电");
            BatteryButton(new Rect(x + (modeWidth + 5) * 2, r.y + 74, modeWidth, 25), EnergyShiftSimulation.StorageMode.Discharge, "放电");
            BatteryButton(new Rect(x + (modeWidth + 5) * 3, r.y + 74, modeWidth, 25), EnergyShiftSimulation.StorageMode.Hold, "待机");
        }
        else Text(new Rect(x, r.y + 77, width, 22), broken ? "故障导致停机，抢修可恢复出力。" : i == 0 ? "随风力变化出力 · 升级提高容量" : "随日照变化出力 · 云层会削弱发电", small, broken ? red : muted);
        float actionWidth = (width - 9) * .5f;
        string repairLabel = repair > 0 ? "抢修中 · " + repair.ToString("0.0") + "s" : broken ? "抢修 E · ¥" + s.RepairCost(i).ToString("0") : "设备正常";
        // Repair needs a fault, no repair already running and at least RepairCost(i) in credits.
        bool canRepair = broken && repair <= 0 && s.Credits >= s.RepairCost(i);
        if (Button(new Rect(x, r.y + 104, actionWidth, 28), "repair" + i, repairLabel, broken, canRepair, true)) Game.Repair(i);
        // An UpgradeCost of zero or less means no further level; upgrading also needs enough
        // credits and a working station that is not under repair.
        bool canUpgrade = s.UpgradeCost(i) > 0 && s.Credits >= s.UpgradeCost(i) && !broken && repair <= 0;
        string upgradeLabel = s.UpgradeCost(i) <= 0 ? "已达最高等级" : "升级 U · ¥" + s.UpgradeCost(i).ToString("0");
        if (Button(new Rect(x + actionWidth + 9, r.y + 104, actionWidth, 28), "upgrade" + i, upgradeLabel, false, canUpgrade, true)) Game.Upgrade(i);
    }

    /// <summary>
    /// Mode button for the storage card; its action name is "mode" plus the enum name (for example
    /// modeAuto), and it is primary while that mode is current.
    /// </summary>
    private void BatteryButton(Rect r, EnergyShiftSimulation.StorageMode mode, string label)
    {
        if (Button(r, "mode" + mode, label, Game.Simulation.Mode == mode, true, true)) Game.SetBattery(mode);
    }

    /// <summary>
    /// Footer key reference bar, registered as a blocker so clicks on it count as HUD input.
    /// </summary>
    private void DrawFooter()
    {
        Rect bar = new Rect(0, height - 33, width, 33);
        blockers.Add(bar);
        Fill(bar, new Color(.018f, .045f, .07f, .97f));
        Text(new Rect(24, height - 30, width - 48, 28), "1 / 2 / 3 选站    E 抢修    U 升级    Q 调频    W 响应    B 储能    空格 暂停    R 全景    H 玩法    F11 全屏", small, ink, TextAnchor.MiddleCenter);
    }

    /// <summary>
    /// Centred pause overlay; its buttons reuse the header's pause and help action names, whose
    /// centres were cleared before the overlay was drawn.
    /// </summary>
    private void DrawPause()
    {
        Rect r = new Rect((width - 456) * .5f, (height - 360) * .5f, 456, 360);
        Panel(r, teal);
        Text(new Rect(r.x + 28, r.y + 23, 400, 19), "DISPATCH ON HOLD", tiny, teal);
        Text(new Rect(r.x + 28, r.y + 59, 400, 51), "调度已暂停", large, ink);
        Text(new Rect(r.x + 28, r.y + 119, 400, 51), "时间已经冻结。准备好后，\n继续守住这座岛。", body, muted);
        if (Button(new Rect(r.x + 28, r.y + 181, 400, 47), "pause", "继续调度    SPACE / ESC", true)) Game.TogglePause();
        if (Button(new Rect(r.x + 28, r.y + 239, 195, 40), "help", "查看玩法  H", false)) Game.ToggleHelp();
        if (Button(new Rect(r.x + 233, r.y + 239, 195, 40), "menu", "回到主菜单", false)) Game.ToMenu();
        Text(new Rect(r.x + 28, r.y + 304, 400, 24), "窗口失去焦点时，也会自动暂停", small, muted, TextAnchor.MiddleCenter);
    }

    /// <summary>
    /// Centred 800×610 help overlay; the Q and W rows take their text from Simulation, and the
    /// other rows are fixed.
    /// </summary>
    private void DrawHelp()
    {
        Rect r = new Rect((width - 800) * .5f, (height - 610) * .5f, 800, 610);
        Panel(r, teal);
        Text(new Rect(r.x + 30, r.y + 18, 740, 26), "调度手册 / 一分钟上手", small, teal);
        Text(new Rect(r.x + 30, r.y + 47, 740, 52), "守住电网，也要知道何时冒险", large, ink);
        Text(new Rect(r.x + 30, r.y + 105, 740, 51), "供给不足会损伤电网，完整度归零即失败。撑过 180 秒即可通关。\n先保基础供电，再选择支援订单；救场技能需要资源，也有冷却。", body, muted);
        Rule(r.x + 30, r.y + 161, 740);
        HelpRow(r.x + 30, r.y + 174, "1 / 2 / 3", "选站 → E 抢修 / U 升级", "也可点击设备或底部按钮；B 切换自动、充电、放电、待机。");
        HelpRow(r.x + 30, r.y + 236, "接单 / 拒绝", "自愿支援：多一份奖金，也多一份负荷", "拒绝或忽略无惩罚；接单后持续供电，缺供压力满格则订单失败。");
        HelpRow(r.x + 30, r.y + 298, "Q", "紧急调频 / 用电量换救场能力", Game.Simulation.BurstDescription);
        HelpRow(r.x + 30, r.y + 360, "W", "需求响应 / 花资金暂缓压力", Game.Simulation.ResponseDescription);
        HelpRow(r.x + 30, r.y + 422, "连续稳供", "保持供需平衡，提高得分倍率", "缺电会打断连续稳供。观察右上倍率，结算可查看本局最长纪录。");
        Text(new Rect(r.x + 30, r.y + 492, 740, 47), "拖动旋转 / 滚轮缩放 / R 或 0 全景 · 空格 / ESC 暂停\nH 玩法 · M 声音 · F 30/60 FPS · F11 / Alt+Enter 全屏", small, ink);
        if (Button(new Rect(r.x + 30, r.y + 549, 740, 42), "help", "明白了，返回    H / ESC", true)) Game.ToggleHelp();
    }

    /// <summary>
    /// Result overlay for won or lost runs: the outcome, stars and score, six statistic cells, the
    /// scenario line and buttons to retry, start a new scenario or return to the menu.
    /// </summary>
    private void DrawResult()
    {
        var s = Game.Simulation;
        bool won = s.State == EnergyShiftSimulation.Phase.Won;
        Rect r = new Rect((width - 720) * .5f, (height - 602) * .5f, 720, 602);
        Color accent = won ? teal : amber;
        Panel(r, accent);
        Text(new Rect(r.x + 32, r.y + 23, 656, 20), won ? "主网重连成功 / 班次结算" : "供电中断 / 班次结算", small, accent);
        Text(new Rect(r.x + 32, r.y + 53, 656, 53), won ? "你守住了这座岛。" : "这次，电网没能撑住。", large, ink);
        string stars = "";
        // Three symbols, the first Stars of them filled, separated by three spaces with none after
        // the last; Stars = 2 gives two filled and one empty.
        for (int i = 0; i < 3; i++) stars += (i < s.Stars ? "★" : "☆") + (i < 2 ? "   " : "");
        Text(new Rect(r.x + 32, r.y + 108, 300, 51), stars, large, accent);
        Text(new Rect(r.x + 365, r.y + 110, 278, 45), s.Score.ToString("N0"), numeric, ink, TextAnchor.MiddleRight);
        Text(new Rect(r.x + 654, r.y + 125, 34, 26), "分", small, muted, TextAnchor.MiddleRight);
        Rule(r.x + 32, r.y + 177, 656);
        // need is the total demanded energy; the rate is served over need, or 0 when need is at
        // most .001. Served 90 and unserved 10 give 90.0%.
        float need = s.ServedEnergy + s.UnservedEnergy;
        // Elapsed is capped at Duration for display.
        ResultCell(new Rect(r.x + 32, r.y + 194, 207, 76), "守护时间", Mathf.Min(s.Duration, s.Elapsed).ToString("0") + " / 180 秒");
        ResultCell(new Rect(r.x + 257, r.y + 194, 207, 76), "需求满足率", (need > .001f ? s.ServedEnergy / need * 100 : 0).ToString("0.0") + "%");
        ResultCell(new Rect(r.x + 482, r.y + 194, 206, 76), "电网完整度", s.Integrity.ToString("0") + "%");
        ResultCell(new Rect(r.x + 32, r.y + 281, 207, 76), "完成支援订单", s.ContractsCompleted + " 单");
        ResultCell(new Rect(r.x + 257, r.y + 281, 207, 76), "最佳连续稳供", s.BestStableSeconds.ToString("0") + " 秒");
        ResultCell(new Rect(r.x + 482, r.y + 281, 206, 76), "完成抢修", s.RepairsCompleted + " 次");
        string seed = s.ScenarioName + " · " + (s.Difficulty == 0 ? "标准" : "挑战") + " · 情景码 " + s.Seed;
        Text(new Rect(r.x + 32, r.y + 375, 400, 23), seed, small, muted);
        Text(new Rect(r.x + 428, r.y + 373, 260, 28), "最佳得分 " + Game.BestScore.ToString("N0"), bold, teal, TextAnchor.MiddleRight);
        Text(new Rect(r.x + 32, r.y + 415, 656, 34), won ? "想刷新记录？多完成一单，或守住更长的稳供连击。" : "同局复盘：先保障电网，留好抢修资金与 Q / W 救场资源。", body, muted);
        if (Button(new Rect(r.x + 32, r.y + 468, 322, 48), "restart", "同局重试   ENTER", true)) Game.Restart();
        if (Button(new Rect(r.x + 366, r.y + 468, 322, 48), "nextRun", "新情景一局  →", false)) Game.NextRun();
        if (Button(new Rect(r.x + 32, r.y + 536, 656, 36), "menu", "回主菜单 · 调整难度与情景", false)) Game.ToMenu();
    }

    /// <summary>
    /// Statistic cell: a filled box with the label above and the value in the heading style.
    /// </summary>
    private void ResultCell(Rect r, string label, string value)
    {
        Fill(r, new Color(.055f, .13f, .17f));
        Text(new Rect(r.x + 13, r.y + 8, r.width - 26, 26), label, small, muted);
        Text(new Rect(r.x + 13, r.y + 31, r.width - 26, 41), value, heading, ink);
    }

    private void ResultRow(float x, float y, string name, string value)
    {
        Text(new Rect(x, y, 300, 27), name, body, muted);
        Text(new Rect(x + 300, y, 264, 27), value, bold, ink, TextAnchor.MiddleRight);
    }

    /// <summary>
    /// Help row: the key in a filled badge on the left, and the title and explanation 127 units to
    /// its right.
    /// </summary>
    private void HelpRow(float x, float y, string key, string title, string text)
    {
        Fill(new Rect(x, y + 2, 111, 37), new Color(.09f, .18f, .23f));
        Text(new Rect(x, y + 2, 111, 37), key, bold, teal, TextAnchor.MiddleCenter);
        Text(new Rect(x + 127, y, 613, 27), title, bold, ink);
        Text(new Rect(x + 127, y + 27, 613, 34), text, small, muted);
    }

    /// <summary>
    /// Numbered goal line: the number in the numeric font, with the title and a smaller detail line
    /// beside it.
    /// </summary>
    private void Goal(float x, float y, string number, string title, string detail)
    {
        Text(new Rect(x, y + 2, 36, 29), number, numericSmall, teal);
        Text(new Rect(x + 40, y, 400, 28), title, bold, ink);
        Text(new Rect(x + 40, y + 28, 400, 34), detail, small, muted);
    }

    /// <summary>
    /// Metric tile: a caption, a large value in the given colour and a hint, inside a plain panel.
    /// </summary>
    private void Metric(Rect r, string label, string value, Color valueColor, string hint)
    {
        Panel(r);
        Text(new Rect(r.x + 16, r.y + 6, r.width - 32, 23), label, small, muted);
        Text(new Rect(r.x + 15, r.y + 26, r.width - 30, 42), value, numeric, valueColor);
        Text(new Rect(r.x + 16, r.y + 63, r.width - 32, 23), hint, small, muted);
    }

    /// <summary>
    /// Draws a button and returns true when it was clicked in this event. It registers the rect as
    /// a blocker and stores its centre, times scale so in physical pixels, under action,
    /// overwriting any earlier button of the same name in the pass. primary picks the fill colours,
    /// enabled combines with GUI.enabled into active, and compact picks the smaller label style.
    /// </summary>
    private bool Button(Rect r, string action, string label, bool primary, bool enabled = true, bool compact = false)
    {
        blockers.Add(r);
        actionCenters[action] = r.center * scale;
        bool active = GUI.enabled && enabled;
        // Hover is only drawn for active buttons and uses the logical pointer, since r is in
        // logical units.
        bool hovered = active && r.Contains(pointer);
        Color fill = primary ? new Color(.12f, .36f, .32f) : new Color(.07f, .15f, .2f);
        if (hovered) fill = primary ? new Color(.17f, .47f, .4f) : new Color(.12f, .25f, .31f);
        if (!active) fill = new Color(.055f, .1f, .13f);
        Fill(r, fill);
        // Outline colour: green for an active primary button, light blue when hovered, the panel
        // line colour otherwise, and a darker grey when inactive.
        Outline(r, active ? primary ? new Color(.28f, .77f, .61f) : hovered ? new Color(.4f, .63f, .7f) : line : new Color(.13f, .22f, .26f));
        // Hit testing uses an invisible control; the visible label is drawn separately through Text().
        bool previousEnabled = GUI.enabled;
        bool clicked;
        // GUI.enabled is set to active only around the hit control, so an inactive button never
        // reports a click; the finally block restores it even if GUI.Button throws.
        GUI.enabled = active;
        try
        {
            // GUIContent.none with the padding-free hitStyle draws nothing visible, while
            // GUI.Button still reports the click inside r.
            clicked = GUI.Button(r, GUIContent.none, hitStyle);
        }
        finally
        {
            GUI.enabled = previousEnabled;
        }
        GUIStyle labelStyle = compact ? buttonSmall : button;
        Color content = active ? primary ? new Color(.77f,1f,.89f) : ink : new Color(.46f,.57f,.62f);
        Text(r, label, labelStyle, content, TextAnchor.MiddleCenter);
        return clicked;
    }

    private void Panel(Rect r) { Panel(r, line); }
    /// <summary>
    /// Every panel registers as a blocker. It draws a faint shadow offset 3 right and 4 down, the
    /// background, a one-unit outline and a two-unit accent strip along the top.
    /// </summary>
    private void Panel(Rect r, Color accent)
    {
        blockers.Add(r);
        Fill(new Rect(r.x + 3, r.y + 4, r.width, r.height), new Color(0, .01f, .018f, .15f));
        Fill(r, panel); Outline(r, line); Fill(new Rect(r.x, r.y, r.width, 2), accent);
    }
    private void Rule(float x, float y, float w) { Fill(new Rect(x, y, w, 1), line); }
    /// <summary>
    /// The value is clamped to 0..1, so out-of-range fractions draw an empty or a full bar.
    /// </summary>
    private void Progress(Rect r, float value, Color accent) { Fill(r, new Color(.105f, .18f, .22f)); Fill(new Rect(r.x, r.y, r.width * Mathf.Clamp01(value), r.height), accent); }
    private void Outline(Rect r, Color color) { Fill(new Rect(r.x, r.y, r.width, 1), color); Fill(new Rect(r.x, r.yMax - 1, r.width, 1), color); Fill(new Rect(r.x, r.y, 1, r.height), color); Fill(new Rect(r.xMax - 1, r.y, 1, r.height), color); }
    /// <summary>
    /// Tints the white pixel texture with GUI.color and then restores the previous colour; every
    /// other shape is built from this call.
    /// </summary>
    private void Fill(Rect r, Color color) { Color old = GUI.color; GUI.color = color; GUI.DrawTexture(r, pixel); GUI.color = old; }
    /// <summary>
    /// Draws text at physical pixel coordinates under the identity matrix, so glyphs render at the
    /// fontSize set by ConfigurePixelTypography instead of being stretched by the scaled
    /// GUI.matrix. At scale 1.5 the logical rect (66, 38, 410, 18) becomes the pixel rect from (99,
    /// 57) to (714, 84).
    /// </summary>
    private void Text(Rect r, string text, GUIStyle style, Color color, TextAnchor anchor = TextAnchor.UpperLeft)
    {
        // Rounding the edges rather than the size keeps adjacent rects meeting on the same pixel
        // boundaries.
        Rect physical = Rect.MinMaxRect(Mathf.Round(r.x * scale), Mathf.Round(r.y * scale), Mathf.Round(r.xMax * scale), Mathf.Round(r.yMax * scale));
        Matrix4x4 oldMatrix = GUI.matrix;
        Color oldColor = GUI.color, oldContent = GUI.contentColor;
        bool oldEnabled = GUI.enabled;
        // The shared style is recoloured and realigned on every call, which is why each call
        // passes its own colour and anchor.
        style.normal.textColor = color; style.alignment = anchor;
        // GUI.enabled is forced true so disabled areas do not dim the text; callers colour
        // inactive labels themselves. A null text draws as empty.
        try { GUI.matrix = Matrix4x4.identity; GUI.contentColor = Color.white; GUI.color = Color.white; GUI.enabled = true; GUI.Label(physical, text ?? "", style); }
        finally { GUI.matrix = oldMatrix; GUI.color = oldColor; GUI.contentColor = oldContent; GUI.enabled = oldEnabled; }
    }
    /// <summary>
    /// Rounds up to whole seconds before splitting into minutes and seconds: 61.2 becomes 62 and
    /// shows as 01:02, and 0.4 shows 00:01, so 00:00 appears only at zero or below.
    /// </summary>
    private static string Clock(float seconds) { int rounded = Mathf.CeilToInt(seconds); return (rounded / 60).ToString("00") + ":" + (rounded % 60).ToString("00"); }
    /// <summary>
    /// Positive power is discharge, negative power is charge, and anything within ±.01 MW counts as
    /// idle.
    /// </summary>
    private static string BatteryFlow(float power) { return power > .01f ? "放电 " + power.ToString("0.0") + " MW" : power < -.01f ? "充电 " + (-power).ToString("0.0") + " MW" : "待机"; }

    /// <summary>
    /// Runs on the first OnGUI pass. It creates the pixel texture, three OS fonts from fallback
    /// name lists and every text style, and sets stylesReady last.
    /// </summary>
    private void InitialiseStyles()
    {
        // Apply(false, true) uploads the texture without mipmaps and drops the CPU copy;
        // HideAndDontSave keeps it out of the scene, so OnDestroy has to destroy it explicitly.
        pixel = new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = "Energy game HUD pixel", hideFlags = HideFlags.HideAndDontSave }; pixel.SetPixel(0,0,Color.white); pixel.Apply(false,true);
        font = Font.CreateDynamicFontFromOSFont(new[] { "Microsoft YaHei", "Microsoft YaHei UI", "SimHei", "Segoe UI" }, 16);
        titleFont = Font.CreateDynamicFontFromOSFont(new[] { "Microsoft YaHei", "Microsoft YaHei UI", "SimHei", "Segoe UI" }, 24);
        numberFont = Font.CreateDynamicFontFromOSFont(new[] { "Bahnschrift", "Segoe UI", "Arial" }, 34);
        // Each MakeStyle call registers its style for rescaling; hitStyle is created directly and
        // is never rescaled.
        tiny = MakeStyle(10.5f, font); small = MakeStyle(13f, font); body = MakeStyle(15f, font);
        bold = MakeStyle(16f, titleFont); heading = MakeStyle(24f, titleFont); large = MakeStyle(32f, titleFont); display = MakeStyle(44f, titleFont);
        button = MakeStyle(14f, titleFont); buttonSmall = MakeStyle(12.5f, titleFont); notice = MakeStyle(13f, titleFont);
        numeric = MakeStyle(34f, numberFont); numericSmall = MakeStyle(25f, numberFont); numericHero = MakeStyle(68f, numberFont);
        // Numbers, notices and button labels stay on one line; button labels are clipped to their
        // rect instead of wrapping.
        notice.wordWrap = numeric.wordWrap = numericSmall.wordWrap = numericHero.wordWrap = false;
        button.wordWrap = buttonSmall.wordWrap = false;
        button.alignment = buttonSmall.alignment = TextAnchor.MiddleCenter;
        button.clipping = buttonSmall.clipping = TextClipping.Clip;
        // Empty style for the invisible hit controls; zero padding and margin keep the clickable
        // area equal to the rect.
        hitStyle = new GUIStyle { padding = new RectOffset(), margin = new RectOffset() };
        stylesReady = true;
    }

    /// <summary>
    /// Builds a wrapping, clipping, plain-text style with no padding; styles using titleFont are
    /// bold. The initial fontSize is the rounded logical size and is replaced by the scaled size on
    /// the first pass.
    /// </summary>
    private GUIStyle MakeStyle(float logicalSize, Font family)
    {
        var style = new GUIStyle { font = family, fontSize = Mathf.RoundToInt(logicalSize), fontStyle = family == titleFont ? FontStyle.Bold : FontStyle.Normal, richText = false, wordWrap = true, clipping = TextClipping.Clip, padding = new RectOffset(), margin = new RectOffset(), normal = { textColor = ink } };
        pixelStyles.Add(style); logicalFontSizes.Add(logicalSize); return style;
    }

    /// <summary>
    /// Sets each registered style's fontSize to its logical size times scale, rounded and at least
    /// 1, and skips the work when scale has changed by less than .0001. At scale 2, small (13)
    /// becomes 26 and tiny (10.5) becomes 21; at 1.5, heading (24) becomes 36.
    /// </summary>
    private void ConfigurePixelTypography()
    {
        if (Mathf.Abs(typeScale - scale) < .0001f) return;
        for (int i = 0; i < pixelStyles.Count; i++) pixelStyles[i].fontSize = Mathf.Max(1, Mathf.RoundToInt(logicalFontSizes[i] * scale));
        typeScale = scale;
    }

    /// <summary>
    /// Reports output size, scale, font name lists and current pixel sizes. While a simulation
    /// exists it adds the measured heights of game texts against the box heights and widths the
    /// draw code uses; for example, 236 = 270 - 34 is the event card's text width.
    /// </summary>
    public string GetTypographyDiagnostics()
    {
        if (!stylesReady) return "Typography has not rendered yet.";
        string diagnostics = "Output " + Screen.width + "x" + Screen.height + "; scale " + scale.ToString("0.000") + "; body=" + string.Join(",", font.fontNames) + "; headings=" + string.Join(",", titleFont.fontNames) + "; numbers=" + string.Join(",", numberFont.fontNames) + "\nPixel font sizes: caption=" + small.fontSize + ", body=" + body.fontSize + ", title=" + large.fontSize + ", metric=" + numeric.fontSize + "; text uses identity matrix.";
        if (Game && Game.Simulation != null) diagnostics += "\nLogical measured heights: event-title=" + MeasureTextHeight(bold, Game.Simulation.EventTitle, 236).ToString("0.0") + "/48; event-detail=" + MeasureTextHeight(small, Game.Simulation.EventDetail, 236).ToString("0.0") + "/59; order-detail=" + MeasureTextHeight(small, Game.Simulation.ContractDetail, 240).ToString("0.0") + "; two-line-caption=" + MeasureTextHeight(small, "耗 1.2 MWh · 电量 100%\n10 秒加强放电上限", 194).ToString("0.0") + "/42; two-line-body=" + MeasureTextHeight(body, "读懂天气，选择何时冒险。\n接管风电、光伏与储能，守到主网重连。", 440).ToString("0.0") + "/49";
        return diagnostics;
    }

    /// <summary>
    /// Measures the wrapped height at the physical width the text is drawn at, then divides by
    /// scale to give logical units comparable with layout rects; a null string measures as empty.
    /// </summary>
    private float MeasureTextHeight(GUIStyle style, string value, float logicalWidth)
    {
        measureContent.text = value ?? "";
        return style.CalcHeight(measureContent, logicalWidth * scale) / scale;
    }

    /// <summary>
    /// Destroys the texture and fonts created at runtime; each is checked first because the styles
    /// may never have been initialised.
    /// </summary>
    private void OnDestroy() { if (pixel) Destroy(pixel); if (font) Destroy(font); if (titleFont) Destroy(titleFont); if (numberFont) Destroy(numberFont); }
}

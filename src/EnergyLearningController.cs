/*
 * Provides a learning mode for three teaching stations: wind, solar and storage. A static catalog
 * holds each station's text, its six parts and four weather descriptions. The controller enters
 * and leaves the mode and records which stations, parts and weathers the user has seen. Each frame
 * it fits the scene camera to a HUD rectangle, advances the simulation and pushes the simulation's
 * outputs to the world. It also routes keyboard and pointer input.
 */
using System;
using UnityEngine;
public static class EnergyLearningCatalog { public sealed class Part { public readonly string Name,Description; public Part(string name,string description){Name=name;Description=description;}} public sealed class Device { public readonly string Title,Subtitle,Summary,Flow,Role,WeatherNote; public readonly Part[] Parts; public Device(string title,string subtitle,string summary,string flow,string role,string weather,params Part[] parts){Title=title;Subtitle=subtitle;Summary=summary;Flow=flow;Role=role;WeatherNote=weather;Parts=parts;}}
 /// <summary>
 /// Array order sets the station indices: 0 wind, 1 solar, 2 storage. Each device lists six parts,
 /// which matches the controller's station*6+part flag layout.
 /// </summary>
 private static readonly Device[] devices={new Device("海岸风电","WIND / 把风的动能变成电","气流让叶片产生升力，带动叶轮与发电机。展开一台齿轮箱型风机，观察从机械传动到电能转换的过程。","风 → 叶轮 → 传动 → 发电机 → 变流器 → 并网","提供可再生电源；VPP预测出力，在设备允许范围内安排有功与备用。不能在无风时凭指令增加发电。","风速决定可用风能。示例风机3 m/s起转、12 m/s额定、25 m/s切出；真实阈值依机型而异。",new Part("叶轮","叶片利用空气动力带动轮毂旋转；变桨系统调整叶片角度，控制吸收的风能。展开时叶轮缩比，便于看清内部。"),new Part("主轴与轴承","把叶轮扭矩传给后续传动系统。主轴承承受转子产生的力与载荷，润滑与振动状态需要监测。"),new Part("齿轮箱","本示例采用齿轮箱增速传动，把低转速高扭矩转换成适合发电机的工况。直驱风机没有这一部件。"),new Part("发电机","把机械能转换成电能。它与风况、控制策略、温度和额定功率共同决定实际可发出力。"),new Part("变流器","控制电能转换与并网特性，配合机组控制系统调节功率。设备拓扑随机型变化，此处为通用结构示意。"),new Part("偏航与塔筒","偏航系统使机舱朝向合适的风向；塔筒承重并容纳电缆与维护通道。外机舱壳移开后可观察传动链。")),
new Device("光伏阵列","SOLAR / 从光子到交流电","半导体电池片吸收光并产生直流电。组件并不靠热量发电；逆变器把直流电转换为可利用的交流电。","阳光 → 电池片 → 直流汇集 → 逆变器 → 并网","按辐照与设备状态预测可发功率；储能和柔性负荷缓冲云层造成的波动，逆变器承担执行与反馈。","阴雨主要改变辐照；低温不必降低效率。雪天本例包含积雪遮挡，不能把降雪与低温看成同一因素。",new Part("前板玻璃","保护电池片并让光通过，承受环境作用。教学模型把它抬起展示；实际组件各层封装在一起，不能像抽屉随意拆开。"),new Part("封装层","封装材料把电池片与保护层结合，提供绝缘与环境防护。厚度和层间距在展示中夸大，便于分辨。"),new Part("电池片","半导体完成光电转换；金属栅线收集电流，多片串并联组成组件。局部遮挡可能限制整串出力。"),new Part("背板","提供背面绝缘与环境保护。本例为背板型组件；双玻组件采用另一块玻璃，具体材料与结构不同。"),new Part("边框与支架","边框保护边缘，支架提供倾角和结构支撑。朝向、倾角与遮挡影响可接收的日照，需按现场条件设计。"),new Part("逆变器","跟踪合适的工作点，将直流电转换成交流电并执行并网控制。它是阵列外的独立设备，并非封装在光伏板内部。")),
new Device("岛屿储能","STORAGE / 搬移用能时间","电池把电能暂存后再释放。它不创造电量，充放电有损耗；功率决定充放得多快，容量决定能维持多久。","电网/绿电 ↔ PCS ↔ 电池簇；BMS与温控持续监测","VPP在SOC、功率和温度等边界内分配充放电；在富余时吸收电量，在不足时支撑负荷。","雨雪不是无限放电指令。低温会影响可用能力与充电条件；本例主要演示能量守恒和SOC约束，未模拟完整热模型。",new Part("舱体","承载电池及辅助设备，提供结构与环境防护。展开时舱顶和侧壳移开，内部布局是通用教学示意。"),new Part("电池簇","电芯组成模组，再组成电池簇。8 MWh示例容量、4 MW示例功率是全站教学参数，外观单体数量不代表真实规模。"),new Part("BMS","电池管理系统监测电压、温度和SOC等状态，管理均衡与保护；它向上位系统报告允许的充放电边界。"),new Part("PCS","双向变流器在交流侧和电池直流侧之间转换能量，执行充放电功率指令。实际设备可能安装在舱外。"),new Part("温控系统","用空调或液冷等方式维持合适温度，减小电池间温差。它需要消耗辅助用电，真实系统应计入运行能耗。"),new Part("消防监测","监测异常并联动保护、告警及消防系统。策略依电池技术和工程设计确定，此模型不用于现场安全操作。"))};
 /// <summary>
 /// Both weather arrays share one index order: 0 sunny, 1 overcast, 2 rain, 3 snow.
 /// </summary>
 private static readonly string[] weatherNames={"晴天","阴天","雨天","雪天"};
 private static readonly string[] weatherDetails={"较高辐照，光伏出力充足；观察富余绿电如何充入电池。","云层减弱辐照，光伏出力回落；储能与电网共同补足缺口。","降雨与低辐照；本场景另设较强风速，雨本身不意味着风电增加。","降温与65%示例遮挡叠加；积雪阻光，低温本身不一定降低光伏效率。"};
 /// <summary>
 /// Out-of-range indices are clamped instead of throwing, so -1 returns the wind device and 7
 /// returns storage.
 /// </summary>
 public static Device GetDevice(int station){return devices[Mathf.Clamp(station,0,2)];}
 public static string GetWeatherName(int value){return weatherNames[Mathf.Clamp(value,0,3)];}
 public static string GetWeatherDetail(int value){return weatherDetails[Mathf.Clamp(value,0,3)];}}
/// <summary>
/// Order 200 makes LateUpdate run after scripts with lower order values in the same frame.
/// </summary>
[DefaultExecutionOrder(200)]
public sealed class EnergyLearningController:MonoBehaviour
{   private EnergyIslandGame game;private EnergyIslandDemo world;private EnergyShiftHUD hud;private bool smokeTest;
    /// <summary>
    /// -1 means nothing is selected. The 18 part flags are three stations by six parts. The three
    /// counts recount the true flags on each read.
    /// </summary>
    public bool Active{get;private set;}public int SelectedStation{get;private set;}=-1;public int SelectedPart{get;private set;}=-1;public EnergyLearningSimulation Model{get;private set;}=new EnergyLearningSimulation();public int Weather{get{return Model.Weather;}}public bool Exploded{get{return world&&world.EquipmentExploded;}}public int VisitedStationCount{get{return Count(visited);}}public int ExploredPartCount{get{return Count(parts);}}public int LearnedWeatherCount{get{return Count(weatherSeen);}}private readonly bool[] visited=new bool[3],parts=new bool[18],weatherSeen=new bool[4];
    /// <summary>
    /// If -gameSmokeTest is on the command line, Start skips Enter and learning mode stays
    /// inactive.
    /// </summary>
    private void Awake(){game=GetComponent<EnergyIslandGame>();world=GetComponent<EnergyIslandDemo>();hud=GetComponent<EnergyShiftHUD>();smokeTest=Array.IndexOf(Environment.GetCommandLineArgs(),"-learningSmokeTest")>=0;}private void Start(){if(Array.IndexOf(Environment.GetCommandLineArgs(),"-gameSmokeTest")<0)Enter();}
    /// <summary>
    /// Returns silently if either sibling component is missing. Otherwise it clears the selection
    /// and marks the current weather as seen.
    /// </summary>
    public void Enter(){if(!game||!world)return;game.ToMenu();world.EndEquipmentInspection();Active=true;SelectedStation=SelectedPart=-1;world.SetView("Overview");world.SetPaused(false);world.SetEducationWeather(Weather);weatherSeen[Weather]=true;}
    /// <summary>
    /// Restores the full-screen viewport, because LateUpdate shrinks the camera to the HUD
    /// rectangle.
    /// </summary>
    public void ExitToGameMenu(){if(world){world.EndEquipmentInspection();world.ClearEducationWeather();world.SceneCamera.rect=new Rect(0,0,1,1);}Active=false;SelectedStation=SelectedPart=-1;if(game)game.ToMenu();}
    /// <summary>
    /// Calling this enters learning mode if needed. Selecting a station also clears any part
    /// selection.
    /// </summary>
    public void SelectStation(int station,Transform picked=null){if(!Active)Enter();station=Mathf.Clamp(station,0,2);SelectedStation=station;SelectedPart=-1;visited[station]=true;world.InspectEquipment(station,picked);}
    public void Overview(){world.EndEquipmentInspection();SelectedStation=SelectedPart=-1;world.SetView("Overview");}
    /// <summary>
    /// Opening the exploded view with no part chosen auto-selects part 0, so a part is always
    /// marked explored.
    /// </summary>
    public void ToggleExploded(){if(SelectedStation<0)return;world.SetEquipmentExploded(!Exploded);if(Exploded&&SelectedPart<0)SelectPart(0);}
    /// <summary>
    /// The flag index is station*6+index, so station 2, part 3 sets flag 15.
    /// </summary>
    public void SelectPart(int index){if(SelectedStation<0||index<0||index>=world.InspectionPartCount)return;SelectedPart=index;parts[SelectedStation*6+index]=true;}
    /// <summary>
    /// The flag records Model.Weather after the model has processed the request, not the raw
    /// argument.
    /// </summary>
    public void SetWeather(int weather){Model.SetWeather(weather);weatherSeen[Weather]=true;world.SetEducationWeather(Weather);}public void SetStorageMode(int value){Model.SetStorageMode(value);}public void SetLoadLevel(int value){Model.SetLoadLevel(value);}public void ToggleDemandResponse(){Model.ToggleDemandResponse();}
    /// <summary>
    /// The HUD rectangle uses 1280×720 reference units, and the scale is never below 0.25. At
    /// 1920×1080 the scale is 1.5, so x=100 maps to 150 px, or about 0.078 of the width. Y is
    /// flipped because GUI space is top-down and viewports are bottom-up. The simulation step is
    /// capped at 0.25 s and is zero while the window is unfocused, unless running the smoke test.
    /// Weather animation still advances.
    /// </summary>
    private void LateUpdate(){if(!Active||!world)return;if(hud){float scale=Mathf.Max(.25f,Mathf.Min(Screen.width/1280f,Screen.height/720f));Rect rect=hud.GetLearningSceneRect();world.SceneCamera.rect=new Rect(rect.x*scale/Screen.width,1-rect.yMax*scale/Screen.height,rect.width*scale/Screen.width,rect.height*scale/Screen.height);}float dt=Mathf.Min(Time.unscaledDeltaTime,.25f);if(!Application.isFocused&&!smokeTest)dt=0;Model.Tick(dt);world.SetPaused(false);world.ApplyLearningState(Model.WindMW,Model.SolarMW,Model.SocPercent,Model.BatteryMW,Model.WindSpeedMS);world.ApplyDispatchFeedback(1,false,Model.DemandResponseEnabled,false);world.TickEducationWeather(Mathf.Min(Time.unscaledDeltaTime,.25f));}
    /// <summary>
    /// Keys 1–3 pick stations 0–2. Handled keys are consumed, but every event still reaches the
    /// scene. The GUI point is flipped to screen space, and a pointer outside the camera's pixel
    /// rect is reported as blocked.
    /// </summary>
    public void HandleInput(Event current,Vector2 point,Vector2 delta,float scale,bool blocked){if(current==null||!Active)return;if(current.type==EventType.KeyDown){bool used=true;if(current.keyCode>=KeyCode.Alpha1&&current.keyCode<=KeyCode.Alpha3)SelectStation(current.keyCode-KeyCode.Alpha1,null);else if(current.keyCode==KeyCode.R||current.keyCode==KeyCode.Alpha0||current.keyCode==KeyCode.Escape)Overview();else if(current.keyCode==KeyCode.E)ToggleExploded();else if(current.keyCode==KeyCode.F)game.ToggleQuality();else if(current.keyCode==KeyCode.M)game.ToggleSound();else used=false;if(used)current.Use();}bool outsideScene=!world.SceneCamera.pixelRect.Contains(new Vector2(point.x,Screen.height-point.y));world.HandleGameSceneInput(current,point,delta,scale,blocked||outsideScene);}
    private static int Count(bool[] values){int result=0;for(int i=0;i<values.Length;i++)if(values[i])result++;return result;}}

/*
 * Runs a scripted smoke test of the built player and reports pass or fail. The coroutine started
 * with the component drives the game through a fixed sequence of actions, window-mode toggles and
 * camera moves, waiting a set number of frames between steps and taking screenshots and window
 * snapshots along the way. A log hook counts errors and font warnings for the whole run, and
 * Update records frame times only while the measuring flag is set. At the end the results go into
 * a record that is written as JSON beside the screenshots, the saved best score is put back, and
 * the player quits with exit code 0 on a pass or 2 on a failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class EnergyGameSmokeCapture : MonoBehaviour
{
    /// <summary>
    /// Serialized with JsonUtility, so each public field becomes a key in player-verification.json.
    /// </summary>
    [Serializable] private sealed class Result
    {
        public bool passed,menuCapture,playCapture,contractActive,burstUsed,responseUsed,switchingPreservedGame;
        public EnergyWindowDiagnostics.Snapshot fullscreenAtLaunch,windowed,fullscreenReturned;
        public string version,platform,state,gpu,typography; public float elapsed,averageFps,frame95Ms,sampleSeconds;
        public int level,errors,fontWarnings,unsupportedMaterials,frameTarget,sampledFrames,width,height;
    }

    int errors, fontWarnings, sampleFrames;
    float frameSeconds; bool measuring; string directory;
    readonly List<float> frameTimes=new List<float>(240);

    void OnEnable(){Application.logMessageReceived+=Log;}void OnDisable(){Application.logMessageReceived-=Log;}
    /// <summary>
    /// Errors, exceptions and asserts all raise the error count. A warning counts toward
    /// fontWarnings only if it contains one of the two font-loading messages. Messages logged while
    /// the component is disabled are not counted.
    /// </summary>
    void Log(string text,string stack,LogType type){if(type==LogType.Error||type==LogType.Exception||type==LogType.Assert)errors++;if(type==LogType.Warning&&(text.Contains("Unable to load font face")||text.Contains("Unable to find a font file")))fontWarnings++;}
    /// <summary>
    /// Unscaled delta time keeps the samples independent of the game's time scale; frameSeconds and
    /// sampleFrames later give the average FPS.
    /// </summary>
    void Update(){if(!measuring)return;frameSeconds+=Time.unscaledDeltaTime;sampleFrames++;frameTimes.Add(Time.unscaledDeltaTime);}

    IEnumerator Start()
    {
        EnergyIslandGame game=GetComponent<EnergyIslandGame>();
        // The stored best score is read before play starts so the scripted run cannot leave a
        // changed value behind; it is written back just before quitting.
        int priorBest=PlayerPrefs.GetInt("EnergyIsland.Game.Best.v2",0);
        directory=Path.GetFullPath(Path.Combine(Application.dataPath,"..","..","..","Screenshots","PlayerQA-v0.4.1"));
        Directory.CreateDirectory(directory);
        // Keeping the player running in the background lets the coroutine continue if the window
        // loses focus. The 45 frames let the menu settle before the first capture.
        Application.runInBackground=true;for(int i=0;i<45;i++)yield return new WaitForEndOfFrame();
        ScreenCapture.CaptureScreenshot(Path.Combine(directory,"menu.png"));
        EnergyWindowDiagnostics.Snapshot fullscreenAtLaunch=EnergyWindowDiagnostics.Read();
        for(int i=0;i<15;i++)yield return new WaitForEndOfFrame();
        game.StartGame(0);game.Upgrade(0);game.SelectStation(0);game.ViewOverview();
        for(int i=0;i<12;i++)yield return new WaitForEndOfFrame();
        // The first toggle switches to windowed mode. The 30-frame wait lets the mode change take
        // effect before the window snapshot is read.
        game.ToggleFullscreen();
        for(int i=0;i<30;i++)yield return new WaitForEndOfFrame();
        EnergyWindowDiagnostics.Snapshot windowed=EnergyWindowDiagnostics.Read();
        ScreenCapture.CaptureScreenshot(Path.Combine(directory,"windowed.png"));
        game.ToggleFullscreen();
        for(int i=0;i<30;i++)yield return new WaitForEndOfFrame();
        EnergyWindowDiagnostics.Snapshot fullscreenReturned=EnergyWindowDiagnostics.Read();
        bool switchingPreservedGame=game.Simulation.State==EnergyShiftSimulation.Phase.Running&&game.Simulation.Level[0]==1;
        for(int i=0;i<60;i++)yield return new WaitForEndOfFrame();
        ScreenCapture.CaptureScreenshot(Path.Combine(directory,"playing.png"));
        for(int i=0;i<30;i++)yield return new WaitForEndOfFrame();game.World.SetCameraImmediate("Solar");
        for(int i=0;i<15;i++)yield return new WaitForEndOfFrame();ScreenCapture.CaptureScreenshot(Path.Combine(directory,"solar-close.png"));
        for(int i=0;i<15;i++)yield return new WaitForEndOfFrame();game.World.SetCameraImmediate("Wind");
        for(int i=0;i<15;i++)yield return new WaitForEndOfFrame();ScreenCapture.CaptureScreenshot(Path.Combine(directory,"wind-close.png"));
        game.World.SetCameraImmediate("Storage");
        for(int i=0;i<15;i++)yield return new WaitForEndOfFrame();ScreenCapture.CaptureScreenshot(Path.Combine(directory,"storage-close.png"));
        game.World.SetCameraImmediate("Overview");
        // The simulation is ticked directly in 0.1-second steps without yielding: at most 350
        // ticks, or 35 simulated seconds, stopping early once a contract is available. The
        // contract is accepted either way, and a pass then depends on ContractActive.
        for(int i=0;i<350&&!game.Simulation.ContractAvailable;i++)game.Simulation.Tick(.1f);
        game.AcceptContract();game.BatteryBurst();game.DemandResponse();
        for(int i=0;i<15;i++)yield return new WaitForEndOfFrame();
        ScreenCapture.CaptureScreenshot(Path.Combine(directory,"support-active.png"));
        for(int i=0;i<15;i++)yield return new WaitForEndOfFrame();
        // Frame times are sampled over exactly 180 rendered frames with the support actions
        // active.
        measuring=true;for(int i=0;i<180;i++)yield return new WaitForEndOfFrame();measuring=false;
        // A cooldown above zero is taken as evidence that the burst or the demand response fired.
        bool contractActive=game.Simulation.ContractActive,burstUsed=game.Simulation.BurstCooldown>0f,responseUsed=game.Simulation.ResponseCooldown>0f;
        // A renderer is counted when it has no shared material or when its material's shader is
        // not supported on this GPU.
        int unsupported=0;foreach(MeshRenderer renderer in game.GetComponentsInChildren<MeshRenderer>())if(!renderer.sharedMaterial||!renderer.sharedMaterial.shader.isSupported)unsupported++;
        var result=new Result
        {
            version=Application.version,platform=Application.platform.ToString(),state=game.Simulation.State.ToString(),gpu=SystemInfo.graphicsDeviceName,width=Screen.width,height=Screen.height,
            elapsed=game.Simulation.Elapsed,level=game.Simulation.Level[0],errors=errors,fontWarnings=fontWarnings,unsupportedMaterials=unsupported,
            averageFps=frameSeconds>0?sampleFrames/frameSeconds:0,frameTarget=Application.targetFrameRate,
            contractActive=contractActive,burstUsed=burstUsed,responseUsed=responseUsed,sampledFrames=sampleFrames,sampleSeconds=frameSeconds,
            fullscreenAtLaunch=fullscreenAtLaunch,windowed=windowed,fullscreenReturned=fullscreenReturned,switchingPreservedGame=switchingPreservedGame,
            typography=GetComponent<EnergyShiftHUD>().GetTypographyDiagnostics(),menuCapture=File.Exists(Path.Combine(directory,"menu.png")),playCapture=File.Exists(Path.Combine(directory,"playing.png"))
        };
        // This is the 95th-percentile frame time in milliseconds. For example, with 180 samples
        // the index is floor(171) = 171 in the sorted list. Min keeps the index inside the list,
        // and an empty list gives 0.
        frameTimes.Sort();result.frame95Ms=frameTimes.Count>0?frameTimes[Mathf.Min(frameTimes.Count-1,Mathf.FloorToInt(frameTimes.Count*.95f))]*1000f:0f;
        bool fullscreenVerified=FullscreenVerified(fullscreenAtLaunch)&&FullscreenVerified(fullscreenReturned);
        // Windowed mode passes only if the window has a caption and no longer matches the monitor.
        bool windowedVerified=windowed.available&&windowed.mode=="Windowed"&&windowed.caption&&!windowed.matchesMonitor;
        // The run passes only if every condition holds, including zero errors, zero font warnings
        // and zero unsupported materials.
        result.passed=result.state=="Running"&&result.elapsed>0&&result.level==1&&errors==0&&fontWarnings==0&&unsupported==0&&result.menuCapture&&result.playCapture&&contractActive&&burstUsed&&responseUsed&&fullscreenVerified&&windowedVerified&&switchingPreservedGame;
        File.WriteAllText(Path.Combine(directory,"player-verification.json"),JsonUtility.ToJson(result,true));
        PlayerPrefs.SetInt("EnergyIsland.Game.Best.v2",priorBest);PlayerPrefs.Save();
        Application.Quit(result.passed?0:2);
    }
    static bool FullscreenVerified(EnergyWindowDiagnostics.Snapshot window)
    {
        // A fullscreen snapshot passes only if the mode is FullScreenWindow, the window has no
        // caption or thick frame, matches the monitor, is in the foreground, and covers both the
        // top and the bottom of the monitor.
        return window.available && window.mode=="FullScreenWindow" && !window.caption && !window.thickFrame &&
            window.matchesMonitor && window.foreground && window.coversMonitorTop && window.coversMonitorBottom;
    }
}

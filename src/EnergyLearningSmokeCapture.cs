/*
 * Drives the learning mode through a fixed script: each change is followed by a set number of
 * frames, then the world and model are read to see whether they responded, and a screenshot is
 * taken of the state. Errors logged anywhere while the component is enabled are counted through
 * the log callback. The largest absolute power balance error seen is kept across the weather and
 * dispatch stages. Every check is folded into one Result, written as JSON beside the screenshots,
 * and the exit code follows its passed flag.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// QA run of the learning mode (-learningSmokeTest): visits the three stations, opens each exploded
/// view and reads its parts, goes through the four weathers, tries the storage, load and demand
/// response controls, captures each state and writes learning-verification.json.
/// </summary>
public sealed class EnergyLearningSmokeCapture : MonoBehaviour
{
    /// <summary>
    /// JsonUtility writes the public fields of this class; parts collects every part name read,
    /// each followed by a semicolon.
    /// </summary>
    [Serializable] private sealed class Result
    {
        public bool passed,explodedViews,partNamesMatch,rainParticles,snowParticles,storageResponded,loadResponded,demandResponseResponded,captures;
        public string version,platform,typography,parts;
        public int errors,stations,exploredParts,weathers,rainParticleCount,snowParticleCount,industrialTriangles;
        public float powerBalanceError;
        public EnergyIslandDemo.RuntimeSnapshot state;
    }

    /// <summary>
    /// Indexed by station number, so the order must match the stations 0 to 2 passed to
    /// SelectStation.
    /// </summary>
    static readonly string[] stationFiles={"wind","solar","storage"};
    int errors; string directory;

    /// <summary>
    /// Subscribing only while enabled means errors are counted only while the script is active.
    /// </summary>
    void OnEnable(){Application.logMessageReceived+=Log;}void OnDisable(){Application.logMessageReceived-=Log;}
    /// <summary>
    /// Warnings and plain messages are ignored; errors, exceptions and assertions each add one.
    /// </summary>
    void Log(string text,string stack,LogType type){if(type==LogType.Error||type==LogType.Exception||type==LogType.Assert)errors++;}

    IEnumerator Start()
    {
        // An EnergyIslandGame on the same object is required, since its Learning and World are
        // used at once.
        EnergyIslandGame game=GetComponent<EnergyIslandGame>();
        EnergyLearningController learning=game.Learning;EnergyIslandDemo world=game.World;
        directory=Path.GetFullPath(Path.Combine(Application.dataPath,"..","..","..","Screenshots","LearningQA-v0.4.1"));
        Directory.CreateDirectory(directory);
        // Frames keep running without window focus, and 30 frames let the scene settle before the
        // first capture.
        Application.runInBackground=true;for(int i=0;i<30;i++)yield return new WaitForEndOfFrame();
        ScreenCapture.CaptureScreenshot(Path.Combine(directory,"overview.png"));
        // Both flags start true and are ANDed for each station, so one failing station leaves them
        // false.
        var result=new Result{explodedViews=true,partNamesMatch=true};
        // Seeded with the starting error; later samples only raise it through Mathf.Max.
        float balance=Mathf.Abs(learning.Model.PowerBalanceError);
        for(int station=0;station<3;station++)
        {
            learning.SelectStation(station);
            for(int i=0;i<20;i++)yield return new WaitForEndOfFrame();
            // Opening selects the first part; the blend takes about 0.7 s, so 50 frames see it open.
            learning.ToggleExploded();
            for(int i=0;i<50;i++)yield return new WaitForEndOfFrame();
            // Each station must show exactly six parts; three stations of six give the 18 explored
            // parts required for a pass.
            result.explodedViews&=learning.Exploded&&world.InspectionPartCount==6;
            var device=EnergyLearningCatalog.GetDevice(station);
            for(int part=0;part<world.InspectionPartCount;part++)
            {
                learning.SelectPart(part);result.parts+=world.InspectionPartName(part)+";";
                // Names are matched by index against the catalog device for the same station.
                result.partNamesMatch&=world.InspectionPartName(part)==device.Parts[part].Name;
                yield return new WaitForEndOfFrame();
            }
            ScreenCapture.CaptureScreenshot(Path.Combine(directory,stationFiles[station]+"-exploded.png"));
            // The frame lets the capture at the end of the frame see the view open before it is
            // closed.
            yield return new WaitForEndOfFrame();
            learning.ToggleExploded();
        }
        learning.Overview();
        for(int weather=0;weather<4;weather++)
        {
            learning.SetWeather(weather);
            // Particles ramp in over about 0.83 s.
            for(int i=0;i<60;i++){yield return new WaitForEndOfFrame();balance=Mathf.Max(balance,Mathf.Abs(learning.Model.PowerBalanceError));}
            // Weather 2 is read as rain and weather 3 as snow.
            if(weather==2)result.rainParticleCount=world.WeatherParticleCount;
            if(weather==3)result.snowParticleCount=world.WeatherParticleCount;
            ScreenCapture.CaptureScreenshot(Path.Combine(directory,"weather-"+weather+".png"));
        }
        learning.SetWeather(0);
        // Charging draws power into the battery and discharging sends it out, while the grid keeps the balance.
        learning.SetStorageMode(1);yield return new WaitForEndOfFrame();bool charging=learning.Model.BatteryMW<0f;
        learning.SetStorageMode(2);yield return new WaitForEndOfFrame();bool discharging=learning.Model.BatteryMW>0f;
        // Hold must bring the battery flow within 0.001 MW of zero.
        learning.SetStorageMode(3);yield return new WaitForEndOfFrame();result.storageResponded=charging&&discharging&&Mathf.Abs(learning.Model.BatteryMW)<.001f;
        learning.SetStorageMode(0);
        // The load at level 0 is read first so level 1 can be checked against it.
        float normalLoad=learning.Model.LoadMW;learning.SetLoadLevel(1);yield return new WaitForEndOfFrame();
        result.loadResponded=learning.Model.LoadMW>normalLoad;
        learning.ToggleDemandResponse();yield return new WaitForEndOfFrame();
        // Demand response passes only if it is on and the load served is below the load requested.
        result.demandResponseResponded=learning.Model.DemandResponseEnabled&&learning.Model.LoadMW<learning.Model.RequestedLoadMW;
        ScreenCapture.CaptureScreenshot(Path.Combine(directory,"dispatch.png"));
        // Balance is sampled for 30 more frames while higher load and demand response are both
        // active.
        for(int i=0;i<30;i++){yield return new WaitForEndOfFrame();balance=Mathf.Max(balance,Mathf.Abs(learning.Model.PowerBalanceError));}
        learning.ToggleDemandResponse();learning.SetLoadLevel(0);
        result.version=Application.version;result.platform=Application.platform.ToString();
        result.stations=learning.VisitedStationCount;result.exploredParts=learning.ExploredPartCount;result.weathers=learning.LearnedWeatherCount;
        result.rainParticles=result.rainParticleCount>0;result.snowParticles=result.snowParticleCount>0;
        result.industrialTriangles=world.IndustrialTriangleCount;result.powerBalanceError=balance;
        result.typography=GetComponent<EnergyShiftHUD>().GetLearningTypographyDiagnostics();result.state=world.CaptureState();
        result.captures=File.Exists(Path.Combine(directory,"overview.png"))&&File.Exists(Path.Combine(directory,"dispatch.png"));
        result.errors=errors;
        // Besides the flags, a pass needs no logged errors, the full visit counts and a worst
        // balance error under 0.01.
        result.passed=errors==0&&result.stations==3&&result.exploredParts==18&&result.weathers==4&&result.explodedViews&&result.partNamesMatch&&
            result.rainParticles&&result.snowParticles&&result.storageResponded&&result.loadResponded&&result.demandResponseResponded&&
            balance<.01f&&result.industrialTriangles>0&&result.captures;
        File.WriteAllText(Path.Combine(directory,"learning-verification.json"),JsonUtility.ToJson(result,true));
        // Exit code 0 means pass and 2 means fail, as in the game's QA run.
        Application.Quit(result.passed?0:2);
    }
}

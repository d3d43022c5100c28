using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The QA runs start as the player does: the example host with the flag on its command line,
/// in a working folder of their own, where the captures land under Screenshots/.
/// </summary>
public class CaptureTests
{
    /// <summary>Runs the host with its flag and typed input; returns its exit code and what it printed.</summary>
    internal static (int code, string output) Host(string flag, string input, string work)
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = work, RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
        start.ArgumentList.Add(flag);
        using Process process = Process.Start(start);
        process.StandardInput.Write(input);
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        Assert.True(process.WaitForExit(120000));
        return (process.ExitCode, output);
    }

    static (int code, JsonElement result) Run(string flag, string folder, string file, string capture, string input = "")
    {
        string work = Directory.CreateTempSubdirectory("energy-island-").FullName;
        int code = Host(flag, input, work).code;
        string captures = Path.Combine(work, "Screenshots", folder);
        Assert.True(File.Exists(Path.Combine(captures, capture)), capture);
        JsonElement result = JsonDocument.Parse(File.ReadAllText(Path.Combine(captures, file))).RootElement;
        Directory.Delete(work, true);
        return (code, result);
    }

    [Fact]
    public void TheGameQaRunComputesEveryFigureAndFailsOnlyOnTheWindowChecksOffWindows()
    {
        // A wait typed past the quit runs no more frames, so the shift the run started cannot end
        // and replace the best score that the run put back.
        StandInPlayer.Reset(clearPrefs: true);
        var (code, result) = Run("-gameSmokeTest", "PlayerQA-v0.4.1", "player-verification.json", "support-active.png", "wait 200\n");
        Assert.Contains("EnergyIsland.Game.Best.v2=0", File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt")));
        Assert.Equal(2, code);
        Assert.False(result.GetProperty("passed").GetBoolean());
        Assert.Equal("Running", result.GetProperty("state").GetString());
        Assert.Equal(1, result.GetProperty("level").GetInt32());
        foreach (string check in new[] { "menuCapture", "playCapture", "contractActive", "burstUsed", "responseUsed", "switchingPreservedGame" })
            Assert.True(result.GetProperty(check).GetBoolean(), check);
        Assert.Equal(0, result.GetProperty("errors").GetInt32());
        Assert.Equal(0, result.GetProperty("unsupportedMaterials").GetInt32());
        Assert.Equal(180, result.GetProperty("sampledFrames").GetInt32());
        Assert.False(result.GetProperty("windowed").GetProperty("available").GetBoolean());
        Assert.Equal("Windowed", result.GetProperty("windowed").GetProperty("mode").GetString());
    }

    [Fact]
    public void TheLearningQaRunVisitsThreeStationsAndFourWeathersAndPasses()
    {
        var (code, result) = Run("-learningSmokeTest", "LearningQA-v0.4.1", "learning-verification.json", "weather-3.png");
        Assert.Equal(0, code);
        Assert.True(result.GetProperty("passed").GetBoolean());
        Assert.Equal(3, result.GetProperty("stations").GetInt32());
        Assert.Equal(4, result.GetProperty("weathers").GetInt32());
        Assert.Equal(18, result.GetProperty("exploredParts").GetInt32());
        Assert.Equal(3, result.GetProperty("state").GetProperty("windTurbines").GetInt32());
    }
}

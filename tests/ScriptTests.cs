using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the example's scene in a temporary working directory, where the movers read
/// C:\UnityWorkSpace\N.csv as a plain file name.
/// </summary>
public class ScriptTests : IDisposable
{
    // Points at x = 0, 10, 20, 30 and 40, out of order and off the origin where the endoscope starts.
    private static readonly Vector3[] CenterLine =
        { new Vector3(20, 2, 0), new Vector3(40, 2, 0), new Vector3(0, 2, 0), new Vector3(30, 2, 0), new Vector3(10, 2, 0) };
    private readonly string previousDirectory = Directory.GetCurrentDirectory();
    private readonly string directory = Directory.CreateTempSubdirectory().FullName;
    private int csvCount;

    public ScriptTests()
    {
        Directory.SetCurrentDirectory(directory);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(previousDirectory);
        Directory.Delete(directory, true);
    }

    private static Transform Endoscope => GameObject.Find("Endoscope").transform;

    private static Transform Light => GameObject.Find("Light").transform;

    private void WriteCsv(string value) => File.WriteAllText(@"C:\UnityWorkSpace\" + csvCount++ + ".csv", value + "\n");

    private static void AssertOnLineAt(float x, Transform transform)
    {
        Assert.Equal(x, transform.position.x, 0.01f);
        Assert.Equal(2, transform.position.y, 0.01f);
        Assert.Equal(0, transform.position.z, 0.01f);
    }

    [Fact]
    public void ButtonMoveWalksByTheCsvValuesOnlyAfterTheClick()
    {
        var onClick = Program.BuildScene("ButtonMove", CenterLine);
        WriteCsv("2");
        Program.Play("", onClick);
        AssertOnLineAt(0, Endoscope);
        AssertOnLineAt(0, Light);
        Assert.Equal(1, Endoscope.forward.x, 0.001f);

        Program.Play("click", onClick); // 1.csv is missing: waited for
        Assert.Null(GameObject.Find("Canvas/Button"));
        WriteCsv("2"); // unchanged since 0.csv
        Program.Play("", onClick);
        AssertOnLineAt(0, Endoscope);

        Program.Play("", onClick); // 2.csv is missing
        WriteCsv("2.468");
        Program.Play("", onClick);
        AssertOnLineAt(24.998f, Endoscope);
        AssertOnLineAt(24.998f, Light);
        WriteCsv("-1.58");
        Program.Play("", onClick);
        AssertOnLineAt(8.995f, Endoscope);
        WriteCsv("10"); // to the last point
        Program.Play("", onClick);
        WriteCsv("-0.5"); // back from it
        Program.Play("", onClick);
        AssertOnLineAt(34.935f, Endoscope);
        WriteCsv("-0.4"); // back inside one segment
        Program.Play("", onClick);
        AssertOnLineAt(30.884f, Light);
    }

    [Theory]
    [InlineData(8.995f, "2.468", "-1.58")] // back across a point
    [InlineData(34.935f, "10", "-0.5")] // forward stops at the last point, then back from it
    [InlineData(5.065f, "0.5")] // forward inside the first segment
    [InlineData(0f, "1.5", "-1", "-0.3", "-1")] // back inside the first segment, then stops at the first point
    public void CameraMoveCenterWalksForwardAndBackFromTheFirstTick(float x, params string[] values)
    {
        var onClick = Program.BuildScene("CameraMoveCenter", CenterLine);
        foreach (var value in values)
        {
            WriteCsv(value);
            Program.Play("", onClick);
        }
        AssertOnLineAt(x, Endoscope);
        AssertOnLineAt(x, Light);
    }

    [Fact]
    public void Camera_v3MovesTheLightByTheArrowKeysAfterTheClick()
    {
        var onClick = Program.BuildScene("Camera_v3", CenterLine);
        Program.Play("up", onClick);
        AssertOnLineAt(0, Light);
        Program.Play("click", onClick);
        for (int i = 0; i < 21; i++) { Program.Play("up", onClick); }
        AssertOnLineAt(10.5f, Light);
        AssertOnLineAt(10.5f, Endoscope);

        Program.Play("down", onClick);
        AssertOnLineAt(10, Light);
        AssertOnLineAt(10, Endoscope); // no point passed
        Program.Play("down", onClick);
        AssertOnLineAt(9.5f, Light);
        AssertOnLineAt(9.5f, Endoscope);

        for (int i = 0; i < 70; i++) { Program.Play("up", onClick); }
        Program.Play("down", onClick); // back from the last point
        AssertOnLineAt(39.5f, Light);
    }

    [Fact]
    public void FpsMoverTurnsTheEndoscopeOnlyWhileTheLeftButtonIsHeld()
    {
        Program.BuildScene("Camera_v3", CenterLine);
        Scene.Active.MouseX = 90;
        Scene.Active.Step(Program.FrameSeconds);
        Assert.Equal(1, Endoscope.forward.z, 0.001f);

        Program.Play("drag 90 30", null);
        Assert.Equal(0.866f, Endoscope.forward.x, 0.001f);
        Assert.Equal(0.5f, Endoscope.forward.y, 0.001f);
        Assert.Equal(0, Endoscope.forward.z, 0.001f);
        Program.Play("drag 90 0", null); // turns about the vertical, keeping the pitch
        Assert.Equal(0.5f, Endoscope.forward.y, 0.001f);
        Assert.Equal(-0.866f, Endoscope.forward.z, 0.001f);
    }

    [Fact]
    public void QuitControlerQuitsOnEscape()
    {
        Program.BuildScene("Camera_v3", CenterLine);
        Program.Play("up", null);
        Assert.False(Scene.Active.QuitCalled);
        Program.Play("esc", null);
        Assert.True(Scene.Active.QuitCalled);
    }

    [Fact]
    public void ButtonScriptLogsTheClick()
    {
        var onClick = Program.BuildScene("Camera_v3", CenterLine);
        var output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { Program.Play("click", onClick); }
        finally { Console.SetOut(output); }
        Assert.Equal("押された!", log.ToString().Trim());
    }
}

/*
 * Runs one scene frame by frame from typed input, in place of the engine's scene and Play button.
 * Main reads the centre line's vertices from an OBJ file and has BuildScene wire the named mover,
 * the button and the other scripts into a fresh Scene.Active. It then reads one line of words per
 * frame, and Play turns those words into held keys, a mouse drag or button clicks before stepping
 * the scene. After each frame, Main prints the endoscope's position and facing and the light's
 * position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays one scene from typed input, standing in for the engine's scene and Play button:
/// example MOVER CENTERLINE.obj, then one line of words a frame (up, down, esc, click, drag DX DY).
/// </summary>
public static class Program
{
    /// <summary>
    /// Each Play advances the simulated clock by this amount, which is about 30 frames a second.
    /// </summary>
    public const float FrameSeconds = 0.0333f;

    public static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: example ButtonMove|CameraMoveCenter|Camera_v3 centerline.obj");
            // A wrong argument count exits with 2, and a normal end returns 0.
            return 2;
        }
        // Only lines of exactly four words that start with "v" become points, kept in file order:
        // "v 1 2 3" gives (1, 2, 3), while "vn ..." lines and "v" lines with a fourth coordinate
        // are skipped.
        var centerLine = File.ReadLines(args[1])
            .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .Where(words => words.Length == 4 && words[0] == "v")
            .Select(words => new Vector3(Number(words[1]), Number(words[2]), Number(words[3])))
            .ToArray();
        var onClick = BuildScene(args[0], centerLine);
        var endoscope = GameObject.Find("Endoscope").transform;
        var light = GameObject.Find("Light").transform;
        string frame;
        // QuitCalled is checked before reading, so after an esc frame no further line is read.
        while (!Scene.Active.QuitCalled && (frame = Console.ReadLine()) != null)
        {
            Play(frame, onClick);
            Console.WriteLine($"endoscope {Text(endoscope.position)} forward {Text(endoscope.forward)} light {Text(light.position)}");
        }
        return 0;
    }

    /// <summary>
    /// Builds a fresh scene around the named mover and returns what the button's onClick list
    /// runs.
    /// </summary>
    public static List<Action> BuildScene(string mover, Vector3[] centerLine)
    {
        // The constructor replaces Scene.Active, so this must come before any object is made, or
        // the objects would join the previous scene.
        new Scene();
        var centerLines = new GameObject("CenterLine");
        centerLines.AddComponent<MeshFilter>().mesh = new Mesh { vertices = centerLine };
        var endoscope = new GameObject("Endoscope");
        var light = new GameObject("Light");
        var button = new GameObject("Button");
        // The parent lets Play's "Canvas/Button" path match this object.
        button.transform.parent = new GameObject("Canvas").transform;
        var scripts = new GameObject("Scripts");
        var onClick = new List<Action>();
        switch (mover)
        {
            case "ButtonMove":
                var buttonMove = scripts.AddComponent<ButtonMove>();
                buttonMove.centerLines = centerLines;
                buttonMove.virtualEndoscope = endoscope;
                buttonMove.lightSource = light;
                onClick.Add(buttonMove.OnClick);
                break;
            case "CameraMoveCenter":
                var cameraMoveCenter = scripts.AddComponent<CameraMoveCenter>();
                cameraMoveCenter.centerLines = centerLines;
                cameraMoveCenter.virtualEndoscope = endoscope;
                cameraMoveCenter.lightSource = light;
                // This mover adds no click listener.
                break;
            case "Camera_v3":
                var cameraV3 = scripts.AddComponent<Camera_v3>();
                cameraV3.centerLines = centerLines;
                cameraV3.light_source = light;
                cameraV3.virtul_endscope = endoscope;
                onClick.Add(cameraV3.OnClick);
                break;
            default:
                throw new ArgumentException("no such mover: " + mover);
        }
        // Added last, so the mover's OnClick runs before this one.
        onClick.Add(button.AddComponent<ButtonScript>().OnClick);
        var fpsMover = endoscope.AddComponent<FPS_mover>();
        fpsMover.camera = endoscope;
        fpsMover.x_sensi = 1;
        fpsMover.y_sensi = 1;
        scripts.AddComponent<QuitControler>();
        return onClick;
    }

    /// <summary>
    /// Plays one frame with the input that its words hold.
    /// </summary>
    public static void Play(string frame, List<Action> onClick)
    {
        var scene = Scene.Active;
        // Input is cleared every frame, so a key or drag counts only for the frame whose line
        // names it.
        scene.KeysHeld.Clear();
        scene.MouseButtonsHeld.Clear();
        scene.MouseX = scene.MouseY = 0;
        var words = frame.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < words.Length; i++)
        {
            switch (words[i])
            {
                case "up": scene.KeysHeld.Add(KeyCode.UpArrow); break;
                case "down": scene.KeysHeld.Add(KeyCode.DownArrow); break;
                case "esc": scene.KeysHeld.Add(KeyCode.Escape); break;
                case "click":
                    // Once the button has been destroyed, Find returns null and later clicks do
                    // nothing.
                    if (GameObject.Find("Canvas/Button") != null) { onClick.ForEach(listener => listener()); }
                    break;
                case "drag":
                    scene.MouseButtonsHeld.Add(0);
                    // "drag" takes the next two words as DX and DY, so a missing number makes the
                    // index run past the array and throw. With several drags in one line, the last
                    // one wins.
                    scene.MouseX = Number(words[++i]);
                    scene.MouseY = Number(words[++i]);
                    break;
            }
        }
        // Step runs only after all of the frame's input is set, so Start, Update and due repeating
        // calls all see it.
        scene.Step(FrameSeconds);
    }

    /// <summary>
    /// The invariant culture makes "2.468" parse with a dot as the decimal separator whatever the
    /// machine's locale.
    /// </summary>
    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static string Text(Vector3 v) => FormattableString.Invariant($"({v.x:F2}, {v.y:F2}, {v.z:F2})");
}

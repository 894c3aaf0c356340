// A stand-in for the Unity engine's input, log and application: only what the scripts call. The
// input is what the host set on the scene for the frame.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum KeyCode
    {
        UpArrow,
        DownArrow,
        Escape,
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Scene.Active.KeysHeld.Contains(key);

        public static bool GetMouseButton(int button) => Scene.Active.MouseButtonsHeld.Contains(button);

        public static float GetAxis(string axisName) =>
            axisName == "Mouse X" ? Scene.Active.MouseX : axisName == "Mouse Y" ? Scene.Active.MouseY : 0;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Scene.Active.QuitCalled = true;
        }
    }
}

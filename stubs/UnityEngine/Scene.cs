// A stand-in for the Unity engine's host side: the scene's objects, the input of a frame and the
// frame step, which the engine itself would run. Time is simulated, not the wall clock.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public class Scene
    {
        /// <summary>
        /// The scene that new objects join; a new Scene replaces it.
        /// </summary>
        public static Scene Active { get; private set; } = new Scene();

        public readonly List<GameObject> Objects = new List<GameObject>();
        public float Time;
        public readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        public readonly HashSet<int> MouseButtonsHeld = new HashSet<int>();
        public float MouseX;
        public float MouseY;
        public bool QuitCalled;

        public Scene()
        {
            Active = this;
        }

        /// <summary>
        /// One frame: each script's Start once before its first Update, then Update, then the
        /// InvokeRepeating calls that are due; then the clock moves on by seconds.
        /// </summary>
        public void Step(float seconds)
        {
            var scripts = Objects.SelectMany(o => o.Scripts).ToList();
            foreach (var script in scripts.Where(s => !s.started))
            {
                script.started = true;
                script.Call("Start");
            }
            foreach (var script in scripts) { script.Call("Update"); }
            foreach (var script in scripts)
            {
                foreach (var repeating in script.repeating)
                {
                    for (; repeating.next <= Time; repeating.next += repeating.rate) { script.Call(repeating.methodName); }
                }
            }
            Time += seconds;
        }
    }
}

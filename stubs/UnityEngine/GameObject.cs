// A stand-in for the Unity engine's objects and components: only what the scripts call, and
// what the host side needs to build a scene. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Takes a GameObject out of the scene: Find no longer finds it and its scripts get no
        /// more calls.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject) { Scene.Active.Objects.Remove(gameObject); }
        }
    }

    public class GameObject : Object
    {
        public string name;
        public Transform transform { get; }
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Scene.Active.Objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        internal IEnumerable<MonoBehaviour> Scripts => components.OfType<MonoBehaviour>();

        /// <summary>
        /// Finds an object by name, or by a path of names such as "Canvas/Button" that its parents
        /// must match.
        /// </summary>
        public static GameObject Find(string name)
        {
            var names = name.Split('/');
            return Scene.Active.Objects.FirstOrDefault(o => IsAt(o.transform, names, names.Length - 1));
        }

        private static bool IsAt(Transform transform, string[] names, int index) =>
            index < 0 || (transform != null && transform.gameObject.name == names[index] && IsAt(transform.parent, names, index - 1));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        internal readonly List<Repeating> repeating = new List<Repeating>();

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            repeating.Add(new Repeating { methodName = methodName, next = Scene.Active.Time + time, rate = repeatRate });
        }

        /// <summary>
        /// Calls a script's own method, private or not, while its object is in the scene; as in
        /// the engine, an exception is logged and the frame goes on.
        /// </summary>
        internal void Call(string methodName)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || !Scene.Active.Objects.Contains(gameObject)) { return; }
            try { method.Invoke(this, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }
    }

    internal class Repeating
    {
        public string methodName;
        public float next;
        public float rate;
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Transform parent { get; set; }
        public Vector3 forward { get; private set; } = new Vector3(0, 0, 1);
        private Vector3 right = new Vector3(1, 0, 0);
        private Vector3 up = new Vector3(0, 1, 0);

        public Matrix4x4 localToWorldMatrix => new Matrix4x4(right, up, forward, position);

        /// <summary>
        /// Turns forward towards the point, keeping right level with the world; looking straight
        /// up or down keeps the old right, and looking at its own position changes nothing.
        /// </summary>
        public void LookAt(Vector3 worldPosition)
        {
            var direction = worldPosition - position;
            if (direction.magnitude == 0) { return; }
            forward = direction.Normalized();
            var level = Vector3.Cross(new Vector3(0, 1, 0), forward);
            if (level.magnitude > 0) { right = level.Normalized(); }
            up = Vector3.Cross(forward, right);
        }

        /// <summary>
        /// Moves along the object's own axes.
        /// </summary>
        public void Translate(float x, float y, float z)
        {
            position = localToWorldMatrix.MultiplyPoint3x4(new Vector3(x, y, z));
        }

        /// <summary>
        /// Turns in degrees about the object's own axes, in the engine's order: y, then x, then z.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Turn(up, yAngle);
            Turn(right, xAngle);
            Turn(forward, zAngle);
        }

        /// <summary>
        /// Turns in degrees about the object's own axes or, with Space.World, about the world's.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            if (relativeTo == Space.Self) { Rotate(xAngle, yAngle, zAngle); return; }
            Turn(new Vector3(0, 0, 1), zAngle);
            Turn(new Vector3(1, 0, 0), xAngle);
            Turn(new Vector3(0, 1, 0), yAngle);
        }

        private void Turn(Vector3 axis, float degrees)
        {
            right = Vector3.Turn(right, axis, degrees);
            up = Vector3.Turn(up, axis, degrees);
            forward = Vector3.Turn(forward, axis, degrees);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Mesh
    {
        public Vector3[] vertices { get; set; }
    }
}

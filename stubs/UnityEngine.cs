// Stand-in for the Unity engine (the host): not Unity, only the members that the Belerophon module
// and the other stand-ins call, so that the module's code runs as it would in the game. What the
// player would see and hear is written as text on standard output; Debug.Log goes to standard error.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class GameObject
    {
        public string name;
        public readonly Transform transform;
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Calls the named method, private ones too, on each component that has it: the host
        /// calls FixedUpdate and OnGUI this way.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var component in components.ToArray())
            {
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            }
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    /// <summary>
    /// Plays the clips it holds; each clip that starts is written out.
    /// </summary>
    public class Animation : Component
    {
        public readonly List<string> clips = new List<string>();

        public void Rewind()
        {
        }

        public void PlayQueued(string clip)
        {
            Console.WriteLine("animation " + clip + " plays on " + name);
        }
    }

    public class AudioClip
    {
        public string name;
    }

    /// <summary>
    /// Each sound that starts or stops is written out, with the object it plays from.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound " + clip.name + " plays from " + name + (loop ? ", looping" : ""));
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Console.WriteLine("sound " + clip.name + " stops at " + name);
            }
            isPlaying = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float time => (float)clock.Elapsed.TotalSeconds;
    }

    public class GUIStyle
    {
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
    }

    /// <summary>
    /// IMGUI drawn as text: each label is written as it stands, each button as [its label].
    /// </summary>
    public static class GUILayout
    {
        private static string pressed;
        private static float dragX, dragY;

        /// <summary>
        /// Host: the user presses the button with this label; it answers true in the next window
        /// drawn.
        /// </summary>
        public static void Press(string label)
        {
            pressed = label;
        }

        /// <summary>
        /// Host: the user drags the next window drawn by (dx, dy).
        /// </summary>
        public static void Drag(float dx, float dy)
        {
            dragX = dx;
            dragY = dy;
        }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            Console.WriteLine("window at (" + screenRect.x + ", " + screenRect.y + ")");
            func(id);
            pressed = null;
            screenRect.x += dragX;
            screenRect.y += dragY;
            dragX = dragY = 0;
            return screenRect;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Console.WriteLine(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Console.WriteLine("[" + text + "]");
            if (text != pressed)
            {
                return false;
            }
            pressed = null;
            return true;
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }
    }
}

// Stand-in for the part of the Unity engine (UnityEngine, and UnityEngine.UI's Text) that src/ calls.
// The engine does not run here and is not rebuilt: this keeps the scene's objects, the prefs, the
// time and the coroutines in memory, and Engine, which is not Unity's, lets a console program load
// scenes and run frames as the engine's player loop would. print and logged exceptions go to
// standard error, as the engine's player log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null);
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Only objects active in the hierarchy are found, as in the engine.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.scene.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.scene.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>
        /// Finds a direct child by name, active or not.
        /// </summary>
        public Transform Find(string name)
        {
            return children.FirstOrDefault(child => child.gameObject.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class AudioSource : Behaviour
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            Console.Error.WriteLine(message);
        }

        /// <summary>
        /// Runs the routine to its first yield at once; the engine resumes it in later frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(routine);
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Kept in memory for the run; a key never set reads as "" or 0.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key)
        {
            return values.TryGetValue(key, out object value) && value is string text ? text : "";
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out object value) && value is int number ? number : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class Time
    {
        public static float timeScale = 1;

        public static float deltaTime
        {
            get { return Engine.step * timeScale; }
        }
    }

    public static class Application
    {
        public static int loadedLevel { get; private set; }

        /// <summary>
        /// Drops the current scene's objects and routines, has the registered builder make scene
        /// index anew, and sends Awake to its behaviours.
        /// </summary>
        public static void LoadLevel(int index)
        {
            Engine.scene.Clear();
            Engine.routines.Clear();
            loadedLevel = index;
            Engine.sceneBuilder(index);
            Engine.Send("Awake");
        }
    }

    /// <summary>
    /// Not Unity's: the player loop that a console program drives in the engine's place.
    /// </summary>
    public static class Engine
    {
        internal const float step = 0.02f;
        public static Action<int> sceneBuilder;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<(IEnumerator routine, float resumeAt)> routines = new List<(IEnumerator, float)>();
        private static float clock;

        /// <summary>
        /// Runs frames of one fixed step for that many seconds: each sends Update to every enabled
        /// behaviour on an active object, even while timeScale is 0, then resumes the routines
        /// whose wait, in scaled time, is over.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int frame = (int)Math.Round(seconds / step); frame > 0; frame--)
            {
                clock += Time.deltaTime;
                Send("Update");
                foreach (var waiting in routines.Where(r => r.resumeAt <= clock).ToArray())
                {
                    routines.Remove(waiting);
                    Resume(waiting.routine);
                }
            }
        }

        public static void Quit()
        {
            Send("OnApplicationQuit");
        }

        internal static void Resume(IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                {
                    routines.Add((routine, clock + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        /// <summary>
        /// Calls the message by name, private or not, as the engine does; an exception is logged
        /// and the others still get the message.
        /// </summary>
        internal static void Send(string message)
        {
            var receivers = scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>());
            foreach (MonoBehaviour receiver in receivers.Where(b => b.enabled || message != "Update").ToArray())
            {
                try
                {
                    receiver.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(receiver, null);
                }
                catch (TargetInvocationException e)
                {
                    Console.Error.WriteLine(e.InnerException);
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

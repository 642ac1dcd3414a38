// Stand-in for the parts of UnityEngine (with UnityEngine.UI and UnityEngine.AI) that the game calls:
// Unity is not on these machines and is not rebuilt. It holds one scene of GameObjects, and Engine,
// the frame step that the start and the tests call in the engine's place. Positions and rotations
// are plain values: nothing is rendered, no physics runs, Translate moves in world space.
#pragma warning disable 660, 661
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return (!a && !b) || ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
            GameObject clone = Clone(original, null, clones);
            clone.name += "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (Object c in clones.Values)
            {
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.GetValue(c) is Object v && clones.ContainsKey(v))
                    {
                        f.SetValue(c, clones[v]);
                    }
                }
            }
            foreach (Object c in clones.Values.ToArray())
            {
                if (c is MonoBehaviour m)
                {
                    // Every cloned script gets Awake even when its object is inactive; Unity calls
                    // Awake only once the object is active.
                    Engine.Call(m, "Awake");
                }
            }
            return clone;
        }

        private static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> clones)
        {
            GameObject g = new GameObject(original.name);
            g.tag = original.tag;
            g.activeSelf = original.activeSelf;
            g.transform.SetParent(parent);
            g.transform.position = original.transform.position;
            g.transform.rotation = original.transform.rotation;
            clones[original] = g;
            clones[original.transform] = g.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component k = c.Copy();
                g.components.Add(k);
                clones[c] = k;
            }
            foreach (Transform t in original.transform.children)
            {
                Clone(t.gameObject, g.transform, clones);
            }
            return g;
        }

        public static void Destroy(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g)
            {
                Engine.Scene.Remove(g);
                g.components.ForEach(c => c.destroyed = true);
                g.transform.children.ForEach(t => Destroy(t.gameObject));
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Scene.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only sets the flag: OnEnable and OnDisable are not called here, unlike Unity. Start
            // runs at the next Step instead.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            T c = Activator.CreateInstance<T>();
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                // Runs Awake even on an inactive object, where Unity waits until the object is
                // activated.
                Engine.Call(m, "Awake");
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        // Calls the method, private too, on each script of the object; the engine logs an error when none has it.
        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
            {
                received |= Engine.Call(m, methodName);
            }
            if (!received)
            {
                // Prints to standard output instead of logging an error, as Unity does when no
                // script has the method.
                Console.WriteLine("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            return Engine.Scene.Find(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Transform parent;
        internal List<Transform> children = new List<Transform>();

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public void Translate(Vector3 translation)
        {
            position += translation;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message)
        {
            Console.WriteLine(message);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Schedule(this, methodName, null, time);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(Engine.Schedule(this, null, routine, 0));
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.Routines.RemoveAll(r => r.Body == routine);
        }
    }

    // The engine's part: the scene, and the frame step that calls Start, Update, Invoke and coroutines.
    public static class Engine
    {
        public const float Frame = 0.02f;
        public static List<GameObject> Scene = new List<GameObject>();
        internal static List<Routine> Routines = new List<Routine>();

        internal class Routine
        {
            public MonoBehaviour Owner;
            public string Method;
            public IEnumerator Body;
            public float Due;
        }

        internal static Routine Schedule(MonoBehaviour owner, string method, IEnumerator body, float delay)
        {
            Routine r = new Routine { Owner = owner, Method = method, Body = body, Due = Time.time + delay };
            Routines.Add(r);
            return r;
        }

        internal static void Resume(Routine r)
        {
            if (r.Body.MoveNext())
            {
                // WaitForSeconds is the only yield value that waits for time; any other value
                // resumes at the next frame.
                r.Due = Time.time + (r.Body.Current is WaitForSeconds w ? w.seconds : 0);
            }
            else
            {
                Routines.Remove(r);
            }
        }

        // Calls a method with no parameters, private too; false when the script has none of that name.
        internal static bool Call(MonoBehaviour m, string method)
        {
            MethodInfo info = m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (info == null)
            {
                return false;
            }
            try
            {
                info.Invoke(m, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        public static void Step()
        {
            Time.deltaTime = Frame * Time.timeScale;
            Time.time += Time.deltaTime;
            MonoBehaviour[] scripts = Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(m => m.enabled).ToArray();
            foreach (MonoBehaviour m in scripts.Where(m => !m.started))
            {
                m.started = true;
                Call(m, "Start");
            }
            foreach (MonoBehaviour m in scripts.Where(m => m))
            {
                Call(m, "Update");
            }
            foreach (Routine r in Routines.ToArray())
            {
                // Only destroyed owners drop their routines. Unity also stops coroutines when an
                // object is deactivated, but this stub keeps running them on inactive objects and
                // disabled scripts.
                if (!r.Owner)
                {
                    Routines.Remove(r);
                }
                else if (r.Due <= Time.time && r.Method == null)
                {
                    Resume(r);
                }
                else if (r.Due <= Time.time)
                {
                    Routines.Remove(r);
                    Call(r.Owner, r.Method);
                }
            }
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Frame); i++)
            {
                Step();
            }
        }

        // A scene load: every object of the scene is destroyed, with what it had scheduled.
        public static void Clear()
        {
            Scene.ToList().ForEach(Object.Destroy);
            Routines.Clear();
        }

        // Takes an object and its children out of the scene, as a prefab asset stands outside it.
        public static GameObject ToAsset(GameObject g)
        {
            Scene.Remove(g);
            g.transform.children.ForEach(t => ToAsset(t.gameObject));
            return g;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward
        {
            get { return new Vector3(0, 0, 1); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    // A rotation held as its Euler angles; the default is the identity.
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public static class Time
    {
        public static float timeScale = 1, deltaTime, time;
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    // Saved in memory for the run: ints, floats and strings under their keys.
    public static class PlayerPrefs
    {
        public static SortedDictionary<string, object> Saved = new SortedDictionary<string, object>();

        private static T Get<T>(string key, T defaultValue)
        {
            return Saved.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key)
        {
            return Get(key, 0f);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Saved[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Saved[key] = value;
        }

        public static void DeleteAll()
        {
            Saved.Clear();
        }
    }

    // Records which scene was asked for; the start loads it.
    public static class Application
    {
        public static int loadedLevel;
        public static string LevelToLoad;

        public static void LoadLevel(int index)
        {
            LevelToLoad = index.ToString();
        }

        public static void LoadLevel(string name)
        {
            LevelToLoad = name;
        }
    }

    public static class RenderSettings
    {
        public static float fogDensity;
    }

    public enum CameraClearFlags
    {
        Skybox,
        SolidColor,
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Starts as SolidColor, whereas a new Camera in Unity starts with Skybox.
        /// </summary>
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class SkinnedMeshRenderer : Component
    {
        /// <summary>
        /// Reading materials returns the same array each time, whereas Unity's materials property
        /// gives this renderer its own material copies.
        /// </summary>
        public Material[] materials = { new Material() };

        // Each copy has materials of its own.
        internal override Component Copy()
        {
            SkinnedMeshRenderer r = (SkinnedMeshRenderer)base.Copy();
            r.materials = Array.ConvertAll(materials, m => new Material { mainTexture = m.mainTexture });
            return r;
        }
    }

    public class Animator : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Collider : Behaviour
    {
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public float fillAmount;
    }
}

namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour
    {
        public bool carving, carveOnlyStationary;
    }
}

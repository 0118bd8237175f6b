// Stand-in for the Unity engine, which cannot run here: the object tree, a frame loop with
// Awake, Start, Update, coroutines and Invoke, game time, PlayerPrefs kept in memory and scene
// loading, with only the members that the game's scripts call. Sound is not played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Imitates only the parts of Unity that the game's scripts touch, with Engine.Frame as the single
/// place where time passes, scripts run and scene loads finish.
/// </summary>
public class Object
{
    /// <summary>
    /// Unity delays destruction until after the current frame and can also destroy components; this
    /// stub removes a GameObject and its children at once and ignores any other object.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is GameObject go)
        {
            go.transform.parent = null;
            Engine.Remove(go);
        }
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }
}

public class GameObject : Object
{
    public string name;
    public string tag = "Untagged";
    public Transform transform;
    internal List<Component> components = new List<Component>();
    internal bool destroyed;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public GameObject gameObject => this;
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        // Only the flag changes; unlike Unity, no OnEnable or OnDisable is called.
        activeSelf = value;
    }

    public T GetComponent<T>()
    {
        return components.OfType<T>().FirstOrDefault();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public static GameObject Find(string name)
    {
        return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public static GameObject FindGameObjectWithTag(string tag)
    {
        return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>()
    {
        return gameObject.GetComponent<T>();
    }
}

public class Transform : Component
{
    public Vector3 position;
    private Transform parentTransform;
    private readonly List<Transform> children = new List<Transform>();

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

    public int childCount => children.Count;

    public Transform GetChild(int index)
    {
        return children[index];
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public void StartCoroutine(IEnumerator routine)
    {
        Engine.StartRoutine(this, routine);
    }

    public void Invoke(string methodName, float time)
    {
        StartCoroutine(InvokeAfter(methodName, time));
    }

    private IEnumerator InvokeAfter(string methodName, float time)
    {
        yield return new WaitForSeconds(time);
        Engine.Call(this, methodName);
    }

    public static void print(object message)
    {
        Debug.Log(message);
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds)
    {
        this.seconds = seconds;
    }
}

public class AudioClip : Object
{
}

public class AudioSource : Behaviour
{
    /// <summary>
    /// Unlike Unity, isPlaying never returns to false, and Play and PlayOneShot set it even on a
    /// disabled source, which Unity would not play.
    /// </summary>
    public bool isPlaying { get; private set; }

    public void Play()
    {
        isPlaying = true;
    }

    public void PlayOneShot(AudioClip clip)
    {
        isPlaying = true;
    }
}

public class Animator : Behaviour
{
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

    /// <summary>
    /// Unlike Unity's spherical Slerp, this stub interpolates in a straight line.
    /// </summary>
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
    {
        t = Math.Clamp(t, 0f, 1f);
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }
}

public static class Mathf
{
    public static float Floor(float f)
    {
        return (float)Math.Floor(f);
    }

    public static int Clamp(int value, int min, int max)
    {
        return Math.Clamp(value, min, max);
    }
}

public static class Time
{
    public static float deltaTime;
    public static float timeScale = 1f;
}

public static class Debug
{
    public static void Log(object message)
    {
        Console.WriteLine(message);
    }
}

public static class PlayerPrefs
{
    private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
    private static readonly Dictionary<string, float> floats = new Dictionary<string, float>();

    public static int GetInt(string key) => ints.GetValueOrDefault(key);
    public static void SetInt(string key, int value) => ints[key] = value;
    public static float GetFloat(string key) => floats.GetValueOrDefault(key);
    public static void SetFloat(string key, float value) => floats[key] = value;
}

public class AsyncOperation
{
    internal string scene;
    public bool allowSceneActivation = true;
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
}

public static class Application
{
    public static void LoadLevel(string name)
    {
        Engine.LoadScene(name);
    }
}

// The engine's part that the host drives: the live objects, the frame loop and the scene loads.
public static class Engine
{
    private class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public double wakeAt;
        public int frame;
    }

    internal static readonly List<GameObject> objects = new List<GameObject>();
    private static readonly List<Routine> routines = new List<Routine>();
    private static double now;
    private static int frame;
    internal static AsyncOperation loading;

    // Builds the scene of that name or build index; set by the host.
    public static Action<string> sceneLoader;

    public static void LoadScene(string name)
    {
        objects.ForEach(o => o.destroyed = true);
        objects.Clear();
        routines.Clear();
        loading = null;
        sceneLoader(name);
    }

    internal static void Remove(GameObject go)
    {
        go.destroyed = true;
        objects.Remove(go);
        for (int i = go.transform.childCount - 1; i >= 0; i--)
        {
            Remove(go.transform.GetChild(i).gameObject);
        }
    }

    public static void Frame(float seconds)
    {
        Time.deltaTime = seconds * Time.timeScale;
        now += Time.deltaTime;
        frame++;
        if (loading != null && loading.progress < 0.9f)
        {
            loading.progress = Math.Min(0.9f, loading.progress + 0.3f);
        }
        else if (loading != null && loading.allowSceneActivation)
        {
            AsyncOperation done = loading;
            LoadScene(done.scene);
            done.progress = 1f;
            done.isDone = true;
        }
        // Unity skips Start and Update on disabled behaviours; this stub calls them on every
        // MonoBehaviour of an active object, whatever its enabled flag.
        List<MonoBehaviour> scripts = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        foreach (MonoBehaviour script in scripts.Where(s => !s.awoken))
        {
            script.awoken = true;
            Call(script, "Awake");
        }
        foreach (MonoBehaviour script in scripts.Where(s => !s.started))
        {
            script.started = true;
            Call(script, "Start");
        }
        scripts.ForEach(s => Call(s, "Update"));
        foreach (Routine routine in routines.ToList())
        {
            if (routine.owner.gameObject.destroyed)
            {
                routines.Remove(routine);
            }
            else if (routine.frame < frame && now >= routine.wakeAt - 1e-5)
            {
                Step(routine);
            }
        }
    }

    internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
    {
        Routine routine = new Routine { owner = owner, body = body };
        routines.Add(routine);
        Step(routine);
    }

    private static void Step(Routine routine)
    {
        routine.frame = frame;
        if (!routine.body.MoveNext())
        {
            routines.Remove(routine);
            return;
        }
        routine.wakeAt = routine.body.Current is WaitForSeconds wait ? now + wait.seconds : now;
    }

    internal static void Call(MonoBehaviour script, string methodName)
    {
        if (!script.gameObject.destroyed)
        {
            script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
        }
    }
}

// Stand-in of the Unity engine: the frame loop (Engine, stand-in-only), Time and Debug.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
  // stand-in-only: the Unity player's frame loop, driven by the host and the tests.
  public static class Engine {
    internal static List<GameObject> s_objects = new List<GameObject>();
    internal static List<MonoBehaviour> s_toStart = new List<MonoBehaviour>();
    internal static List<Invocation> s_invokes = new List<Invocation>();
    internal static List<Coroutine> s_coroutines = new List<Coroutine>();
    static List<Object> s_toDestroy = new List<Object>();

    internal class Invocation {
      internal MonoBehaviour m_target;
      internal string m_method;
      internal float m_time;

      internal Invocation(MonoBehaviour target, string method, float time) {
        m_target = target;
        m_method = method;
        m_time = time;
      }
    }

    // stand-in-only: receives each level name given to Application.LoadLevelAdditive(Async).
    public static Action<string> levelLoader = LogLevel;

    static void LogLevel(string name) {
      Debug.Log("loading level " + name);
    }

    // stand-in-only: one frame. Starts, Updates, due Invokes, coroutines, then the end of the
    // frame: input edges clear and destroyed objects go. Objects made during a frame start in the next.
    public static void Step(float deltaTime) {
      Time.s_deltaTime = deltaTime;
      Time.s_time += deltaTime;
      Time.s_frameCount++;
      foreach (MonoBehaviour b in s_toStart.ToArray()) {
        if (b && !(b.enabled && b.gameObject.activeInHierarchy)) continue;
        s_toStart.Remove(b);
        if (!b) continue;
        b.m_started = true;
        Send(b, "Start");
      }
      foreach (MonoBehaviour b in Behaviours()) {
        if (b && b.m_started && b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");
      }
      foreach (Invocation i in s_invokes.ToArray()) {
        if (i.m_time > Time.s_time) continue;
        s_invokes.Remove(i);
        if (i.m_target) Send(i.m_target, i.m_method);
      }
      foreach (Coroutine c in s_coroutines.ToArray()) {
        if (!c.m_owner) s_coroutines.Remove(c);
        else if (c.m_lastFrame != Time.frameCount && c.m_resumeAt <= Time.s_time && !c.Advance()) s_coroutines.Remove(c);
      }
      Input.EndFrame();
      while (s_toDestroy.Count > 0) {
        Object o = s_toDestroy[0];
        s_toDestroy.RemoveAt(0);
        DestroyNow(o);
      }
    }

    // stand-in-only: destroys every object now (OnDestroy runs) and clears the frame loop,
    // time, input, the level loader, the application's requests and the screen, for a fresh start.
    public static void Reset() {
      // Until none is left, since an OnDestroy may make new objects.
      while (s_objects.Count > 0) DestroyNow(s_objects[0].transform.root.gameObject);
      s_toStart.Clear();
      s_invokes.Clear();
      s_coroutines.Clear();
      s_toDestroy.Clear();
      Time.s_deltaTime = Time.s_time = 0;
      Time.s_frameCount = 0;
      Input.Reset();
      Resources.UnloadUnusedAssets();
      levelLoader = LogLevel;
      Application.quitRequested = false;
      Application.openedURLs.Clear();
      Screen.width = 1024;
      Screen.height = 768;
      Screen.fullScreen = false;
      Screen.showCursor = true;
    }

    // stand-in-only: sends a message (e.g. OnApplicationFocus with a bool, or OnApplicationQuit
    // with null) to every live MonoBehaviour that has it.
    public static void SendMessageToAll(string message, object arg) {
      foreach (MonoBehaviour b in Behaviours()) {
        if (!b) continue;
        if (arg == null) Send(b, message);
        else Send(b, message, arg);
      }
    }

    static List<MonoBehaviour> Behaviours() {
      List<MonoBehaviour> all = new List<MonoBehaviour>();
      foreach (GameObject go in s_objects) {
        foreach (Component c in go.m_components) {
          if (c is MonoBehaviour) all.Add((MonoBehaviour)c);
        }
      }
      return all;
    }

    // Calls the instance method of that name taking that many arguments, public or not, found on
    // the most-derived class first. An exception in it is reported and the frame goes on, as in Unity.
    internal static void Send(MonoBehaviour target, string message, params object[] args) {
      MethodInfo method = Find(target.GetType(), message, args.Length);
      if (method == null) return;
      try {
        method.Invoke(target, args);
      } catch (TargetInvocationException e) {
        System.Console.Error.WriteLine(e.InnerException);
      }
    }

    static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

    static MethodInfo Find(Type type, string message, int argCount) {
      string key = type.FullName + ":" + message + ":" + argCount;
      MethodInfo found;
      if (s_methods.TryGetValue(key, out found)) return found;
      for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType) {
        foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
          if (m.Name == message && m.GetParameters().Length == argCount) found = m;
        }
      }
      s_methods[key] = found;
      return found;
    }

    internal static void ScheduleDestroy(Object obj) {
      if (obj && !s_toDestroy.Contains(obj)) s_toDestroy.Add(obj);
    }

    // A GameObject takes its children and components with it; OnDestroy runs before each is gone.
    static void DestroyNow(Object obj) {
      if (obj.m_destroyed) return;
      GameObject go = obj as GameObject;
      Component component = obj as Component;
      if (go != null) {
        foreach (Component c in go.m_components.ToArray()) {
          if (c is MonoBehaviour) Send((MonoBehaviour)c, "OnDestroy");
        }
        foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
        foreach (Component c in go.m_components) c.m_destroyed = true;
        go.transform.parent = null;
        s_objects.Remove(go);
      } else if (component != null) {
        if (component is MonoBehaviour) Send((MonoBehaviour)component, "OnDestroy");
        component.gameObject.m_components.Remove(component);
      }
      obj.m_destroyed = true;
    }
  }

  public sealed class Time {
    internal static float s_deltaTime;
    internal static float s_time;
    internal static int s_frameCount;

    public static float deltaTime {
      get { return s_deltaTime; }
    }

    public static int frameCount {
      get { return s_frameCount; }
    }
  }

  public sealed class Debug {
    // One line on standard output.
    public static void Log(object message) {
      System.Console.Out.WriteLine(message);
    }
  }
}

// Stand-in of the Unity engine (Unity 4.x API): the base of every engine object, and the
// attributes and exception the game uses.
using System;

// Equals/GetHashCode stay reference-based; only the operators follow Unity's "destroyed == null".
#pragma warning disable 660, 661

namespace UnityEngine {
  public class Object {
    string m_name = "";
    internal bool m_destroyed;

    // A component's name is its GameObject's name, as in Unity.
    public string name {
      get { Component c = this as Component; return c != null ? c.gameObject.name : m_name; }
      set { Component c = this as Component; if (c != null) c.gameObject.name = value; else m_name = value; }
    }

    // Takes effect at the end of the frame (Engine.Step).
    public static void Destroy(Object obj) {
      Engine.ScheduleDestroy(obj);
    }

    static bool IsNull(Object o) {
      return (object)o == null || o.m_destroyed;
    }

    public static bool operator ==(Object a, Object b) {
      if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
      return (object)a == (object)b;
    }

    public static bool operator !=(Object a, Object b) {
      return !(a == b);
    }

    public static implicit operator bool(Object o) {
      return !IsNull(o);
    }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute {
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class HideInInspector : Attribute {
  }

  public class UnityException : Exception {
    public UnityException(string message) : base(message) {
    }
  }
}

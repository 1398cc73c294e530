// Stand-in of the Unity engine (Unity 4.x API): GameObject, the holder of components.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public sealed class GameObject : Object {
    internal List<Component> m_components = new List<Component>();
    Transform m_transform;
    bool m_active = true;
    int m_layer;

    public GameObject() : this("New Game Object") {
    }

    public GameObject(string name) {
      this.name = name;
      m_transform = AddComponent<Transform>();
      Engine.s_objects.Add(this);
    }

    public Transform transform {
      get { return m_transform; }
    }

    // Unity 4's `active`: sets the object's own state; Update and picking need the parents active too.
    // Components added while inactive wake when it becomes active, children first, as a level's
    // objects do once their fields are filled.
    public bool active {
      get { return m_active; }
      set {
        m_active = value;
        if (activeInHierarchy) Wake(this);
      }
    }

    static void Wake(GameObject go) {
      foreach (Transform child in go.m_transform.m_children.ToArray()) {
        if (child.gameObject.m_active) Wake(child.gameObject);
      }
      foreach (Component c in go.m_components.ToArray()) {
        MonoBehaviour behaviour = c as MonoBehaviour;
        if (behaviour != null && !behaviour.m_awoken) {
          behaviour.m_awoken = true;
          Engine.Send(behaviour, "Awake");
        }
      }
    }

    internal bool activeInHierarchy {
      get { return m_active && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
    }

    public int layer {
      get { return m_layer; }
      set { m_layer = value; }
    }

    // Awake runs here on an active object, Start before the component's first Update.
    public T AddComponent<T>() where T : Component {
      T component = (T)Activator.CreateInstance(typeof(T), true);
      component.m_gameObject = this;
      m_components.Add(component);
      MonoBehaviour behaviour = component as MonoBehaviour;
      if (behaviour != null) {
        Engine.s_toStart.Add(behaviour);
        if (activeInHierarchy) {
          behaviour.m_awoken = true;
          Engine.Send(behaviour, "Awake");
        }
      }
      return component;
    }

    public T GetComponent<T>() {
      foreach (Component c in m_components) {
        if (c is T) return (T)(object)c;
      }
      return default(T);
    }

    // This object's and its active descendants' components, parents first.
    public T[] GetComponentsInChildren<T>() {
      List<T> found = new List<T>();
      Collect(this, found);
      return found.ToArray();
    }

    static void Collect<T>(GameObject go, List<T> found) {
      foreach (Component c in go.m_components) {
        if (c is T) found.Add((T)(object)c);
      }
      foreach (Transform child in go.m_transform.m_children) {
        if (child.gameObject.m_active) Collect(child.gameObject, found);
      }
    }

    // The first active object with that name, anywhere in the world.
    public static GameObject Find(string name) {
      foreach (GameObject go in Engine.s_objects) {
        if (go.name == name && go.activeInHierarchy) return go;
      }
      return null;
    }
  }
}

// Stand-in of the Unity engine (Unity 4.x API): Component and Behaviour.
namespace UnityEngine {
  public class Component : Object {
    internal GameObject m_gameObject;

    public GameObject gameObject {
      get { return m_gameObject; }
    }

    public Transform transform {
      get { return m_gameObject.transform; }
    }

    // Unity 4 shortcut properties.
    public Renderer renderer {
      get { return m_gameObject.GetComponent<Renderer>(); }
    }

    public Camera camera {
      get { return m_gameObject.GetComponent<Camera>(); }
    }

    public T GetComponent<T>() {
      return m_gameObject.GetComponent<T>();
    }
  }

  public class Behaviour : Component {
    bool m_enabled = true;

    // A disabled behaviour gets no Start or Update.
    public bool enabled {
      get { return m_enabled; }
      set { m_enabled = value; }
    }
  }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the game's components. Its Update drives DoUpdate every frame unless the object is
/// frozen; timers added through AddTimer hold while it is frozen.
/// </summary>
public class MonoBehaviourEx : MonoBehaviour {
  protected bool m_frozen;
  private List<Timer> m_timers = new List<Timer>();

  internal bool frozen {
    get { return m_frozen; }
  }

  protected void Update() {
    if(!m_frozen) {
      DoUpdate(Time.deltaTime);
    }
  }

  /// <summary>
  /// Per-frame logic of the subclasses.
  /// </summary>
  public virtual void DoUpdate(float timeDelta) {
  }

  #region Freezing

  public void Freeze() {
    if(m_frozen) { return; }
    OnFreeze();
  }

  public void UnFreeze() {
    if(!m_frozen) { return; }
    OnUnFreeze();
  }

  public virtual void OnFreeze() {
    m_frozen = true;
  }

  public virtual void OnUnFreeze() {
    m_frozen = false;
  }

  #endregion

  /// <summary>
  /// The callback gets the timer after the delay (and every delay if cyclic); the timer holds
  /// while this object is frozen.
  /// </summary>
  public Timer AddTimer(float delay, Action<Timer> callback, bool cyclic = false) {
    // Only pending timers are kept: those that have fired are destroyed.
    m_timers.RemoveAll(IsGone);
    Timer timer = gameObject.AddComponent<Timer>();
    timer.Init(delay, callback, cyclic);
    timer.m_owner = this;
    m_timers.Add(timer);
    return timer;
  }

  private static bool IsGone(Timer timer) {
    return timer == null;
  }

  /// <summary>
  /// Warned by a leaving screen shortly before it is destroyed: pending timers are dropped so
  /// their callbacks do not run on a screen that is going away.
  /// </summary>
  public void WillDestroy() {
    foreach(Timer timer in m_timers) {
      if(timer != null) { Destroy(timer); }
    }
    m_timers.Clear();
  }

  /// <summary>
  /// Target of Invoke("Destroy", t).
  /// </summary>
  public void Destroy() {
    Destroy(gameObject);
  }

  #region Children

  /// <summary>
  /// The T components of this object and its children, or (recursive) of all its descendants.
  /// </summary>
  public List<T> GetObjects<T>(bool recursive = false) where T : Component {
    List<T> found = new List<T>();
    foreach(T component in gameObject.GetComponentsInChildren<T>()) {
      Transform t = component.transform;
      if(recursive || t == transform || t.parent == transform) {
        found.Add(component);
      }
    }
    return found;
  }

  /// <summary>
  /// The T of the descendant with that name (or of direct children only); an empty name gives the
  /// first T of this object and its descendants.
  /// </summary>
  public T GetObject<T>(string name, bool recursive = true) where T : Component {
    return Find<T>(this, name, recursive);
  }

  public static T GetObject<T>(Component parent, string name) where T : Component {
    return Find<T>(parent, name, true);
  }

  public static GameObject GetChild(Component parent, string name) {
    return UnityExtensions.GetChild(parent, name, true);
  }

  public T GetComponentInChild<T>(string name) where T : Component {
    return Find<T>(this, name, true);
  }

  public static T GetComponentInChild<T>(GameObject parent, string name) where T : Component {
    return Find<T>(parent.transform, name, true);
  }

  private static T Find<T>(Component parent, string name, bool recursive) where T : Component {
    if(string.IsNullOrEmpty(name)) {
      T[] all = parent.gameObject.GetComponentsInChildren<T>();
      return all.Length > 0 ? all[0] : null;
    }
    GameObject child = UnityExtensions.GetChild(parent, name, recursive);
    return child == null ? null : child.GetComponent<T>();
  }

  #endregion
}

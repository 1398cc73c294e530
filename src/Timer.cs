using System;
using UnityEngine;

/// <summary>
/// Calls back once after its time and then removes itself, or every time if cyclic. A timer of
/// MonoBehaviourEx.AddTimer holds while its owner is frozen.
/// </summary>
public class Timer : MonoBehaviour {
  internal MonoBehaviourEx m_owner;

  private float m_time;
  private float m_elapsed;
  private bool m_cyclic;
  private Action<Timer> m_callback;

  public void Init(float time, Action<Timer> callback, bool cyclic = false) {
    m_time = time;
    m_elapsed = 0;
    m_callback = callback;
    m_cyclic = cyclic;
  }

  private void Update() {
    if(m_callback == null || (m_owner != null && m_owner.frozen)) { return; }

    m_elapsed += Time.deltaTime;
    if(m_elapsed < m_time) { return; }

    Action<Timer> callback = m_callback;
    if(m_cyclic) {
      m_elapsed -= m_time;
    } else {
      m_callback = null;
      Destroy(this);
    }
    callback(this);
  }
}

using System;
using UnityEngine;

/// <summary>
/// Fires OnTime once after the time given to Initialize, then removes itself.
/// </summary>
public class TimeBomb : MonoBehaviour {
  public Action OnTime;

  private float m_time;
  private bool m_armed;

  public TimeBomb Initialize(float time) {
    m_time = time;
    m_armed = true;
    return this;
  }

  private void Update() {
    if(!m_armed) { return; }

    m_time -= Time.deltaTime;
    if(m_time > 0) { return; }

    m_armed = false;
    Destroy(this);
    if(OnTime != null) {
      OnTime();
    }
  }
}

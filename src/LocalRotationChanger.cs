using System;
using UnityEngine;

/// <summary>
/// Turns its object's local z rotation (degrees, no wrapping: 350 to 440 turns by 90) after the
/// delay over the duration; at the end of a single run it removes itself and calls onFinish.
/// </summary>
public class LocalRotationChanger : MonoBehaviour {
  public Action onFinish;

  private float? m_from;
  private float m_to;
  private float m_delay;
  private float m_duration;
  private float m_time;
  private ChangeType m_type;

  /// <summary>
  /// From the angle the object has when the delay is over.
  /// </summary>
  public LocalRotationChanger Change(float to, float delay, float duration, ChangeType type) {
    m_from = null;
    m_to = to;
    m_delay = delay;
    m_duration = duration;
    m_time = 0;
    m_type = type;
    return this;
  }

  public LocalRotationChanger Change(float from, float to, float delay, float duration, ChangeType type) {
    Change(to, delay, duration, type);
    m_from = from;
    SetAngle(from);
    return this;
  }

  private void Update() {
    if(m_delay > 0) {
      m_delay -= Time.deltaTime;
      return;
    }
    if(m_from == null) { m_from = transform.localRotation.eulerAngles.z; }

    m_time += Time.deltaTime;
    float p = m_duration > 0 ? Mathf.Clamp01(m_time / m_duration) : 1;
    SetAngle(m_from.Value + (m_to - m_from.Value) * p);
    if(p < 1) { return; }

    m_time = 0;
    if(m_type == ChangeType.PingPongCycled) {
      float from = m_from.Value;
      m_from = m_to;
      m_to = from;
    } else if(m_type != ChangeType.StartToEndCycled) {
      Destroy(this);
      if(onFinish != null) { onFinish(); }
    }
  }

  private void SetAngle(float angle) {
    Vector3 e = transform.localRotation.eulerAngles;
    transform.localRotation = Quaternion.Euler(e.x, e.y, angle);
  }
}

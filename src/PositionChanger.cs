using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves its object (world position) to a point, or along a list of points, after the delay over
/// the duration; at the end of a single run it removes itself and calls onFinish.
/// </summary>
public class PositionChanger : MonoBehaviour {
  /// <summary>
  /// Blends a quadratic ease-in into the move: 0 moves evenly, 1 starts at rest and speeds up.
  /// </summary>
  public float m_Acceleration;
  public Action onFinish;

  private List<Vector3> m_path;
  private bool m_fromCurrent;
  private float m_delay;
  private float m_duration;
  private float m_time;
  private ChangeType m_type;

  /// <summary>
  /// From the position the object has when the delay is over.
  /// </summary>
  public PositionChanger Change(Vector3 to, float delay, float duration, ChangeType type) {
    List<Vector3> path = new List<Vector3>();
    path.Add(to);
    Change(path, delay, duration, type);
    m_fromCurrent = true;
    return this;
  }

  /// <summary>
  /// The points are passed through evenly in time, from the first to the last.
  /// </summary>
  public PositionChanger Change(List<Vector3> path, float delay, float duration, ChangeType type) {
    m_path = new List<Vector3>(path);
    m_fromCurrent = false;
    m_delay = delay;
    m_duration = duration;
    m_time = 0;
    m_type = type;
    return this;
  }

  private void Update() {
    if(m_delay > 0) {
      m_delay -= Time.deltaTime;
      return;
    }
    if(m_fromCurrent) {
      m_path.Insert(0, transform.position);
      m_fromCurrent = false;
    }

    m_time += Time.deltaTime;
    float p = m_duration > 0 ? Mathf.Clamp01(m_time / m_duration) : 1;
    transform.position = PointAt(p + m_Acceleration * (p * p - p));
    if(p < 1) { return; }

    m_time = 0;
    if(m_type == ChangeType.PingPongCycled) {
      m_path.Reverse();
    } else if(m_type != ChangeType.StartToEndCycled) {
      Destroy(this);
      if(onFinish != null) { onFinish(); }
    }
  }

  private Vector3 PointAt(float p) {
    int last = m_path.Count - 1;
    if(last == 0) { return m_path[0]; }

    float f = p * last;
    int i = (int)f;
    if(i >= last) { i = last - 1; }
    return m_path[i] + (m_path[i + 1] - m_path[i]) * (f - i);
  }
}

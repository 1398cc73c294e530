using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves its object (world position) to a point, or along a list of points, after the delay over
/// the duration; at the end of a single run it removes itself and calls onFinish.
/// </summary>
public class PositionChanger : Changer {
  /// <summary>
  /// Blends a quadratic ease-in into the move: 0 moves evenly, 1 starts at rest and speeds up.
  /// </summary>
  public float m_Acceleration;

  private List<Vector3> m_path;
  private bool m_fromCurrent;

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
    SetTiming(delay, duration, type);
    return this;
  }

  protected override void Begin() {
    if(m_fromCurrent) {
      m_path.Insert(0, transform.position);
      m_fromCurrent = false;
    }
  }

  protected override void Apply(float p) {
    transform.position = PointAt(p + m_Acceleration * (p * p - p));
  }

  protected override void Reverse() {
    m_path.Reverse();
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

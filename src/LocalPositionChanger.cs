using UnityEngine;

/// <summary>
/// Moves its object's local position to a point after the delay over the duration, and removes
/// itself when a single run is done.
/// </summary>
public class LocalPositionChanger : Changer {
  private Vector3? m_from;
  private Vector3 m_to;

  public LocalPositionChanger Change(Vector3 to, float delay, float duration, ChangeType type) {
    m_from = null;
    m_to = to;
    SetTiming(delay, duration, type);
    return this;
  }

  protected override void Begin() {
    if(m_from == null) { m_from = transform.localPosition; }
  }

  protected override void Apply(float p) {
    transform.localPosition = m_from.Value + (m_to - m_from.Value) * p;
  }

  protected override void Reverse() {
    Vector3 from = m_from.Value;
    m_from = m_to;
    m_to = from;
  }
}

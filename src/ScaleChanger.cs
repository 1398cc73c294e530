using UnityEngine;

/// <summary>
/// Scales its object (local scale) to a size after the delay over the duration, and removes
/// itself when a single run is done.
/// </summary>
public class ScaleChanger : Changer {
  private Vector3? m_from;
  private Vector3 m_to;

  public ScaleChanger Change(Vector3 to, float delay, float duration, ChangeType type) {
    m_from = null;
    m_to = to;
    SetTiming(delay, duration, type);
    return this;
  }

  protected override void Begin() {
    if(m_from == null) { m_from = transform.localScale; }
  }

  protected override void Apply(float p) {
    transform.localScale = m_from.Value + (m_to - m_from.Value) * p;
  }

  protected override void Reverse() {
    Vector3 from = m_from.Value;
    m_from = m_to;
    m_to = from;
  }
}

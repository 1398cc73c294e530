using UnityEngine;

/// <summary>
/// Turns its object's local z rotation (degrees, no wrapping: 350 to 440 turns by 90) after the
/// delay over the duration; at the end of a single run it removes itself and calls onFinish.
/// </summary>
public class LocalRotationChanger : Changer {
  private float? m_from;
  private float m_to;

  /// <summary>
  /// From the angle the object has when the delay is over.
  /// </summary>
  public LocalRotationChanger Change(float to, float delay, float duration, ChangeType type) {
    m_from = null;
    m_to = to;
    SetTiming(delay, duration, type);
    return this;
  }

  public LocalRotationChanger Change(float from, float to, float delay, float duration, ChangeType type) {
    Change(to, delay, duration, type);
    m_from = from;
    SetAngle(from);
    return this;
  }

  protected override void Begin() {
    if(m_from == null) { m_from = transform.localRotation.eulerAngles.z; }
  }

  protected override void Apply(float p) {
    SetAngle(m_from.Value + (m_to - m_from.Value) * p);
  }

  protected override void Reverse() {
    float from = m_from.Value;
    m_from = m_to;
    m_to = from;
  }

  private void SetAngle(float angle) {
    Vector3 e = transform.localRotation.eulerAngles;
    transform.localRotation = Quaternion.Euler(e.x, e.y, angle);
  }
}

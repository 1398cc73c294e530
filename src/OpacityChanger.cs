using UnityEngine;

/// <summary>
/// Animates the opacity of its object's GameElement (of a bare text: its renderer's material
/// colour) after the delay over the duration, and removes itself when a single run is done.
/// </summary>
public class OpacityChanger : Changer {
  private float? m_from;
  private float m_to;

  /// <summary>
  /// From the opacity the object has when the delay is over.
  /// </summary>
  public OpacityChanger Change(float to, float delay, float duration, ChangeType type) {
    m_from = null;
    m_to = to;
    SetTiming(delay, duration, type);
    return this;
  }

  public OpacityChanger Change(float from, float to, float delay, float duration, ChangeType type) {
    Change(to, delay, duration, type);
    m_from = from;
    SetOpacity(from);
    return this;
  }

  protected override void Begin() {
    if(m_from == null) { m_from = GetOpacity(); }
  }

  protected override void Apply(float p) {
    SetOpacity(m_from.Value + (m_to - m_from.Value) * p);
  }

  protected override void Reverse() {
    float from = m_from.Value;
    m_from = m_to;
    m_to = from;
  }

  private float GetOpacity() {
    GameElement element = GetComponent<GameElement>();
    return element != null ? element.opacity : renderer.material.color.a;
  }

  private void SetOpacity(float value) {
    GameElement element = GetComponent<GameElement>();
    if(element != null) {
      element.opacity = value;
    } else {
      Color c = renderer.material.color;
      c.a = value;
      renderer.material.color = c;
    }
  }
}

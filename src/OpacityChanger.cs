using UnityEngine;

/// <summary>
/// Animates the opacity of its object's GameElement (of a bare text: its renderer's material
/// colour) after the delay over the duration, and removes itself when a single run is done.
/// </summary>
public class OpacityChanger : MonoBehaviour {
  private float? m_from;
  private float m_to;
  private float m_delay;
  private float m_duration;
  private float m_time;
  private ChangeType m_type;

  /// <summary>
  /// From the opacity the object has when the delay is over.
  /// </summary>
  public OpacityChanger Change(float to, float delay, float duration, ChangeType type) {
    m_from = null;
    m_to = to;
    m_delay = delay;
    m_duration = duration;
    m_time = 0;
    m_type = type;
    return this;
  }

  public OpacityChanger Change(float from, float to, float delay, float duration, ChangeType type) {
    Change(to, delay, duration, type);
    m_from = from;
    SetOpacity(from);
    return this;
  }

  private void Update() {
    if(m_delay > 0) {
      m_delay -= Time.deltaTime;
      return;
    }
    if(m_from == null) { m_from = GetOpacity(); }

    m_time += Time.deltaTime;
    float p = m_duration > 0 ? Mathf.Clamp01(m_time / m_duration) : 1;
    SetOpacity(m_from.Value + (m_to - m_from.Value) * p);
    if(p < 1) { return; }

    m_time = 0;
    if(m_type == ChangeType.PingPongCycled) {
      float from = m_from.Value;
      m_from = m_to;
      m_to = from;
    } else if(m_type != ChangeType.StartToEndCycled) {
      Destroy(this);
    }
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

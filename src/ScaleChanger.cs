using UnityEngine;

/// <summary>
/// Scales its object (local scale) to a size after the delay over the duration, and removes
/// itself when a single run is done.
/// </summary>
public class ScaleChanger : MonoBehaviour {
  private Vector3? m_from;
  private Vector3 m_to;
  private float m_delay;
  private float m_duration;
  private float m_time;
  private ChangeType m_type;

  public ScaleChanger Change(Vector3 to, float delay, float duration, ChangeType type) {
    m_from = null;
    m_to = to;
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
    if(m_from == null) { m_from = transform.localScale; }

    m_time += Time.deltaTime;
    float p = m_duration > 0 ? Mathf.Clamp01(m_time / m_duration) : 1;
    transform.localScale = m_from.Value + (m_to - m_from.Value) * p;
    if(p < 1) { return; }

    m_time = 0;
    if(m_type == ChangeType.PingPongCycled) {
      Vector3 from = m_from.Value;
      m_from = m_to;
      m_to = from;
    } else if(m_type != ChangeType.StartToEndCycled) {
      Destroy(this);
    }
  }
}

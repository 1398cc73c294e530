using System;
using UnityEngine;

/// <summary>
/// The timing the changers share: after the delay, the progress runs from 0 to 1 over the
/// duration; then a cycled run starts again, a ping-pong one turns back, and a single run removes
/// the changer and calls onFinish.
/// </summary>
public abstract class Changer : MonoBehaviour {
  public Action onFinish;

  private float m_delay;
  private float m_duration;
  private float m_time;
  private ChangeType m_type;

  protected void SetTiming(float delay, float duration, ChangeType type) {
    m_delay = delay;
    m_duration = duration;
    m_time = 0;
    m_type = type;
  }

  /// <summary>
  /// Each frame once the delay is over, before Apply: a change from the current value takes it here.
  /// </summary>
  protected virtual void Begin() {
  }

  protected abstract void Apply(float progress);

  /// <summary>
  /// A ping-pong run swaps its ends.
  /// </summary>
  protected abstract void Reverse();

  private void Update() {
    if(m_delay > 0) {
      m_delay -= Time.deltaTime;
      return;
    }
    Begin();

    m_time += Time.deltaTime;
    float p = m_duration > 0 ? Mathf.Clamp01(m_time / m_duration) : 1;
    Apply(p);
    if(p < 1) { return; }

    m_time = 0;
    if(m_type == ChangeType.PingPongCycled) {
      Reverse();
    } else if(m_type != ChangeType.StartToEndCycled) {
      Destroy(this);
      if(onFinish != null) { onFinish(); }
    }
  }
}

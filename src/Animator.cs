using UnityEngine;

/// <summary>
/// Timing data of an animated object: its lifetime in seconds within the composition it belongs to,
/// and whether its playback is paused. A CompositionSequence plays while its animator is not paused.
/// </summary>
public class Animator : MonoBehaviour {
  // Scene data; start == end means the object has no lifetime of its own.
  public float m_startTime;
  public float m_endTime;

  bool m_paused;

  public void GetLifeTime(out float start, out float end) {
    start = m_startTime;
    end   = m_endTime;
  }

  public bool paused {
    get { return m_paused; }
    set { m_paused = value; }
  }
}

using System;
using UnityEngine;

/// <summary>
/// An animation made of the CompositionElements below it. Time runs from 0 to duration while the
/// animator is not paused; each element is shown within its own lifetime (its Animator's, or the
/// whole duration) and steps its sprite frames over it. A sequence plays as soon as it is loaded,
/// which is why the scenes stop it in Awake.
/// </summary>
public class CompositionSequence : GameElement {
  public Action<CompositionSequence> onFinish;

  // Scene data: a looping sequence starts over when it reaches its end.
  public bool m_loop;

  Animator m_animator;
  float    m_duration;
  float    m_time;
  float    m_delay;
  bool     m_waiting;

  CompositionElement[] m_elements;
  bool[]               m_inside;

  public override void DoUpdate(float timeDelta) {
    base.DoUpdate(timeDelta);

    if(m_waiting) {
      m_delay -= timeDelta;
      if(m_delay <= 0) { Play(); }
      return;
    }
    if(animator.paused) { return; }

    float length = duration;
    m_time += timeDelta;
    if(m_time < length) {
      Apply();
      return;
    }

    if(m_loop && length > 0) {
      m_time %= length;
    } else {
      m_time = length;
      animator.paused = true;
    }
    Apply();
    if(onFinish != null) { onFinish(this); }
  }

  /// <summary>
  /// Plays on from the current time; a sequence that has reached its end starts over.
  /// </summary>
  public void Play() {
    m_waiting = false;
    if(m_time >= duration) { m_time = 0; }
    animator.paused = false;
    Apply();
  }

  /// <summary>
  /// Holds the current frame and plays after the delay.
  /// </summary>
  public void PlayAt(float delay) {
    animator.paused = true;
    m_delay   = delay;
    m_waiting = true;
  }

  public void Stop() {
    m_waiting = false;
    animator.paused = true;
    Apply();
  }

  public void Rewind(bool toEnd) {
    Rewind(toEnd ? duration : 0f);
  }

  public void Rewind(float time) {
    m_time = Math.Max(0f, Math.Min(time, duration));
    Apply();
  }

  public Animator animator {
    get {
      if(m_animator == null) {
        m_animator = GetComponent<Animator>();
        if(m_animator == null) { m_animator = gameObject.AddComponent<Animator>(); }
      }
      return m_animator;
    }
  }

  /// <summary>
  /// The length set by the caller, else the animator's lifetime end, else the longest element.
  /// </summary>
  public float duration {
    get {
      if(m_duration > 0) { return m_duration; }

      float start, end;
      animator.GetLifeTime(out start, out end);
      if(end > 0) { return end; }

      foreach(CompositionElement element in Elements()) {
        if(element != null) { end = Math.Max(end, NaturalEnd(element)); }
      }
      return end;
    }
    set { m_duration = value; }
  }

  CompositionElement[] Elements() {
    if(m_elements == null) {
      m_elements = gameObject.GetComponentsInChildren<CompositionElement>();
      m_inside   = new bool[m_elements.Length];
      for(int i = 0; i < m_inside.Length; i++) { m_inside[i] = true; }
    }
    return m_elements;
  }

  // An element's own end: its animator's lifetime end, else the time its frames take at its FPS.
  static float NaturalEnd(CompositionElement element) {
    float start, end;
    if(LifeTime(element, out start, out end)) { return end; }
    return element.FPS > 0 ? element.framesCount / element.FPS : 0f;
  }

  static bool LifeTime(CompositionElement element, out float start, out float end) {
    start = end = 0;
    Animator elementAnimator = element.GetComponent<Animator>();
    if(elementAnimator != null) { elementAnimator.GetLifeTime(out start, out end); }
    return end > start;
  }

  /// <summary>
  /// Sets every element to the current time. An element leaving its lifetime is hidden and one
  /// entering it is shown (once the sequence itself is shown, since showing a child would bring up
  /// its renderers), so a scene's own Hide of an element holds until its lifetime changes.
  /// </summary>
  void Apply() {
    CompositionElement[] elements = Elements();
    float length = duration;
    for(int i = 0; i < elements.Length; i++) {
      CompositionElement element = elements[i];
      // Scenes destroy some elements (layers that are done with).
      if(element == null) { continue; }

      float start, end;
      if(!LifeTime(element, out start, out end)) {
        start = 0;
        end   = length;
      }
      bool inside = m_time >= start && m_time <= end;
      if(!inside) {
        if(element.visible) { element.Hide(); }
        m_inside[i] = false;
      } else if(!m_inside[i] && visible) {
        element.Show();
        m_inside[i] = true;
      }

      if(inside && element.framesCount > 1) {
        element.frame = Frame(element, m_time - start, end - start);
      }
    }
  }

  // Frames step at the element's FPS, or spread evenly over its lifetime when it has none.
  static int Frame(CompositionElement element, float elapsed, float span) {
    int last = element.framesCount - 1;
    if(element.FPS > 0) { return Math.Min((int)(elapsed * element.FPS), last); }
    if(span <= 0) { return 0; }
    return Math.Min((int)(elapsed / span * element.framesCount), last);
  }
}

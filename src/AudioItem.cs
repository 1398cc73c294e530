using System;
using UnityEngine;

/// <summary>
/// One sound on its own object: plays its clip once or looping, after a delay, fades in and out,
/// and reports the end of a non-looping play through onFinish. Play time is counted here, frame
/// by frame.
/// </summary>
public class AudioItem : MonoBehaviour {
  const float FadeInTime = 1f;

  public Action<AudioItem> onFinish;

  AudioSource m_source;
  bool m_playing = false;
  bool m_waiting = false;
  float m_delay = 0;
  float m_time = 0;
  float m_volume = 1;
  float m_fade = 1;
  float m_fadeSpeed = 0;

  internal static AudioItem Create(string name, AudioClip clip, Transform parent) {
    GameObject obj = new GameObject(name);
    obj.transform.parent = parent;
    AudioItem item = obj.AddComponent<AudioItem>();
    item.m_source = obj.AddComponent<AudioSource>();
    item.m_source.clip = clip;
    item.ApplyVolume();
    return item;
  }

  public bool cyclic {
    get { return m_source.loop; }
    set { m_source.loop = value; }
  }

  public float time {
    get { return m_time; }
  }

  public float length {
    get { return m_source.clip.length; }
  }

  internal bool playing {
    get { return m_playing; }
  }

  // The item's own level (the music volume for music), before fading and muting.
  internal float volume {
    get { return m_volume; }
    set {
      m_volume = value;
      ApplyVolume();
    }
  }

  public void Play() {
    m_time = 0;
    Continue();
  }

  // Plays on from where the item stopped.
  internal void Continue() {
    m_waiting = false;
    m_playing = true;
    m_source.Play();
  }

  public void PlayAt(float delay) {
    Stop();
    m_delay = delay;
    m_waiting = true;
  }

  public void Stop() {
    m_waiting = false;
    m_playing = false;
    m_source.Stop();
  }

  public void FadeIn() {
    m_fade = 0;
    m_fadeSpeed = 1 / FadeInTime;
    ApplyVolume();
  }

  /// <summary>
  /// Lowers the volume to silence over the given seconds, then stops.
  /// </summary>
  public void FadeOut(float time) {
    if(time <= 0 || m_fade == 0) {
      Stop();
      return;
    }
    m_fadeSpeed = -m_fade / time;
  }

  /// <summary>
  /// Moves the item to the root, so it outlives the object it was played for.
  /// </summary>
  public void Detach() {
    transform.parent = null;
  }

  public void Destroy() {
    UnityEngine.Object.Destroy(gameObject);
  }

  void Update() {
    float dt = Time.deltaTime;
    if(m_fadeSpeed != 0) {
      m_fade = Mathf.Clamp01(m_fade + m_fadeSpeed * dt);
      if(m_fade == 0 || m_fade == 1) {
        if(m_fadeSpeed < 0) {
          Stop();
        }
        m_fadeSpeed = 0;
      }
    }
    ApplyVolume();

    if(m_waiting) {
      m_delay -= dt;
      if(m_delay <= 0) {
        Play();
      }
    }
    else if(m_playing) {
      m_time += dt;
      if(m_time >= length) {
        if(cyclic) {
          m_time = length > 0 ? m_time % length : 0;
        }
        else {
          m_time = 0;
          m_playing = false;
          m_source.Stop();
          if(onFinish != null) {
            onFinish(this);
          }
        }
      }
    }
  }

  void ApplyVolume() {
    m_source.volume = AudioSystem.muted ? 0 : m_volume * m_fade;
  }
}

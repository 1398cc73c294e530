// Stand-in of the Unity engine (Unity 4.x API): sound as devices that keep their state and play
// nothing (the stand-in has no sound output).
using System;

namespace UnityEngine {
  public sealed class AudioClip : Object {
    float m_length;

    // A WAV file: the length is the size of its "data" chunk over the byte rate of its "fmt " chunk.
    internal AudioClip(byte[] wav) {
      int byteRate = 0;
      for (int i = 12; i + 8 <= wav.Length; i += 8 + BitConverter.ToInt32(wav, i + 4) + BitConverter.ToInt32(wav, i + 4) % 2) {
        string id = System.Text.Encoding.ASCII.GetString(wav, i, 4);
        if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, i + 16);
        if (id == "data" && byteRate > 0) {
          m_length = BitConverter.ToInt32(wav, i + 4) / (float)byteRate;
          break;
        }
      }
    }

    // In seconds.
    public float length {
      get { return m_length; }
    }
  }

  public sealed class AudioSource : Behaviour {
    AudioClip m_clip;
    bool m_loop;
    float m_volume = 1;
    bool m_isPlaying;
    float m_playStart;

    public AudioClip clip {
      get { return m_clip; }
      set { m_clip = value; }
    }

    public bool loop {
      get { return m_loop; }
      set { m_loop = value; }
    }

    public float volume {
      get { return m_volume; }
      set { m_volume = value; }
    }

    // Until the clip's length has passed since Play, or until Stop when looping.
    public bool isPlaying {
      get { return m_isPlaying && (m_loop || Time.s_time - m_playStart < m_clip.length); }
    }

    public void Play() {
      m_isPlaying = m_clip != null;
      m_playStart = Time.s_time;
    }

    public void Stop() {
      m_isPlaying = false;
    }
  }

  public sealed class AudioListener : Behaviour {
  }
}

using UnityEngine;

/// <summary>
/// The game's music, ambient sound (internoise) and one-shot sounds, on the app root. The static
/// API does nothing while no AudioSystem is there.
/// </summary>
public class AudioSystem : MonoBehaviour {
  const string MusicFolder = "music";

  static AudioSystem s_instance = null;
  static float s_musicVolume = 1;
  static bool s_muted = false;

  AudioHost m_host;
  AudioItem m_music;
  AudioItem m_internoise;

  void Awake() {
    s_instance = this;
    m_host = new AudioHost(gameObject);
  }

  public AudioItem currentMusic {
    get { return m_music; }
  }

  /// <summary>
  /// Whether sound can be played: the audio system is up.
  /// </summary>
  public static bool AudioEnabled {
    get { return s_instance != null; }
  }

  internal static bool muted {
    get { return s_muted; }
  }

  public static float MusicVolume {
    get { return s_musicVolume; }
    set {
      s_musicVolume = value;
      if(s_instance != null && s_instance.m_music != null) {
        s_instance.m_music.volume = value;
      }
    }
  }

  /// <summary>
  /// Plays a track of Resources/music from its start, looping, in place of the current one.
  /// </summary>
  public static void PlayMusic(string name) {
    if(s_instance == null) {
      return;
    }
    AudioItem music = s_instance.m_host.GetMusicItem(MusicFolder + "/" + name);
    if(music == null) {
      return;
    }
    if(s_instance.m_music != null) {
      s_instance.m_music.Destroy();
    }
    s_instance.m_music = music;
    music.volume = s_musicVolume;
    music.cyclic = true;
    music.Play();
  }

  public static void StopMusic() {
    if(s_instance != null && s_instance.m_music != null) {
      s_instance.m_music.Stop();
    }
  }

  /// <summary>
  /// Plays the last music on from where it stopped; with no music yet, a random track.
  /// </summary>
  public static void ContinueMusic() {
    if(s_instance == null) {
      return;
    }
    if(s_instance.m_music == null) {
      PlayRandomMusic();
    }
    else if(!s_instance.m_music.playing) {
      s_instance.m_music.Continue();
    }
  }

  public static void PlayRandomMusic() {
    if(s_instance == null) {
      return;
    }
    Object[] tracks = Resources.LoadAll(MusicFolder);
    if(tracks.Length == 0) {
      return;
    }
    PlayMusic(tracks[Randomizer.Int(0, tracks.Length)].name);
  }

  /// <summary>
  /// Loops one ambient sound; the one playing before stops. The same sound asked again plays on.
  /// </summary>
  public static void PlayInternoise(string name) {
    // The item is named after its sound.
    if(s_instance == null || (s_instance.m_internoise != null && s_instance.m_internoise.name == name)) {
      return;
    }
    StopInternoise();
    AudioItem item = s_instance.m_host.GetInternoiseItem(name);
    if(item != null) {
      item.cyclic = true;
      item.Play();
      item.FadeIn();
      s_instance.m_internoise = item;
    }
  }

  public static void StopInternoise() {
    if(s_instance != null && s_instance.m_internoise != null) {
      s_instance.m_internoise.Stop();
      s_instance.m_internoise = null;
    }
  }

  public static void PlaySound(string name) {
    if(s_instance != null) {
      s_instance.m_host.PlaySoundMultiShot(name);
    }
  }

  public static void Mute() {
    s_muted = true;
  }

  public static void UnMute() {
    s_muted = false;
  }
}

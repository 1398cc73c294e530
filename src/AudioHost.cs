using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays an object's sounds by name ("20/ho_brush" is Resources "sounds/20/ho_brush") through
/// AudioItems on children of that object. A sound without a clip gives null.
/// </summary>
public class AudioHost {
  const string SoundsFolder = "sounds/";

  GameObject m_owner;
  Dictionary<string, AudioItem> m_items = new Dictionary<string, AudioItem>();

  public AudioHost(GameObject owner) {
    m_owner = owner;
  }

  public AudioItem PlaySound(string name, bool cyclic) {
    AudioItem item = Item(name);
    if(item != null) {
      item.cyclic = cyclic;
      item.Play();
    }
    return item;
  }

  /// <summary>
  /// Plays the sound once after the given delay in seconds.
  /// </summary>
  public AudioItem PlaySoundAt(string name, float time) {
    AudioItem item = Item(name);
    if(item != null) {
      item.cyclic = false;
      item.PlayAt(time);
    }
    return item;
  }

  /// <summary>
  /// Plays the sound on an item of its own, so shots overlap; the item goes away at its end.
  /// </summary>
  public AudioItem PlaySoundMultiShot(string name) {
    AudioItem item = NewItem(SoundsFolder + name, name);
    if(item != null) {
      item.onFinish = DestroyItem;
      item.Play();
    }
    return item;
  }

  /// <summary>
  /// Plays the sound on from where it stopped, or from the start if it has not played yet.
  /// </summary>
  public AudioItem ContinueSound(string name) {
    AudioItem item = Item(name);
    if(item != null && !item.playing) {
      item.Continue();
    }
    return item;
  }

  public void StopSound(string name) {
    AudioItem item;
    if(m_items.TryGetValue(name, out item) && item != null) {
      item.Stop();
    }
  }

  public AudioItem PlayVoice(string name) {
    return PlaySound(name, false);
  }

  /// <summary>
  /// An ambient sound's item, not yet playing.
  /// </summary>
  public AudioItem GetInternoiseItem(string name) {
    return Item(name);
  }

  /// <summary>
  /// An item for the clip at the full Resources path given, not yet playing.
  /// </summary>
  public AudioItem GetMusicItem(string name) {
    return NewItem(name, name);
  }

  // The item kept for a sound name, made on first use.
  AudioItem Item(string name) {
    AudioItem item;
    if(!m_items.TryGetValue(name, out item) || item == null) {
      item = NewItem(SoundsFolder + name, name);
      if(item != null) {
        m_items[name] = item;
      }
    }
    return item;
  }

  AudioItem NewItem(string path, string name) {
    AudioClip clip = Resources.Load(path) as AudioClip;
    if(clip == null) {
      return null;
    }
    return AudioItem.Create(name, clip, m_owner.transform);
  }

  static void DestroyItem(AudioItem item) {
    item.Destroy();
  }
}

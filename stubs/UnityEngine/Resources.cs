// Stand-in of the Unity engine (Unity 4.x API): Resources reads the "Resources" folder beside the
// game's assemblies; an asset is named by its path without extension.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
  public class TextAsset : Object {
    byte[] m_bytes;

    internal TextAsset(byte[] bytes) {
      m_bytes = bytes;
    }

    public byte[] bytes {
      get { return m_bytes; }
    }
  }

  public sealed class Resources {
    // Loaded assets stay the same objects until UnloadUnusedAssets, as in Unity.
    static Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

    static string root {
      get { return Path.Combine(Path.GetDirectoryName(typeof(Engine).Assembly.Location), "Resources"); }
    }

    // The asset at that path (any extension), or null.
    public static Object Load(string path) {
      string dir = Path.Combine(root, Path.GetDirectoryName(path));
      if (!Directory.Exists(dir)) return null;
      foreach (string file in Directory.GetFiles(dir)) {
        if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path)) continue;
        Object asset = LoadFile(file);
        if (asset != null) return asset;
      }
      return null;
    }

    // Every asset in that folder.
    public static Object[] LoadAll(string path) {
      List<Object> assets = new List<Object>();
      string dir = Path.Combine(root, path);
      if (Directory.Exists(dir)) {
        string[] files = Directory.GetFiles(dir);
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files) {
          Object asset = LoadFile(file);
          if (asset != null) assets.Add(asset);
        }
      }
      return assets.ToArray();
    }

    public static void UnloadUnusedAssets() {
      s_loaded.Clear();
    }

    // Text files become TextAssets, images Texture2Ds, WAV files AudioClips, fonts Fonts.
    static Object LoadFile(string file) {
      Object asset;
      if (s_loaded.TryGetValue(file, out asset) && asset) return asset;
      switch (Path.GetExtension(file).ToLowerInvariant()) {
        case ".xml": case ".txt": case ".srt": case ".json":
          asset = new TextAsset(File.ReadAllBytes(file));
          break;
        case ".png": case ".jpg": case ".jpeg":
          Texture2D texture = new Texture2D();
          texture.LoadImage(File.ReadAllBytes(file));
          asset = texture;
          break;
        case ".wav":
          asset = new AudioClip(File.ReadAllBytes(file));
          break;
        case ".ttf": case ".otf":
          asset = new Font();
          break;
        default:
          return null;
      }
      asset.name = Path.GetFileNameWithoutExtension(file);
      s_loaded[file] = asset;
      return asset;
    }
  }
}

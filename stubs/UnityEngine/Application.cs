// Stand-in of the Unity engine (Unity 4.x API): Application and Screen. What the game asks of the
// player (load a level, quit, open a URL) is recorded for the host and the tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
  public sealed class Application {
    static string s_dataPath = Path.Combine(AppContext.BaseDirectory, "Data");

    // stand-in-only: set by Quit.
    public static bool quitRequested;

    // stand-in-only: every URL given to OpenURL, in order.
    public static List<string> openedURLs = new List<string>();

    // The game's data folder; the setter is stand-in-only.
    public static string dataPath {
      get { return s_dataPath; }
      set { s_dataPath = value; }
    }

    public static bool isEditor {
      get { return false; }
    }

    public static void LoadLevelAdditive(string name) {
      Engine.levelLoader(name);
    }

    public static void LoadLevelAdditiveAsync(string levelName) {
      Engine.levelLoader(levelName);
    }

    public static void Quit() {
      quitRequested = true;
    }

    public static void OpenURL(string url) {
      openedURLs.Add(url);
    }

    // Nothing is drawn, so the picture written is a blank 1x1 PNG.
    public static void CaptureScreenshot(string filename) {
      File.WriteAllBytes(filename, Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="));
    }
  }

  public sealed class Screen {
    static int s_width = 1024;
    static int s_height = 768;
    static bool s_fullScreen;
    static bool s_showCursor = true;

    // The setter is stand-in-only.
    public static int width {
      get { return s_width; }
      set { s_width = value; }
    }

    // The setter is stand-in-only.
    public static int height {
      get { return s_height; }
      set { s_height = value; }
    }

    public static bool fullScreen {
      get { return s_fullScreen; }
      set { s_fullScreen = value; }
    }

    public static bool showCursor {
      get { return s_showCursor; }
      set { s_showCursor = value; }
    }
  }
}

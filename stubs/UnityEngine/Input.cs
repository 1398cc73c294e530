// Stand-in of the Unity engine (Unity 4.x API): Input holds the mouse, keys and typed text that
// the host or a test sets; a press or release is seen during the next frame only.
using System.Collections.Generic;

namespace UnityEngine {
  public enum KeyCode {
    Escape = 27,
    F11 = 292
  }

  public sealed class Input {
    static Vector3 s_mousePosition;
    static bool[] s_buttons = new bool[3];
    static bool[] s_buttonsDown = new bool[3];
    static bool[] s_buttonsUp = new bool[3];
    static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
    static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
    static string s_inputString = "";

    // The setter is stand-in-only.
    public static Vector3 mousePosition {
      get { return s_mousePosition; }
      set { s_mousePosition = value; }
    }

    // The text typed during this frame; the setter is stand-in-only.
    public static string inputString {
      get { return s_inputString; }
      set { s_inputString = value; }
    }

    // stand-in-only: presses or releases a mouse button (0 left, 1 right, 2 middle).
    public static void SetMouseButton(int button, bool down) {
      if (s_buttons[button] == down) return;
      s_buttons[button] = down;
      if (down) s_buttonsDown[button] = true;
      else s_buttonsUp[button] = true;
    }

    // stand-in-only: presses or releases a key.
    public static void SetKey(KeyCode key, bool down) {
      if (down && s_keys.Add(key)) s_keysDown.Add(key);
      if (!down) s_keys.Remove(key);
    }

    public static bool GetMouseButtonDown(int button) {
      return s_buttonsDown[button];
    }

    public static bool GetMouseButtonUp(int button) {
      return s_buttonsUp[button];
    }

    public static bool GetKeyDown(KeyCode key) {
      return s_keysDown.Contains(key);
    }

    internal static void EndFrame() {
      for (int i = 0; i < 3; i++) s_buttonsDown[i] = s_buttonsUp[i] = false;
      s_keysDown.Clear();
      s_inputString = "";
    }

    internal static void Reset() {
      EndFrame();
      for (int i = 0; i < 3; i++) s_buttons[i] = false;
      s_keys.Clear();
      s_mousePosition = Vector3.zero;
    }
  }
}

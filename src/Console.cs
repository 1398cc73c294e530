using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cheat console on app_root: typed lines are commands. The first word names the command,
/// whose handler gets all the words (the name at index 0) and answers with a line for the log.
/// </summary>
public class Console : MonoBehaviour {
  private static Console s_instance;
  private static Dictionary<string, Func<string[], string>> s_commands = new Dictionary<string, Func<string[], string>>();

  private string m_line = string.Empty;

  public static Console Instance {
    get { return s_instance; }
  }

  /// <summary>
  /// A command registered again replaces the earlier handler.
  /// </summary>
  public static void RegisterCommand(string name, Func<string[], string> handler) {
    s_commands[name] = handler;
  }

  private void Awake() {
    s_instance = this;
  }

  private void Update() {
    foreach(char c in Input.inputString) {
      if(c == '\n' || c == '\r') {
        string line = m_line;
        m_line = string.Empty;
        Execute(line);
      } else {
        m_line += c;
      }
    }
  }

  private void Execute(string line) {
    string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
    if(words.Length == 0) { return; }

    Func<string[], string> handler;
    string answer = s_commands.TryGetValue(words[0], out handler) ? handler(words) : "unknown command: " + words[0];
    if(!string.IsNullOrEmpty(answer)) {
      Log(answer);
    }
  }

  public void Log(string message) {
    Debug.Log(message);
  }
}

using System.Collections.Generic;
using System.IO;

/// <summary>
/// Strings by key from a text file of "key=value" lines.
/// </summary>
public class StringTable {
  Dictionary<string, string> m_strings = new Dictionary<string, string>();

  public StringTable() {
  }

  public void Load(string fileName) {
    foreach(string line in File.ReadAllLines(fileName)) {
      int eq = line.IndexOf('=');
      if(eq > 0) {
        m_strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
      }
    }
  }

  public string this[string key] {
    get {
      string value;
      return m_strings.TryGetValue(key, out value) ? value : null;
    }
  }
}

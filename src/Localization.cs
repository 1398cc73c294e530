using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Localized strings by table and key, read from XML: root &lt;Localization&gt;, one element per
/// table, one &lt;s k="key"&gt;text&lt;/s&gt; per string.
/// </summary>
public static class Localization {
  const string DefaultTable = "default";

  static Dictionary<string, Dictionary<string, string>> s_tables = new Dictionary<string, Dictionary<string, string>>();
  static XmlDocument s_extLocKit = null;

  public static XmlDocument extLocKit {
    get { return s_extLocKit; }
  }

  /// <summary>
  /// Loads the text file at a Resources path, e.g. "text/de".
  /// </summary>
  public static void Init(string resourcePath) {
    TextAsset asset = (TextAsset)Resources.Load(resourcePath);
    XmlDocument xml = new XmlDocument();
    xml.Load(new MemoryStream(asset.bytes));
    s_extLocKit = null;
    Read(xml);
  }

  /// <summary>
  /// Loads an external localization kit, which is kept for the parts read from it directly (the
  /// strategy guide).
  /// </summary>
  public static void Init(XmlDocument xml) {
    s_extLocKit = xml;
    Read(xml);
  }

  static void Read(XmlDocument xml) {
    s_tables.Clear();
    foreach(XmlNode table in xml.DocumentElement.ChildNodes) {
      if(table.NodeType != XmlNodeType.Element) {
        continue;
      }
      Dictionary<string, string> strings = new Dictionary<string, string>();
      foreach(XmlNode s in table.SelectNodes("s")) {
        strings[s.Attributes["k"].Value] = s.InnerText;
      }
      s_tables[table.Name] = strings;
    }
  }

  public static string GetString(string key) {
    return GetString(key, DefaultTable);
  }

  /// <summary>
  /// A key not in the table gives "#table/key", so a missing string shows on screen.
  /// </summary>
  public static string GetString(string key, string table) {
    Dictionary<string, string> strings;
    string value;
    if(s_tables.TryGetValue(table, out strings) && strings.TryGetValue(key, out value)) {
      return value;
    }
    return "#" + table + "/" + key;
  }

  /// <summary>
  /// The keys of a table in file order (empty for a table that is not there).
  /// </summary>
  public static Dictionary<string, string>.KeyCollection TableKeys(string table) {
    Dictionary<string, string> strings;
    if(!s_tables.TryGetValue(table, out strings)) {
      strings = new Dictionary<string, string>();
    }
    return strings.Keys;
  }
}

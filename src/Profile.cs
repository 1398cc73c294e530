using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>
/// One player: name, options, where to resume, and that player's GameState, inventory and journal.
/// Saved as one XML file under Profiles.GetSavePath().
/// </summary>
public class Profile {
  string m_name;
  public string lastLevel = string.Empty;
  ProfileOptions m_options = new ProfileOptions();

  internal Dictionary<string, object> states = new Dictionary<string, object>();
  internal List<Tool> tools = new List<Tool>();
  Journal m_journal = new Journal();

  public Profile(string name) {
    m_name = name;
  }

  public string name {
    get { return m_name; }
  }

  public ProfileOptions options {
    get { return m_options; }
  }

  public Journal journal {
    get { return m_journal; }
    internal set { m_journal = value; }
  }

  internal string fileName {
    get {
      // The profile name typed by the player becomes the file name, minus characters a file
      // system refuses.
      string file = m_name;
      foreach(char c in Path.GetInvalidFileNameChars()) {
        file = file.Replace(c, '_');
      }
      return Path.Combine(Profiles.GetSavePath(), file + Profiles.Extension);
    }
  }

  public void Save() {
    XmlDocument doc = new XmlDocument();
    XmlElement root = Add(doc, "profile", "name", m_name, "lastLevel", lastLevel);
    Add(root, "options", "fullScreen", m_options.fullScreen, "gameType", m_options.gameType);
    foreach(KeyValuePair<string, object> it in states) {
      // The type is kept so a bool, float or string comes back as the same type.
      Add(root, "state", "key", it.Key, "type", it.Value.GetType().FullName, "value", it.Value);
    }
    foreach(Tool tool in tools) {
      Add(root, "tool", "name", tool.name, "piecesFound", tool.piecesFound, "used", tool.used);
    }
    m_journal.Write(Add(root, "journal"));

    Directory.CreateDirectory(Profiles.GetSavePath());
    doc.Save(fileName);
  }

  internal static Profile Load(string path) {
    XmlDocument doc = new XmlDocument();
    doc.Load(path);
    XmlElement root = doc.DocumentElement;
    Profile profile = new Profile(root.GetAttribute("name"));
    profile.lastLevel = root.GetAttribute("lastLevel");

    XmlElement options = (XmlElement)root.SelectSingleNode("options");
    profile.m_options.fullScreen = bool.Parse(options.GetAttribute("fullScreen"));
    profile.m_options.gameType = int.Parse(options.GetAttribute("gameType"));

    foreach(XmlElement state in root.SelectNodes("state")) {
      profile.states[state.GetAttribute("key")] = Convert.ChangeType(state.GetAttribute("value"),
        Type.GetType(state.GetAttribute("type"), true), CultureInfo.InvariantCulture);
    }
    foreach(XmlElement t in root.SelectNodes("tool")) {
      Tool tool = Tools.Copy(t.GetAttribute("name"));
      tool.piecesFound = int.Parse(t.GetAttribute("piecesFound"));
      tool.used = bool.Parse(t.GetAttribute("used"));
      profile.tools.Add(tool);
    }
    profile.m_journal.Read((XmlElement)root.SelectSingleNode("journal"));
    return profile;
  }

  // Appends an element with attributes given as name, value pairs.
  internal static XmlElement Add(XmlNode parent, string name, params object[] attributes) {
    XmlDocument doc = parent is XmlDocument ? (XmlDocument)parent : parent.OwnerDocument;
    XmlElement e = doc.CreateElement(name);
    for(int i = 0; i < attributes.Length; i += 2) {
      e.SetAttribute((string)attributes[i], Convert.ToString(attributes[i + 1], CultureInfo.InvariantCulture));
    }
    parent.AppendChild(e);
    return e;
  }
}

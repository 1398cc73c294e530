using System.Collections.Generic;

/// <summary>
/// Every tool the game knows (registered at start) and the current profile's inventory. A name
/// "tool#n" stands for piece n of a tool collected in parts.
/// </summary>
public static class Tools {
  static Dictionary<string, Tool> s_registered = new Dictionary<string, Tool>();

  public static void RegisterTool(Tool tool) {
    s_registered[tool.name] = tool;
  }

  public static Dictionary<string, Tool> Registered() {
    return s_registered;
  }

  /// <summary>
  /// Puts the tool into the inventory, or one more piece of it for a tool in parts, and returns
  /// the owned tool. A used-up tool that is added again is back in the inventory.
  /// </summary>
  public static Tool Add(string name) {
    Tool tool = Get(name);
    if(tool == null) {
      tool = Copy(BaseName(name));
      Profiles.player.tools.Add(tool);
    }
    if(tool.piecesFound < tool.pieces) {
      tool.piecesFound++;
    }
    tool.used = false;
    return tool;
  }

  /// <summary>
  /// Returns the tool while the player has found it, used up or not; null otherwise.
  /// </summary>
  public static Tool Get(string name) {
    string baseName = BaseName(name);
    return Profiles.player.tools.Find(t => t.name == baseName);
  }

  public static bool Have(string name) {
    return Get(name) != null;
  }

  /// <summary>
  /// True while the tool is in the inventory: found and not yet used up.
  /// </summary>
  public static bool HaveAlive(string name) {
    Tool tool = Get(name);
    return tool != null && !tool.used;
  }

  /// <summary>
  /// Takes a tool that was applied out of the inventory; it still counts as found (Have).
  /// </summary>
  public static void Remove(string name) {
    Tool tool = Get(name);
    if(tool != null) {
      tool.used = true;
    }
  }

  /// <summary>
  /// The tools in the inventory, in the order they were found.
  /// </summary>
  public static List<Tool> Owned() {
    return Profiles.player.tools.FindAll(t => !t.used);
  }

  // A profile's own copy of a registered tool, so pieces found belong to that profile. A name
  // not registered (yet) gets a tool without art.
  internal static Tool Copy(string name) {
    Tool registered;
    if(!s_registered.TryGetValue(name, out registered)) {
      return new Tool(name, null, null);
    }
    Tool tool = new Tool(name, registered.icon, registered.image);
    tool.localizedName = registered.localizedName;
    tool.pieces = registered.pieces;
    return tool;
  }

  internal static string BaseName(string name) {
    int hash = name.IndexOf('#');
    return hash < 0 ? name : name.Substring(0, hash);
  }
}

using UnityEngine;

/// <summary>
/// An inventory item: its id, art, localized name and, for an item collected in parts, how many
/// parts exist and how many are found.
/// </summary>
public class Tool {
  string m_name;
  Texture m_icon;
  Texture m_image;

  public string localizedName;
  public int pieces = 1;
  public int piecesFound = 0;
  // Set when the tool was applied and left the inventory (Tools.Remove).
  internal bool used = false;

  public Tool(string name, Texture icon, Texture image) {
    m_name = name;
    m_icon = icon;
    m_image = image;
    localizedName = name;
  }

  public string name {
    get { return m_name; }
  }

  public Texture icon {
    get { return m_icon; }
  }

  public Texture image {
    get { return m_image; }
  }
}

using UnityEngine;

/// <summary>
/// A text element showing one localized string.
/// </summary>
public class LocalizedText : GameElement {
  const string FontName = "maiandra";
  // Character size 1 as the credits expect; they scale the text by 10.
  const float FontSize = 1f;

  public static LocalizedText Create(string key, string table) {
    TextMesh mesh = TextMeshExtensions.CreateTextMesh(Localization.GetString(key, table), FontName, FontSize);
    mesh.name = key;
    return mesh.gameObject.AddComponent<LocalizedText>();
  }
}

using System;
using System.Text;
using UnityEngine;

public static class TextMeshExtensions {
  // Average glyph advance in local units at characterSize 1: half the 1.3 line height of Unity's
  // default font size. Fonts carry no metrics here, so every text is measured with this estimate.
  private const float CharAdvance = 0.65f;

  /// <summary>
  /// Breaks the text between words so that no line is wider than width (in the units of the text's
  /// parent, i.e. after its own scale); line breaks already in the text are kept.
  /// </summary>
  public static void AlignWords(this TextMesh textMesh, float width) {
    float charWidth = CharAdvance * textMesh.characterSize * textMesh.transform.localScale.x;
    int maxChars = (int)(width / charWidth);
    if(maxChars < 1) { maxChars = 1; }

    StringBuilder result = new StringBuilder();
    foreach(string paragraph in textMesh.text.Split('\n')) {
      if(result.Length > 0) { result.Append('\n'); }

      int lineLength = 0;
      foreach(string word in paragraph.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
        if(lineLength > 0 && lineLength + 1 + word.Length > maxChars) {
          result.Append('\n');
          lineLength = 0;
        } else if(lineLength > 0) {
          result.Append(' ');
          lineLength++;
        }
        result.Append(word);
        lineLength += word.Length;
      }
    }
    textMesh.text = result.ToString();
  }

  /// <summary>
  /// Fades the text's material colour from transparent to the given alpha.
  /// </summary>
  public static void FadeInOldWay(this TextMesh textMesh, float to, float duration) {
    textMesh.gameObject.AddComponent<OpacityChanger>().Change(0, to, 0, duration, ChangeType.StartToEnd);
  }

  /// <summary>
  /// Fades the text's material colour from its alpha to transparent.
  /// </summary>
  public static void FadeOutOldWay(this TextMesh textMesh, float duration) {
    textMesh.gameObject.AddComponent<OpacityChanger>().Change(0, 0, duration, ChangeType.StartToEnd);
  }

  /// <summary>
  /// A new object with the text, drawn in the font "gui/font/fontName" when it exists (else with
  /// a plain text material, so its colour can still be set); size is the character size.
  /// </summary>
  public static TextMesh CreateTextMesh(string text, string fontName, float size) {
    GameObject go = new GameObject(text);
    TextMesh textMesh = go.AddComponent<TextMesh>();
    MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
    meshRenderer.castShadows = false;
    meshRenderer.receiveShadows = false;

    Font font = Resources.Load("gui/font/" + fontName) as Font;
    textMesh.font = font;
    meshRenderer.material = font != null ? font.material : new Material(Shader.Find("GUI/Text Shader"));
    textMesh.characterSize = size;
    textMesh.text = text;
    return textMesh;
  }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One page of the strategy guide: its pictures in a column from the page's origin down, and its
/// bullet text below them.
/// </summary>
public class SGPageView : GameElement {
  const float FADE_TIME = 0.5f;
  const float TEXT_WIDTH = 420;
  const float GAP = 10;

  string m_text;
  List<Texture> m_images = new List<Texture>();

  /// <summary>
  /// Pictures are Resources "strategy_guide/name"; one that is missing is left out.
  /// </summary>
  public void LoadResources(string text, string[] imageNames) {
    m_text = text;
    foreach (string imageName in imageNames) {
      Texture texture = Resources.Load("strategy_guide/" + imageName) as Texture;
      if (texture != null) m_images.Add(texture);
    }
  }

  public void Init() {
    float y = 0;
    foreach (Texture texture in m_images) {
      Sprite image = Sprite.Create("image", null, texture);
      image.transform.parent = transform;
      // A sprite's hot spot is its lower left corner: the picture hangs below y, centred.
      image.transform.localPosition = new Vector3(-image.width / 2, y - image.height, 0);
      image.ignoreMouse = true;
      y -= image.height + GAP;
    }

    TextMesh text = TextMeshExtensions.CreateTextMesh(m_text, "himalaya", 10f);
    text.name = "text";
    text.transform.parent = transform;
    text.transform.localPosition = new Vector3(-TEXT_WIDTH / 2, y, -1);
    text.anchor = TextAnchor.UpperLeft;
    text.AlignWords(TEXT_WIDTH);
  }

  // The screen fades every loaded page with itself, so this does not show a hidden page.
  public void FadeIn() {
    Fade(0, 1);
  }

  /// <summary>
  /// Returns the time after which the fade is over and the page may be hidden: a frame more than
  /// the fade, since the finished changer leaves only at the end of its last frame.
  /// </summary>
  public float FadeOut() {
    Fade(opacity, 0);
    return FADE_TIME + 0.1f;
  }

  // A quick flip back starts a new fade while the old one runs; only the new one may stay.
  void Fade(float from, float to) {
    OpacityChanger running = GetComponent<OpacityChanger>();
    if (running != null) Destroy(running);
    gameObject.AddComponent<OpacityChanger>().Change(from, to, 0, FADE_TIME, ChangeType.StartToEnd);
  }
}

using UnityEngine;

/// <summary>
/// A tutorial note over its owner screen: the localized text "tutorial_diary" of table "tutorial"
/// on a click area covering the screen. A click anywhere dismisses it.
/// </summary>
public class TutorialWindow : GameElement {
  public static TutorialWindow Create(Screen owner) {
    GameObject obj = new GameObject("tutorial_window");
    obj.transform.parent = owner.transform;
    // In front of the owner's own content, centred on the display wherever the owner stands.
    obj.transform.localPosition = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, -900) - owner.transform.localPosition;
    obj.AddComponent<BoxCollider>().size = new Vector3(App.ScreenWidth, App.ScreenHeight, 0);
    TutorialWindow window = obj.AddComponent<TutorialWindow>();

    TextMesh text = TextMeshExtensions.CreateTextMesh(Localization.GetString("tutorial_diary", "tutorial"), "himalaya", 12f);
    text.anchor = TextAnchor.MiddleCenter;
    text.alignment = TextAlignment.Center;
    text.transform.parent = obj.transform;
    text.transform.localPosition = new Vector3(0, 0, -1);
    text.AlignWords(500);

    window.onMouseClick += (w) => { window.Close(); };
    return window;
  }

  internal void Close() {
    Tutorial.Closed(this);
    Destroy(gameObject);
  }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The strategy guide's table of contents: one clickable line per chapter, from the top down. A
/// click opens the guide at the chapter's first page and hides the list.
/// </summary>
public class SGChapters : GameElement {
  const float LINE_WIDTH = 500;
  const float LINE_HEIGHT = 40;

  public void Init(Dictionary<string, int> chapters) {
    float y = 0;
    foreach (KeyValuePair<string, int> chapter in chapters) {
      TextMesh text = TextMeshExtensions.CreateTextMesh(chapter.Key, "himalaya", 14f);
      text.name = chapter.Key;
      text.anchor = TextAnchor.MiddleCenter;
      text.transform.parent = transform;
      text.transform.localPosition = new Vector3(0, y, -1);
      text.gameObject.AddComponent<BoxCollider>().size = new Vector3(LINE_WIDTH, LINE_HEIGHT, 0);

      int firstPage = chapter.Value;
      GameElement line = text.gameObject.AddComponent<GameElement>();
      line.onMouseClick += (l) => { OpenPage(firstPage); };
      y -= LINE_HEIGHT;
    }
  }

  public bool isShown {
    get { return visible; }
  }

  void OpenPage(int page) {
    transform.root.GetComponent<StrategyGuideScreen>().ShowPage(page);
    Hide();
  }
}

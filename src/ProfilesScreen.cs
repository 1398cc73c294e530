using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The "profiles" screen: one clickable line per saved profile, from the top down. A click makes
/// that profile current and closes the screen; new asks for a name, delete removes the current
/// profile and its file.
/// </summary>
public class ProfilesScreen : Screen {
  const float LINE_WIDTH = 300;
  const float LINE_HEIGHT = 40;

  [SerializeField] private Transform m_list = null;
  [SerializeField] private Button m_btnNew = null;
  [SerializeField] private Button m_btnDelete = null;
  [SerializeField] private Button m_btnClose = null;

  List<GameObject> m_lines = new List<GameObject>();

  public override void Start() {
    base.Start();
    m_btnNew.onMouseClick += (b) => { AskNewProfile(); };
    m_btnDelete.onMouseClick += (b) => { DeleteCurrent(); };
    m_btnClose.onMouseClick += (b) => { App.screenStack.Pop(this); };
    ShowList();
  }

  void ShowList() {
    foreach (GameObject line in m_lines) {
      Destroy(line);
    }
    m_lines.Clear();

    float y = 0;
    foreach (Profile profile in Profiles.list) {
      TextMesh text = TextMeshExtensions.CreateTextMesh(profile.name, "himalaya", 14f);
      text.anchor = TextAnchor.MiddleCenter;
      text.transform.parent = m_list;
      text.transform.localPosition = new Vector3(0, y, -1);
      text.gameObject.AddComponent<BoxCollider>().size = new Vector3(LINE_WIDTH, LINE_HEIGHT, 0);

      Profile chosen = profile;
      text.gameObject.AddComponent<GameElement>().onMouseClick += (l) => {
        Choose(chosen);
        App.screenStack.Pop(this);
      };
      m_lines.Add(text.gameObject);
      y -= LINE_HEIGHT;
    }
  }

  void Choose(Profile profile) {
    Profiles.Choose(profile);
    NotificationCenter.Post("ProfileChoosed", this, null);
  }

  // Asked as the main menu asks: an empty name creates nothing, and with no profile left the
  // dialog cannot be dismissed, since Play needs one.
  void AskNewProfile() {
    RequestDialog<string>.DoShow("newProfile", dialog => {
      if (dialog.result != string.Empty) {
        Profiles.AddProfile(dialog.result, true);
        Choose(Profiles.current);
        ShowList();
      }
    }, null, Profiles.current == null);
  }

  void DeleteCurrent() {
    Profiles.Delete(Profiles.current);
    if (Profiles.list.Count > 0) {
      Choose(Profiles.list[0]);
    } else {
      NotificationCenter.Post("LastProfileDelete", this, null);
      AskNewProfile();
    }
    ShowList();
  }
}

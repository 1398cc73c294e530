/*
 * Handles the notebook close-up, where taking the note reveals a ring to collect. Opening the zoom
 * sets 28_saw_scheme. Taking the note sets 28_chest_note_read, which the chest zoom uses to hide
 * its small note layer.
 */
using UnityEngine;

public class Scene_28_zoom_notebook : ZoomScene {
  [SerializeField] Sprite m_layerNote;
  [SerializeField] Sprite m_layerNoteBig;
  [SerializeField] ActiveZone m_zoneTakeNote;

  [SerializeField] Sprite     m_layerRing;
  [SerializeField] ActiveZone m_zoneTakeRing;

  public override void Awake() {
    base.Awake();

    ShowTipOnClick("background", "28_bomb_scheme");

    GameState.SetIfNot("28_saw_scheme", true);

    m_zoneTakeRing.Hide();
  }

  public override void Start() {
    base.Start();

    // The note layer is destroyed rather than hidden. On a first completion, the big note is shown
    // as a postcard and then flown to the diary; otherwise the diary page is added directly.
    AddTriggerTask(m_zoneTakeNote, task => {
                                     m_zoneTakeNote.Hide();
                                     m_zoneTakeRing.Activate();

                                     Destroy(m_layerNote.gameObject);
                                     GameState.Set("28_chest_note_read", true);

                                     if (!task.complete)
                                       ShowPostCard(m_layerNoteBig, () => FlyToDiary(m_layerNoteBig, "story_page_13_Note"));
                                     else
                                       Profiles.current.journal.AddPage("story_page_13_Note");
                                   });

    // The ring zone is live only after the note is taken.
    AddFindToolTask("17_hatch_ring", m_zoneTakeRing, task => {
                                                       m_zoneTakeRing.Hide();
                                                       HideItemForTask(m_layerRing, task);
                                                     });
  }
}

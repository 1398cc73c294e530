/*
 * Controls the chest close-up. Taking the gas jet cap reveals a notebook zone, and opening the
 * notebook swaps its sprites and shows a zone leading to the notebook zoom. The small note layer
 * is hidden once the notebook zoom sets 28_chest_note_read, which is checked on Start and whenever
 * a child zoom closes.
 */
using UnityEngine;

public class Scene_28_zoom_chest : ZoomScene {
  [SerializeField] Sprite m_gasJet;
  [SerializeField] Sprite m_notebook;
  [SerializeField] Sprite m_notebookOpen;
  [SerializeField] Sprite m_layerNoteSmall;
  [SerializeField] ActiveZone m_zoneOpenNotebook;
  [SerializeField] ActiveZone m_zoneReadNotebook;

  public override void Awake() {
    base.Awake();

    CreateZoomLink(m_zoneReadNotebook, "28_zoom_notebook");

    m_zoneOpenNotebook.Hide();
    m_zoneReadNotebook.Hide();

    m_notebookOpen    .Hide();
    m_layerNoteSmall  .Hide();
  }

  public override void Start() {
    base.Start();

    // The open-notebook zone appears only after the cap is found.
    AddFindToolTask("28_gas_jet_cap", m_gasJet.name, task => m_zoneOpenNotebook.Show());

    AddTriggerTask(m_zoneOpenNotebook, task => {
                                         HideItemForTask(m_notebook, task);
                                         ShowItemForTask(m_notebookOpen, task);
                                         ShowItemForTask(m_layerNoteSmall, task);
                                         m_zoneOpenNotebook.Hide();
                                         m_zoneReadNotebook.Show();

                                         // When task.complete is true, no sound plays and
                                         // m_notebook is also hidden explicitly.
                                         if (!task.complete)
                                           PlaySound("28/notebook_open");
                                         else
                                           m_notebook.Hide();
                                       });

    ShowTipOnClick("tip_clothing", "28_clothing_zoom");
    
    RecalcTasksFlag();
    ValidateLayers();
  }

  public override void OnZoomClose(ZoomScene zoom) {
    base.OnZoomClose(zoom);

    ValidateLayers();
  }

  public override Vector2? HintCandidate() {
    Vector2? pos = base.HintCandidate();

    // Points at the notebook until its zoom has been visited.
    if (!pos.HasValue && !GameState.Has("28_zoom_notebook_visited"))
      pos = (Vector2)m_zoneOpenNotebook.transform.position;

    return pos;
  }

  void ValidateLayers() {
    if (GameState.Has("28_chest_note_read"))
      m_layerNoteSmall.Hide();
  }
}

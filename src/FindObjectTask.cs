using System;
using UnityEngine;

/// <summary>
/// An item of a hidden-object scene, found by a click on it while it is listed in the panel. An
/// enclosed item cannot be found until the scene frees it; the freeing is kept in GameState under
/// the enclosure key, so it survives a reload.
/// </summary>
public class FindObjectTask : Task {
  GameObject m_reference;
  string     m_enclosureKey;

  public FindObjectTask(HiddenObjectScene scene, string id, GameObject reference, string enclosureKey, Action<Task> callback)
    : base(scene, id, reference.GetComponent<GameElement>(), callback) {
    m_reference    = reference;
    m_enclosureKey = enclosureKey;
  }

  public GameObject reference {
    get { return m_reference; }
  }

  public bool enclosed {
    get { return m_enclosureKey != null && !GameState.Has(m_enclosureKey); }
  }

  protected override void OnTriggerClick(MouseResponder responder) {
    if(complete || enclosed || !((HiddenObjectScene)m_scene).shownItems.Contains(m_reference.name)) { return; }
    Complete();
  }
}

/*
 * Runs a zoom view where three straw layers are cleared in a fixed order before a scoop can be
 * taken. Each straw trigger hides its own zone, activates the next one and records a GameState
 * flag. Taking the scoop closes the zoom.
 */
using UnityEngine;

public class Scene_19_zoom_straw : ZoomScene
{
  [SerializeField] Sprite m_straw1;
  [SerializeField] Sprite m_straw2;
  [SerializeField] Sprite m_straw3;
  [SerializeField] Sprite m_scoop;
  [SerializeField] ActiveZone m_zoneStraw1;
  [SerializeField] ActiveZone m_zoneStraw2;
  [SerializeField] ActiveZone m_zoneStraw3;
  [SerializeField] ActiveZone m_zoneTakeScoop;

	public override void Awake()
  {
    base.Awake();

    // Only the first straw zone stays visible at start. Each later zone is revealed by the
    // callback of the one before it, so the player must click them in order.
    m_zoneStraw2.Hide();
    m_zoneStraw3.Hide();
    m_zoneTakeScoop.Hide();
  }

	public override void Start()
  {
    base.Start();

    AddTriggerTask(m_zoneStraw1, (Task task) => {
      // When the task is already complete, no sound plays, but the zones and sprites are still set
      // to the same end state.
      if (!task.complete)
        PlaySound("19/remove_hay");
      m_zoneStraw1.Hide();
      m_zoneStraw2.Activate();
      HideItemForTask(m_straw1, task);
      GameState.Set("19_straw_use_1", true);
    });

    AddTriggerTask(m_zoneStraw2, (Task task) => {
      if (!task.complete)
        PlaySound("19/remove_hay");
      m_zoneStraw2.Hide();
      m_zoneStraw3.Activate();
      HideItemForTask(m_straw2, task);
      GameState.Set("19_straw_use_2", true);
    });

    AddTriggerTask(m_zoneStraw3, (Task task) => {
      if (!task.complete)
        PlaySound("19/remove_hay");
      m_zoneStraw3.Hide();
      m_zoneTakeScoop.Activate();
      HideItemForTask(m_straw3, task);
      GameState.Set("19_straw_use_3", true);
    });

    // This is the last step of the chain. Disable() closes the zoom only after the scoop tool is
    // taken.
    AddFindToolTask("19_scoop", m_zoneTakeScoop, (Task task) => {
      HideItemForTask(m_scoop, task);
      m_zoneTakeScoop.Hide();
      Disable();
    });

    // This runs after all four tasks are registered, so the recalculation sees the whole set.
    RecalcTasksFlag();
  }
}

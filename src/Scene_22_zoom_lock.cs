using UnityEngine;

/// <summary>
/// Runs the lock zoom. Applying the key shows it with the crystal light and enables a second zone.
/// Clicking that zone sets the door-open flag, which the door scene reads when this zoom closes.
/// </summary>
public class Scene_22_zoom_lock : ZoomScene
{
  [SerializeField] ActiveZone m_zoneApplyKey;
  [SerializeField] ActiveZone m_zoneUseKey;
  [SerializeField] Sprite m_crystalLight;
  [SerializeField] Sprite m_key;

	public override void Awake()
  {
    base.Awake();
    
    m_zoneUseKey.Hide();
    m_zoneApplyKey.Activate();
    m_crystalLight.Hide();
    m_key.Hide();
    ShowTipOnClick(m_zoneApplyKey, "20_lock_1", "20_lock_2");
    Profiles.current.journal.GoalsAdd("goals_page_22_0");
  }

	public override void Start()
  {
    base.Start();

    // The callback hides the apply zone and activates the turn zone, so the key must be inserted
    // before it can be turned.
    AddApplyToolTask("26_key", m_zoneApplyKey, (Task task) => {
      if (!task.complete)
        PlaySound("22/insert_key");

      m_zoneApplyKey.Hide();
      m_zoneUseKey.Activate();
      ShowItemForTask(m_crystalLight, task);
      ShowItemForTask(m_key, task);
    }, false);

    AddTriggerTask(m_zoneUseKey, (Task task) => {
      // The flag is set on every call, including when the task is already complete.
      GameState.SetIfNot("22_door_open", true);

      if (!task.complete)
      {
        PlaySound("22/rotate_key");
        Profiles.current.journal.GoalsRemove("goals_page_22_1");
        m_key.PlayAnimation();
        // The delay of 1 second lets the key animation play before the zoom closes.
        DisableAt(1f);
      }
    });

    RecalcTasksFlag();
  }
}

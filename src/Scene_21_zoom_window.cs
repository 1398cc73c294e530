/*
 * Runs a zoom view with one pickup: taking the hook hides its zone and sprite and then closes the
 * zoom.
 */
using UnityEngine;

public class Scene_21_zoom_window : ZoomScene
{
  [SerializeField] ActiveZone m_zoneTakeHook;
  [SerializeField] Sprite m_hook;

	public override void Awake()
  {
    base.Awake();
  }

	public override void Start()
  {
    base.Start();

    AddFindToolTask("21_hook", m_zoneTakeHook, (Task task) => {
      m_zoneTakeHook.Hide();
      m_hook.Hide();
      Disable();
    });

    RecalcTasksFlag();
  }
}

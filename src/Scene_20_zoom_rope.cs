/*
 * Runs a zoom view with one pickup: taking the rope hides its zone and sprite and then closes the
 * zoom.
 */
using UnityEngine;

public class Scene_20_zoom_rope : ZoomScene
{
  [SerializeField] ActiveZone m_zoneTakeRope;
  [SerializeField] Sprite m_rope;

	public override void Awake()
  {
    base.Awake();
  }

	public override void Start()
  {
    base.Start();

    AddFindToolTask("20_rope", m_zoneTakeRope, (Task task) => {
      m_zoneTakeRope.Hide();
      m_rope.Hide();
      Disable();
    });

    RecalcTasksFlag();
  }
}

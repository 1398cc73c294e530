/*
 * Handles the zoom where the ring and then the rope ladder are fixed. The ladder zone opens only
 * after the ring is placed. Placing the ladder sets 29_ladder_inplace, which the cave scene reads,
 * and disables the zoom after 1 s.
 */
using UnityEngine;

public class Scene_29_zoom_ring : ZoomScene
{
	[SerializeField]
	private Sprite m_layerRing;
    [SerializeField]
    private Sprite m_layerRopeLadder;
	
	[SerializeField]
	private ActiveZone m_zoneApplyRing;
    [SerializeField]
    private ActiveZone m_zoneApplyRopeLadder;

    public override void Awake()
	{
		base.Awake();
		
		m_layerRing.Hide();
		m_layerRopeLadder.Hide();
		
		m_zoneApplyRopeLadder.Hide();

		Profiles.current.journal.GoalsAdd("goals_page_29_2");
		
		// Before the lake is drained the ladder zone gives two tips, and afterwards it gives only
		// the second.
		if(GameState.Has("29_water_down") == false)
            ShowTipOnClick(m_zoneApplyRopeLadder, "29_ring_1", "29_ring_2");
		else
			ShowTipOnClick(m_zoneApplyRopeLadder, "29_ring_2");
		ShowTipOnClick("zone_apply_ring", "29_apply_ring");
	}
	
	public override void Start()
	{
		base.Start();
		
		AddApplyToolTask("32_ring", m_zoneApplyRing, delegate(Task task) {
			if(!task.complete) {
				PlaySound("29/put_ring");
				// This flag is set only on a fresh placement. The cave scene reads it to let the
				// rope ladder close this zoom.
				GameState.Set("29_ladder_ring_inplace", true);
			}
			m_zoneApplyRing.Hide(); 
			m_zoneApplyRopeLadder.Activate();
			ShowItemForTask(m_layerRing, task);
		});

        AddApplyToolTask("23_rope_ladder", m_zoneApplyRopeLadder, delegate(Task task) {
            if(!task.complete)
                PlaySound("29/insert_rope");
            ShowItemForTask(m_layerRopeLadder, task);
            GameState.Set("29_ladder_inplace", true);
            DisableAt(1.0f);
        });
    }
}

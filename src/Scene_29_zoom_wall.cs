/*
 * Handles the zoom where the wet rag clears clay from a wall sign. Applying the rag sets
 * 29_sign_sawn, which the joints minigame and the cave scene check. After the clearing animation,
 * a sign tip zone appears.
 */
using UnityEngine;

public class Scene_29_zoom_wall : ZoomScene
{
	[SerializeField]
	private CompositionSequence m_animClayClear;
	
	[SerializeField]
	private ActiveZone m_zoneApplyRag;
	[SerializeField]
	private ActiveZone m_zoneTipSign;
	
	public override void Awake()
	{
		base.Awake();
		
		m_zoneTipSign.Hide();
		m_animClayClear.Stop();
		
		ShowTipOnClick(m_zoneApplyRag, "29_dirt");
		ShowTipOnClick(m_zoneTipSign, "29_sign_on_wall");
	}
	
	public override void Start()
	{
		base.Start();
		
		AddApplyToolTask("29_wet_rag", m_zoneApplyRag, delegate(Task task) {
			GameState.Set("29_sign_sawn", true);
			m_zoneApplyRag.Hide();
			if(!task.complete)
			{
				GameState.Set("29_clean_wall", true);
				// The joints minigame's Start adds the same story page when 29_clean_wall is set.
				if(GameState.Has("29_mg_joints_visited"))
					Profiles.current.journal.AddPage("story_page_33"); 
				PlaySound("29/clear_sign");
				m_animClayClear.Play();
				m_animClayClear.onFinish = delegate(CompositionSequence anim)  { m_zoneTipSign.Activate(); };
			}else
			{
				Destroy(m_animClayClear.gameObject);
				m_zoneTipSign.Activate();
			}
		});
	}
	
	public override void OnWrongTool(ApplyToolTask task)
	{
		// On the dirt, the brush and the dry rag are dropped with their own tips instead of the
		// default wrong-tool response.
		if(task.trigger == m_zoneApplyRag)
		{
			if(InventoryPanel.instance.activeTool.name == "20_brush")
			{
				InventoryPanel.instance.DropActiveTool(true);
				ShowTip("29_brush2dirt");
				return;
			}
			else if(InventoryPanel.instance.activeTool.name == "23_rag")
			{
				InventoryPanel.instance.DropActiveTool(true);
				ShowTip("29_dryrag2dirt");
				return;
			}
		}
		
		base.OnWrongTool(task);
	}
}

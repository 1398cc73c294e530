/*
 * Handles the zoom where three sign key parts go into one slot in any order. Each part that is
 * placed plays a sound, sets its own inplace flag for the cave scene's layers and swaps the slot
 * tip. When all three are in, the composite task adds a story page and a goal, sets
 * 29_sign_assembled and disables the zoom after 1 s. In the cave scene that flag opens the bridge,
 * the ring zoom and the minigame portal.
 */
using UnityEngine;

public class Scene_29_zoom_sign_slot : ZoomScene
{
	[SerializeField]
	private Sprite m_23signPart;
	[SerializeField]
	private Sprite m_26signPart;
	[SerializeField]
	private Sprite m_27signPart;
	
	[SerializeField]
	private ActiveZone m_zoneApplySignPart;
	
	public override void Awake()
	{
		base.Awake();
		
		m_23signPart.Hide();
		m_26signPart.Hide();
		m_27signPart.Hide();

		Profiles.current.journal.GoalsAdd("goals_page_29_0");
		
		ShowTipOnClick("zone_apply_sign_part", "29_sign_zoom");
	}
	
	public override void Start()
	{
		base.Start();
		
		var sign23Task = AddApplyToolTask("23_sign_key_part", m_zoneApplySignPart, delegate(Task task) { 
				if(!task.complete)
					PlaySound("29/insert_key_part");
				// The tip override is the same for every part, so the order in which parts go in
				// does not matter.
				OverrideTip("29_sign_zoom", "29_sign_zoom_part_1", "29_sign_zoom_part_2", "29_sign_zoom_part_3");
				GameState.Set("29_23_sign_inplace", true); 
				ShowItemForTask(m_23signPart, task); 
		});
		
		var sign26Task = AddApplyToolTask("26_sign_key_part", m_zoneApplySignPart, delegate(Task task) { 
				if(!task.complete)
					PlaySound("29/insert_key_part");
				OverrideTip("29_sign_zoom", "29_sign_zoom_part_1", "29_sign_zoom_part_2", "29_sign_zoom_part_3");
				GameState.Set("29_26_sign_inplace", true); 
				ShowItemForTask(m_26signPart, task); 
		});
		
		var sign27Task = AddApplyToolTask("27_sign_key_part", m_zoneApplySignPart, delegate(Task task) { 
				if(!task.complete)
					PlaySound("29/insert_key_part");
				OverrideTip("29_sign_zoom", "29_sign_zoom_part_1", "29_sign_zoom_part_2", "29_sign_zoom_part_3");
				GameState.Set("29_27_sign_inplace", true); 
				ShowItemForTask(m_27signPart, task); 
		});
		
		// onComplete fires only once all three part tasks are complete.
		MakeCompositeTask("assemble_sign_key",
			sign23Task,
			sign26Task,
			sign27Task
		).onComplete = delegate(Task task) { 
			Profiles.current.journal.AddPage("story_page_32");
			Profiles.current.journal.GoalsAdd("goals_page_29_1");
			GameState.Set("29_sign_assembled", true);
			DisableAt(1.0f);
		};
	}
    
	public override void OnWrongTool(ApplyToolTask task)
	{
		var toolName = InventoryPanel.instance.activeTool.name;
		// All three part tasks share one zone, so a part tool that reaches another part's task is
		// ignored instead of getting the wrong-tool response. Only its own task is completed.
		if(task.trigger == m_zoneApplySignPart && (toolName == "23_sign_key_part" || toolName == "26_sign_key_part" || toolName == "27_sign_key_part"))
		{
			if(task.toolName == toolName)
				task.complete = true;
		}else
			base.OnWrongTool(task);
	}
}

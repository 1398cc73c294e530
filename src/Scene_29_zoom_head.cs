/*
 * Handles the zoom where both stone eyes go into one zone. Each eye that is applied shows its
 * layer and sets the flag the cave scene reads. Once both are in, the zone hides and the zoom
 * disables after 1 s.
 */
using UnityEngine;

public class Scene_29_zoom_head : ZoomScene
{
	[SerializeField]
	private Sprite m_layerEyeLeft;
	[SerializeField]
	private Sprite m_layerEyeRight;

	[SerializeField]
	private ActiveZone m_zoneApplyEyes;
	
	public override void Awake()
	{
		base.Awake();
		
		m_layerEyeLeft.Hide();
		m_layerEyeRight.Hide();
		
		ShowTipOnClick(m_zoneApplyEyes, "29_apply_right_eye");
		ShowTipOnClick("background", "29_head_back");
	}
	
	public override void Start()
	{
		base.Start();
		
		MakeCompositeTask("apply_eyes", 
			AddApplyToolTask("32_stone_eye", m_zoneApplyEyes, delegate(Task task) { ShowItemForTask(m_layerEyeLeft, task); GameState.Set("29_left_eye_inplace", true); }),
			AddApplyToolTask("18_stone_eye", m_zoneApplyEyes, delegate(Task task) { ShowItemForTask(m_layerEyeRight, task); GameState.Set("29_right_eye_inplace", true); })
		).onComplete = delegate(Task task) { m_zoneApplyEyes.Hide(); DisableAt(1.0f); };
	}
	
	public override void OnWrongTool(ApplyToolTask task)
	{
		var toolName = InventoryPanel.instance.activeTool.name;
		// Both eye tasks share one zone, so an eye tool that reaches the other eye's task gets no
		// wrong-tool response. Only the task that matches the tool is completed.
		if(task.trigger == m_zoneApplyEyes && (toolName == "32_stone_eye" || toolName == "18_stone_eye"))
		{
			if(task.toolName == toolName)
				task.complete = true;
		}else
			base.OnWrongTool(task);
	}
}

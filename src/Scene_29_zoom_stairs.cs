/*
 * Handles the zoom with a puzzle block to take and a stone that the knife opens to reveal a jewel.
 * The zoom disables itself once the jewel is in the inventory and m_puzzleBlockFound is set.
 * RecalcTasksFlag runs after all three tasks are registered.
 */
using UnityEngine;

public class Scene_29_zoom_stairs : ZoomScene
{
	[SerializeField]
	private Sprite m_layerPuzzleBlock;
	[SerializeField]
	private Sprite m_layerJewel;
	[SerializeField]
	private CompositionSequence m_animStoneOpen;
	
	[SerializeField]
	private ActiveZone m_zoneTakePuzzle;
	[SerializeField]
	private ActiveZone m_zoneTakeJewel;
	[SerializeField]
	private ActiveZone m_zoneApplyKnife;
	
	private bool m_puzzleBlockFound;
	
	public override void Awake()
	{
		base.Awake();
		
		m_zoneTakeJewel.Hide();
		m_animStoneOpen.Stop();
		
		ShowTipOnClick(m_zoneApplyKnife, "29_apply_knife");
	}
	
	public override void Start()
	{
		base.Start();
		
		AddFindToolTask("23_puzzle_block#4", m_zoneTakePuzzle, delegate(Task task) {
			m_puzzleBlockFound = true;
			m_zoneTakePuzzle.Hide();
			HideItemForTask(m_layerPuzzleBlock, task);
		});
		
		AddApplyToolTask("07_knife", m_zoneApplyKnife, delegate(Task task) {
			m_zoneApplyKnife.Hide();
			if(!task.complete)
			{
				// A fresh knife use sets 29_knife_used, which makes the cave scene drop the knife
				// from this zoom's closing tools.
				GameState.Set("29_knife_used", true);
				PlaySound("29/use_knife");
				m_animStoneOpen.Play();
				m_animStoneOpen.onFinish = delegate(CompositionSequence anim)  { m_zoneTakeJewel.Activate(); };
				InventoryPanel.instance.DropActiveTool(true);
			}else
			{
				// If the task is already complete, the jewel zone opens at once and the stone
				// animation is removed without playing.
				m_zoneTakeJewel.Activate();
				Destroy(m_animStoneOpen.gameObject);
			}
		}, true);
		
		AddFindToolTask("29_jewel", m_zoneTakeJewel, delegate(Task task) { 
			m_zoneTakeJewel.Hide();
			HideItemForTask(m_layerJewel, task);
		});

		RecalcTasksFlag();
	}
	
	public override void OnToolFound(Task task)
	{
		base.OnToolFound(task);
		
		// The block also counts as found when a FindToolTask for 23_puzzle_block is reported here.
		if(m_puzzleBlockFound == false && (task as FindToolTask).toolName == "23_puzzle_block")
			m_puzzleBlockFound = true;
		
		if(Tools.Have("29_jewel") && m_puzzleBlockFound)
			Disable();
	}
}

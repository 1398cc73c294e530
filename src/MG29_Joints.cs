/*
 * Runs the joints minigame and locks play until the jewel and the chain have been applied and
 * 29_sign_sawn is set. Once play is unlocked, a click on a joint or a bone advances that joint,
 * and after each click the scene checks whether every joint sits in its win state. A static
 * instance and a static block flag let joints and bones reach the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class MG29_Joints : MinigameScene 
{
	[SerializeField]
	private Sprite m_head;
	[SerializeField]
	private Sprite m_chain;
	[SerializeField]
	private ActiveZone m_applyHead;
	[SerializeField]
	private ActiveZone m_applyChain;
	[SerializeField]
	private ActiveZone m_zoneTipSolution;
	
	/// <summary>
	/// This flag is shared with every joint. It is set while play is locked and while a joint
	/// turns, and cleared by task completion and by the rotation tweens.
	/// </summary>
	public static bool s_isBlock = true;
	
	private List<MG29_Joint> m_joints;
	private static MG29_Joints m_instance;
	
	public static MG29_Joints Instance
	{
		get
		{
			return m_instance;
		}
	}
	
	public override void Awake() 
	{
		m_returnLocationID = "29_cave_entrance";
		m_instance = this;
		base.Awake();
		
		m_head.Hide();
		m_chain.opacity = 0;
		
		// A click on a joint's own sprite switches it under the same block and completion checks
		// that a bone click uses.
		m_joints = this.GetObjects<MG29_Joint>(true);
		foreach (MG29_Joint joint in m_joints)
		{
			joint.gameObject.GetComponent<Sprite>().onMouseClick += delegate(MouseResponder responder) 
			{
				if(!s_isBlock && !m_complete)
				{
					responder.gameObject.GetComponent<MG29_Joint>().SwitchState();

					if(CheckWinCondition())
						Win();
				}
			};
		}

		ShowTipOnClick(m_applyChain, "29_mg_apply_jechain");
		ShowTipOnClick(m_applyHead, "29_mg_apply_jewel");
		ShowTipOnClick(m_zoneTipSolution, "29_mg_no_solution");
	}
	
	public override void Start() 
	{
		base.Start();

		if(GameState.Has("29_clean_wall"))
			Profiles.current.journal.AddPage("story_page_33");

		InventoryPanel.Show();
		MinigamePanel.Hide();
		s_isBlock = true;
		readyToPlay = false;
		
		// onComplete unlocks play only when the wall sign has been cleaned. Otherwise the scene
		// stays locked and the solution tip zone stays active.
		MakeCompositeTask("29_active_mg", 
			AddApplyToolTask("29_jewel", m_applyHead, delegate(Task task) {
				if(!task.complete)
					PlaySound("29/mg_put_items");
				ShowItemForTask(m_head, task);
				m_applyHead.Hide();
			}),
			AddApplyToolTask("27_jewels_chain", m_applyChain, delegate(Task task) {
				m_applyChain.Hide();
				// When the task is already complete, the chain is set fully opaque at once and no
				// sound plays or fade runs.
				if(!task.complete)
				{
					PlaySound("29/mg_put_items");
					m_chain.FadeIn(1.0f);
				}else
					m_chain.opacity = 1.0f;
			})
		).onComplete += delegate { 
			if(GameState.Has("29_sign_sawn"))
			{	
				readyToPlay = true;
				s_isBlock = false;
				InventoryPanel.Hide();
				MinigamePanel.Show();
				m_zoneTipSolution.Hide();
			}
		};
	}
	
	public override void OnSkip()
	{
		if(m_complete)
			return;

		// The scene is marked complete first, so Win and joint clicks stop acting. Every joint
		// then turns to its win angle over 0.6 s, and OnComplete is invoked after 2 s.
		m_complete = true;
		foreach (MG29_Joint joint in m_joints)
		{
			joint.RotateToWinState();
		}
		Invoke("OnComplete", 2.0f);
	}
	
	public bool CheckWinCondition()
	{
		foreach(MG29_Joint joint in m_joints)
		{
			if(!joint.IsWinState())
				return false;
		}
		
		return true;
	}
	
	public void Win()
	{
		// The guard makes a repeated win check schedule OnComplete only once.
		if(m_complete)
			return;
		
		m_complete = true;
		Invoke("OnComplete", 2.0f);
	}
}

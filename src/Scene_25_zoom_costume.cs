/*
 * Handles the diving suit close-up: the helmet and hook are applied, then the hook is used to
 * attach the rope, which sets 25_rope_attached_to_scuba for the bridge and winch. The rope layer
 * and hook zone appear only when 25_rope_inplace is set, and m_tipCostume changes its tip text as
 * each step completes.
 */
using UnityEngine;

public class Scene_25_zoom_costume : ZoomScene {
#pragma warning disable 649
	[SerializeField] private Sprite m_background;
	[SerializeField] private Sprite m_layerHelmet;
	[SerializeField] private Sprite m_layerRope;
	[SerializeField] private Sprite m_layerHook;
	[SerializeField] private Sprite m_layerRopeAttached;
	[SerializeField] private ActiveZone m_zoneApplyHelmet;
	[SerializeField] private ActiveZone m_zoneApplyHook;
	[SerializeField] private ActiveZone m_zoneUseHook;
	[SerializeField] private ActiveZone m_tipCostume;
#pragma warning restore 649

	public override void Awake() {
		base.Awake();

		m_background.PlayVideo(loop: true);
		m_layerHelmet.Hide();
		m_layerRope.Hide();
		m_layerHook.Hide();
		m_layerRopeAttached.Hide();
		m_zoneApplyHook.Hide();
		m_zoneUseHook.Hide();
		ShowTipOnClick(m_zoneApplyHelmet, "25_need_helmet");
		ShowTipOnClick(m_zoneApplyHook, "25_need_hook");

		// The costume tip zone is clickable only when both helmet and rope attachment are done;
		// otherwise it stays hidden until a later step re-enables it.
		if (GameState.Has("25_helmet_inplace") && GameState.Has("25_rope_attached_to_scuba")) {
			ShowTipOnClick(m_tipCostume, "25_i_can_dive");
		}
		else {
			m_tipCostume.Hide();
			m_tipCostume.ignoreMouse = true;
		}
		
		Profiles.current.journal.GoalsAdd("goals_page_25_1");

	}

	public override void Start() {
		base.Start();

		if (GameState.Has("25_rope_inplace")) {
			m_layerRope.Show();
			m_zoneApplyHook.Activate();
		}

		AddApplyToolTask("19_helmet", m_zoneApplyHelmet, (Task task) => {
			if (!task.complete) {
				PlaySound("25/insert_helm");
			}
			Profiles.current.journal.GoalsRemove("goals_page_25_1");
			// Tip text depends on whether the rope is in place yet.
			if (GameState.Has("25_rope_inplace")) {
				m_tipCostume.Show();
				m_tipCostume.ignoreMouse = false;
				ShowTipOnClick(m_tipCostume, "25_need_attach");
			}
			else {
				m_tipCostume.Show();
				m_tipCostume.ignoreMouse = false;
				ShowTipOnClick(m_tipCostume, "25_suite_heavy");
			}

			GameState.Set("25_helmet_inplace", true);

			m_zoneApplyHelmet.Hide();

			ShowItemForTask(m_layerHelmet, task);

			m_tipCostume.ignoreMouse = false;
		}, false);

		AddApplyToolTask("21_hook", m_zoneApplyHook, (Task task) => {
			if (!task.complete) {
				PlaySound("25/apply_hook");
			}

			m_zoneApplyHook.Hide();
			m_zoneUseHook.Activate();

			ShowItemForTask(m_layerHook, task);
		}, false);

		m_zoneUseHook.onMouseClick = (MouseResponder a) => {
			// Using the hook requires the helmet first; the rope and hook layers then cross-fade
			// over one second into the attached rope.
			if (GameState.Has("25_helmet_inplace")) {
				PlaySound("25/use_hook");

				m_tipCostume.Show();
				m_tipCostume.ignoreMouse = false;

				GameState.Set("25_rope_attached_to_scuba", true);
				Scene_25_bridge.TipReadyToDive();
				ShowTipOnClick(m_tipCostume, "25_i_can_dive");

				m_zoneUseHook.Hide();

				m_layerRope.FadeOut(1.0f);
				m_layerHook.FadeOut(1.0f);
				m_layerRopeAttached.Show();
				m_layerRopeAttached.FadeIn(1.0f);

				DisableAt(1.0f);
			}
			else {
				ShowTip("25_no_helment");
			}
		};
	}
}

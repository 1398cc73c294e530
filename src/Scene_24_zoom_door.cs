/*
 * Handles the door close-up: applying the explosive reveals the matches zone, and applying matches
 * plays the explosives animation and sets 24_door_open, which the house exit scene reads to play
 * the explosion.
 */
using UnityEngine;


public class Scene_24_zoom_door : ZoomScene {
#pragma warning disable 649
	[SerializeField] private ActiveZone m_zoneApplyExplosive;
	[SerializeField] private ActiveZone m_zoneApplyMatches;

	[SerializeField] private CompositionSequence m_animExplosives;
#pragma warning restore 649

	public override void Awake() {
		base.Awake();

		m_zoneApplyMatches.Hide();
		m_zoneApplyExplosive.Activate();

		m_animExplosives.Stop();
		m_animExplosives.Hide();

		ShowTipOnClick(m_zoneApplyExplosive, "24_apply_explosive_1", "24_apply_explosive_2", "24_need_explosive");
		ShowTipOnClick(m_zoneApplyMatches, "24_apply_matches");
	}

	public override void Start() {
		base.Start();

		AddApplyToolTask("28_explosive", m_zoneApplyExplosive, (Task task) => {
			if (!task.complete) {
				// This flag lets the outer scene accept matches on the door zone.
				GameState.Set("24_apply_explosive", true);
				PlaySound("24/insert_explosive");
			}

			m_zoneApplyExplosive.Hide();
			m_zoneApplyMatches.Activate();

			m_animExplosives.Show();
		}, false);

		AddApplyToolTask("03_matches", m_zoneApplyMatches, (Task task) => {
			m_animExplosives.Play();
			GameState.SetIfNot("24_door_open", true);
			DisableAt(2.0f);

			if (!task.complete) {
				// Read by the outer scene to stop offering matches on the door zone.
				GameState.Set("24_use_matches", true);
				InventoryPanel.instance.DropActiveTool(true);
				PlaySound("24/fire_wire");
			}
		}, true);
	}
}

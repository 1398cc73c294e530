/*
 * Takes the button item and lets the player press it to start the winch; a press succeeds only
 * when the rope is attached and the wire fixed, otherwise a tip names the first missing step.
 */
using UnityEngine;

public class Scene_25_zoom_button : ZoomScene {
#pragma warning disable 649
	[SerializeField] private Sprite m_layerButton;
	[SerializeField] private Sprite m_layerButtonDown;
	[SerializeField] private ActiveZone m_zoneApplyButton;
	[SerializeField] private ActiveZone m_zonePushButton;
#pragma warning restore 649

	public override void Awake() {
		base.Awake();

		m_layerButton.Hide();
		m_layerButtonDown.Hide();

		m_zonePushButton.Hide();

		ShowTipOnClick(m_zoneApplyButton, "25_need_button");
	}

	public override void Start() {
		base.Start();

		AddApplyToolTask("31_button", m_zoneApplyButton, (Task task) => {
			if (!task.complete) {
				PlaySound("25/insert_button");
				Scene_25_bridge.TipReadyToDive();
			}


			// Set both on first insertion and when the scene is restored.
			GameState.Set("25_button_inplace", true);

			m_zoneApplyButton.Hide();

			ShowItemForTask(m_layerButton, task);

			m_zonePushButton.Activate();
		}, false);

		m_zonePushButton.onMouseClick = (MouseResponder a) => {
			PlaySound("25/push_button");

			m_layerButtonDown.Show();
			m_layerButtonDown.FadeIn(1.0f);
			AddTimer(0.5f, (timer) => {
				m_layerButtonDown.FadeOut(1.0f);
			});
			// Clicks are blocked during the press animation; on failure they return after 1.5 s.
			m_zonePushButton.ignoreMouse = true;

			if (GameState.Has("25_rope_attached_to_scuba") && GameState.Has("25_wire_fixed")) {
				GameState.Set("25_winch_active", true);
				m_zonePushButton.Hide();
				DisableAt(1.5f);
			}
			else {
				AddTimer(1.5f, (timer) => {
					m_zonePushButton.ignoreMouse = false;

					// Checked in setup order, so exactly one tip appears: with the rope in place
					// and attached but the wire unfixed, the result is 25_need_tape.
					if (!GameState.Has("25_rope_inplace")) {
						ShowTip("25_winch_not_working");
					}
					else if (!GameState.Has("25_rope_attached_to_scuba")) {
						ShowTip(Randomizer.Bool() ? "25_need_attach_rope_1" : "25_need_attach_rope_2");
					}
					else if (!GameState.Has("25_wire_fixed")) {
						ShowTip("25_need_tape");
					}
				});
			}

		};
	}
}

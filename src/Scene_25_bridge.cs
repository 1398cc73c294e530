/*
 * Shows the bridge with the diving suit and winch, building its layers from GameState flags set in
 * the costume and button zooms. ValidateLayers runs in Start and after every zoom closes, so
 * changes made inside a zoom appear on return; once the winch is active the forward portal to the
 * underwater scene opens.
 */
using UnityEngine;
using System;


public class Scene_25_bridge : QuestScene {
#pragma warning disable 649
	[SerializeField] private ActiveZone m_portalWinch;
	[SerializeField] private ActiveZone m_portalForward;

	[SerializeField] private Sprite m_layerSuitOnGround;
	[SerializeField] private Sprite m_layerSuitOnWinch;
	[SerializeField] private Sprite m_layerRope;
	[SerializeField] private Sprite m_layerRopeUnfasten;
	[SerializeField] private Sprite m_layerHelmet;
	[SerializeField] private Sprite m_layerWinchGround;
	[SerializeField] private Sprite m_layerWinchSea;
	[SerializeField] private Sprite m_background;
#pragma warning restore 649

	public override void Awake() {
		base.Awake();

		RegisterClosesApplyTool("20_rope", m_portalWinch);

		CreateLevelLink("portal_back", "24_house_exit", Cursor.Type.MoveDown);
		CreateLevelLink(m_portalForward, "26_under_water", Cursor.Type.MoveUp);
		CreateFSZoomLink(m_portalWinch, "25_zoom_winch", Cursor.Type.Zoom);
		AddAttractionStar(m_portalWinch);
		CreateZoomLink("zone_zoom_costume", "25_zoom_costume");

		m_portalForward.Hide();

		m_layerSuitOnWinch.Hide();
		m_layerRope.Hide();
		m_layerRopeUnfasten.Hide();
		m_layerHelmet.Hide();
		m_layerWinchSea.Hide();

		AudioSystem.StopMusic();
		AudioSystem.PlayInternoise("25/idle");
		m_background.PlayVideo(loop: true);

		// zooms costume destroyed after hook is applied
		RegisterClosesApplyTool("21_hook", "zone_zoom_costume");
		RegisterClosesApplyTool("19_helmet", "zone_zoom_costume");

		// First-visit tip keyed on the scene's own visited flag, shown a second after loading.
		if (!GameState.Has(name + "_visited")) {
			AddTimer(1.0f, (t) => ShowTip("25_first_in"));
		}
	}


	public override void Start() {
		base.Start();


		if (!GameState.Has("25_zoom_winch_visited")) {
			m_zooms.Add(m_portalWinch);
		}

		ValidateLayers();
	}

	public override void OnZoomClose(ZoomScene zoom) {
		base.OnZoomClose(zoom);
		ValidateLayers();
	}

	private void ValidateLayers() {
		if (GameState.Has("25_winch_active")) {
			m_portalWinch.Hide();

			m_layerSuitOnGround.Hide();
			m_layerHelmet.Hide();
			m_layerRope.Hide();
			m_layerRopeUnfasten.Hide();
			m_layerWinchGround.Hide();
			m_layerWinchSea.Show();
			m_layerSuitOnWinch.Show();

			m_portalForward.Show();
		}
		else {
			m_layerWinchGround.Show();
			m_layerSuitOnGround.Show();
			m_layerHelmet.visible = GameState.Has("25_helmet_inplace");
			m_layerRope.visible = GameState.Has("25_rope_attached_to_scuba");

			// The unfastened rope shows only while the rope is in place but not yet attached, so
			// at most one rope layer is visible.
			m_layerRopeUnfasten.visible = GameState.Has("25_rope_inplace") && !m_layerRope.visible;
		}
	}

	/// <summary>
	/// Static so the zooms can call it; it tips only when the rope is attached and the wire is
	/// fixed, and needs a current scene to show the tip.
	/// </summary>
	public static void TipReadyToDive() {
		if (GameState.Has("25_rope_attached_to_scuba") && GameState.Has("25_wire_fixed") && Scene.CurrentScene != null) {
			Scene.CurrentScene.ShowTip("25_ready_to_dive");
		}
	}

	public override Vector2? HintCandidate() {
		var candidate = base.HintCandidate();
		// Points at the winch once both dive conditions hold but the winch has not been started.
		if (candidate == null && GameState.Has("25_rope_attached_to_scuba") && GameState.Has("25_wire_fixed") && !GameState.Has("25_winch_active")) {
			candidate = m_portalWinch.globalPos;
		}
		return candidate;
	}
}

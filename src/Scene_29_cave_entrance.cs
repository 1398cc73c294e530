/*
 * Runs the cave entrance, whose look is rebuilt from GameState flags that its zooms and the joints
 * minigame set. Awake creates the level, zoom and minigame links, hides every layer that depends
 * on a flag, and registers which tools close which zoom. Start and OnZoomClose both call
 * ValidateLayers. That method opens the bridge once the sign is assembled, drains the lake once
 * both eyes are in, and shows the forward portal when the ladder is in and the water is down.
 * After the minigame is complete, the door opens once and leads to the right portal.
 */
using UnityEngine;

public class Scene_29_cave_entrance : QuestScene
{
	[SerializeField]
	private ActiveZone m_portalForward;
	[SerializeField]
	private ActiveZone m_portalRight;
	[SerializeField]
	private ActiveZone m_portalMG;

	[SerializeField]
	private ActiveZone m_zoneZoomRing;
	[SerializeField]
	private ActiveZone m_zoneTipBridge;
	[SerializeField]
	private ActiveZone m_zoneActivateSign;
	
	[SerializeField]
	private CompositionSequence m_animBridgeOpen;
	[SerializeField]
	private CompositionSequence m_animPitIdle;
	[SerializeField]
	private CompositionSequence m_animWaterAway;

	[SerializeField]
	private CompositionElement m_layerWaterAwayVideo;
	[SerializeField]
	private Sprite m_layerWaterIdle;
	[SerializeField]
	private Sprite m_layerLadderRing;
    [SerializeField]
    private Sprite m_layerRopeLadder;
    [SerializeField]
	private Sprite m_layerSign23;
	[SerializeField]
	private Sprite m_layerSign26;
	[SerializeField]
	private Sprite m_layerSign27;
	[SerializeField]
	private Sprite m_signRolloverAnim;
	[SerializeField]
	private Sprite m_signPushAnim;
	[SerializeField]
	private ActiveZone m_tipLake;

	
	[SerializeField]
	private Sprite m_layerEyeLeft;
	[SerializeField]
	private Sprite m_layerEyeRight;
    [SerializeField]
    private ActiveZone m_zoneApplyRag;
    [SerializeField]
	private CompositionSequence m_animDoorOpen;
	[SerializeField]
	private Sprite m_layerSignDirt;

	private AudioItem m_pitLoopSound;
	private bool m_lakeOpeningInProgress;
	
	public override void Awake()
	{
		base.Awake();
		
		CreateLevelLink("portal_back", "03_boat_street", Cursor.Type.MoveDown);
		CreateLevelLink(m_portalForward, "30_cave", Cursor.Type.MoveLeftDown);
		CreateLevelLink(m_portalRight, "32_ancient", Cursor.Type.MoveRightUp);
		CreateMGLink(m_portalMG, "29_mg_joints", Cursor.Type.Zoom);
		CreateZoomLink(m_zoneZoomRing, "29_zoom_ring");
		CreateZoomLink("zone_zoom_sign_slot", "29_zoom_sign_slot");
		CreateZoomLink("zone_zoom_stairs", "29_zoom_stairs");
		CreateZoomLink("zone_zoom_head", "29_zoom_head");
		CreateZoomLink("zone_zoom_wall", "29_zoom_wall");
		ShowTipOnClick(m_zoneTipBridge, "29_need_bridge");
        ShowTipOnClick(m_zoneApplyRag, "29_apply_rag2lake");
		
		// Every layer and portal that depends on a flag starts hidden, and ValidateLayers shows
		// the ones whose flags are set.
		m_zoneZoomRing.Hide();
		m_zoneActivateSign.Hide();
		m_portalForward.Hide();
		m_portalMG.Hide();
		m_portalRight.Hide();
		m_signRolloverAnim.Hide();
		m_signPushAnim.Hide();
		AddAttractionStar(m_zoneActivateSign);

        m_animBridgeOpen.Stop();
        m_animBridgeOpen.Hide();
        m_animPitIdle.Stop();
		m_animPitIdle.Hide();
		m_animWaterAway.Stop();
		m_animWaterAway.Hide();
		
		m_animDoorOpen.Stop();

		m_layerLadderRing.Hide();
		m_layerRopeLadder.Hide();
		m_layerSign23.Hide();
		m_layerSign26.Hide();
		m_layerSign27.Hide();

		
		m_layerEyeLeft.Hide();
		m_layerEyeRight.Hide();
		
		ShowTipOnClick(m_tipLake, "29_lake_1", "29_lake_2");
		ShowTipOnClick("tip_light", "29_light");
		
		AudioSystem.StopMusic();
		AudioSystem.PlayInternoise("29/interNoise");

		RegisterClosesApplyTool("23_sign_key_part", "zone_zoom_sign_slot");
		RegisterClosesApplyTool("26_sign_key_part", "zone_zoom_sign_slot");
		RegisterClosesApplyTool("27_sign_key_part", "zone_zoom_sign_slot");
		// The rope ladder closes the ring zoom only after the ring is in place. The same check
		// runs in Start and OnZoomClose because the flag can be set later.
		if(GameState.Has("29_ladder_ring_inplace"))
			RegisterClosesApplyTool("23_rope_ladder", "zone_zoom_ring");
		RegisterClosesApplyTool("32_ring", "zone_zoom_ring");
		RegisterClosesApplyTool("27_jewels_chain", m_portalMG);
		RegisterClosesApplyTool("29_jewel", m_portalMG);
		RegisterClosesApplyTool("29_wet_rag", "zone_zoom_wall");
		RegisterClosesApplyTool("32_stone_eye", "zone_zoom_head");
		RegisterClosesApplyTool("18_stone_eye", "zone_zoom_head");

		// Once the knife has been used, it is no longer tied to the stairs zoom.
		if(GameState.Has("29_knife_used"))
			RemoveClosesApplyTool("07_knife", "zone_zoom_stairs");
		else
			RegisterClosesApplyTool("07_knife", "zone_zoom_stairs");
	}
	
	public override void Start()
	{
		base.Start();

		if(GameState.Has("29_ladder_ring_inplace"))
			RegisterClosesApplyTool("23_rope_ladder", "zone_zoom_ring");
		
		ValidateLayers();

		// The door animation plays once. After that the 29_door_open_anim flag makes later visits
		// destroy it and activate the right portal directly.
		if(GameState.Has("29_mg_joints_complete"))
		{
			m_portalMG.Hide();
			if(!GameState.Has("29_door_open_anim"))
			{
				GameState.Set("29_door_open_anim", true);
				PlaySound("29/open_door");
				m_animDoorOpen.Play();
				m_animDoorOpen.onFinish = delegate(CompositionSequence anim) { m_portalRight.Activate(); };
			}else
			{
				Destroy(m_animDoorOpen.gameObject);
				m_animDoorOpen = null;
				m_portalRight.Activate();
			}
		}

        // Applying the dry rag to the lake zone adds the wet rag and shows it as a found tool. If
        // the task is already complete, only the zone is hidden.
        AddApplyToolTask("23_rag", m_zoneApplyRag, delegate(Task task) {
            m_zoneApplyRag.Hide();
            if (!task.complete) {
                Tools.Add("29_wet_rag");
                ToolFoundScreen.Show(Tools.Get("29_wet_rag"));
            }
        });
    }
	
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		ValidateLayers();
		
		if(GameState.Has("29_knife_used"))
			RemoveClosesApplyTool("07_knife", "zone_zoom_stairs");
		// The ring may have been put in by the zoom just closed.
		if(GameState.Has("29_ladder_ring_inplace"))
			RegisterClosesApplyTool("23_rope_ladder", "zone_zoom_ring");
	}
	
	private void ValidateLayers()
	{
		if(GameState.Has("29_sign_assembled"))
		{
			m_animBridgeOpen.Show();
			
            // 29_bridge_anim makes the sign rollover and the bridge opening play one time. Later
            // calls rewind the bridge sequence instead of playing it.
            if(!GameState.Has("29_bridge_anim"))
            {
				m_signRolloverAnim.Show();
				m_signRolloverAnim.PlayAnimation(ChangeType.StartToEnd);
				PlaySound("29/simbol_rotation");

				// The bridge starts after a 2 s delay, once the sign rotation is under way, and the
				// timer plays its sound at the same moment.
				m_animBridgeOpen.PlayAt(2.0f);
				gameObject.AddComponent<Timer>().Init(2.0f, delegate(Timer timer) { PlaySound("29/bridge"); });
				
				GameState.Set("29_bridge_anim", true);
            }else
            {
                m_animBridgeOpen.Rewind(true);
            }
			
			m_zoneTipBridge.Hide();
			
			// The ring zoom and the minigame portal open with the assembled sign, unless their own
			// flags say they are finished.
			if(!GameState.Has("29_zoom_ring_disabled"))
				m_zoneZoomRing.Activate();
			
			if(!GameState.Has("29_mg_joints_complete"))
				m_portalMG.Activate();
		}
	
		if(GameState.Has("29_ladder_ring_inplace"))
		{
			m_layerLadderRing.Show();
		}
		// The forward portal needs both the ladder and drained water. OpenLake shows it too when
		// the ladder is already in.
		if(GameState.Has("29_ladder_inplace"))
		{
			m_layerRopeLadder.Show();
			if(GameState.Has("29_water_down"))
				m_portalForward.Show();
		}
		
		if(GameState.Has("29_23_sign_inplace"))
		{
			m_layerSign23.Show();
		}
		if(GameState.Has("29_26_sign_inplace"))
		{
			m_layerSign26.Show();
		}
		if(GameState.Has("29_27_sign_inplace"))
		{
			m_layerSign27.Show();
		}
		
		// The eye layers mirror their flags. With both eyes in, OpenLake gets done set to true if
		// the water was already drained, so the draining animation plays only the first time.
		var leftEyeInPlace = GameState.Has("29_left_eye_inplace");
		var rightEyeInPlace = GameState.Has("29_right_eye_inplace");
		
		m_layerEyeLeft.visible = leftEyeInPlace;
		m_layerEyeRight.visible = rightEyeInPlace;
		if(leftEyeInPlace && rightEyeInPlace)
			OpenLake(GameState.Has("29_water_down"));

		if(GameState.Has("29_sign_sawn"))
			m_layerSignDirt.Hide();
		
		// The lake tip changes when only one of ladder and drained water holds. With both or
		// neither, the default tips stay.
		if(GameState.Has("29_ladder_inplace") && !GameState.Has("29_water_down"))
		    OverrideTip(m_tipLake, "29_lake_with_ladder");
		else if(!GameState.Has("29_ladder_inplace") && GameState.Has("29_water_down"))
		    OverrideTip(m_tipLake, "29_need_ladder");
	}
	
	/// <summary>
	/// OpenLake runs on every ValidateLayers call while both eyes are in. With done false it sets
	/// 29_water_down and plays the water-away animation. A refresh during that animation calls it
	/// with done true, but m_lakeOpeningInProgress makes it return early. With done true it only
	/// shows the drained pit.
	/// </summary>
	private void OpenLake(bool done)
	{
		// The tip is hidden before the in-progress guard, so it disappears even while the lake is
		// draining.
		if(GameState.Has("29_ladder_inplace"))
			m_tipLake.Hide();
		
		if(m_lakeOpeningInProgress)
			return;
		
		GameState.Set("29_water_down", true);
		if(GameState.Has("29_ladder_inplace"))
			m_portalForward.Show();
		m_signRolloverAnim.Hide();
		
		if(done)
		{
			m_animPitIdle.Show();
			m_animPitIdle.Play();
			m_layerWaterIdle.Hide();
			PlayPitLoopSound();
		}else
		{
			m_lakeOpeningInProgress = true;
			GameState.Set("29_water_down", true);
			PlaySound("29/simbol_push");
			Profiles.current.journal.GoalsRemove("goals_page_29_1");
			
			m_animWaterAway.Show();
			m_animWaterAway.Play();
			m_layerWaterAwayVideo.PlayVideo(false);
			m_layerWaterIdle.FadeOutAndHide();
			
			PlaySound("29/water_away");
			// When the animation ends, the guard is cleared and the pit idle animation and loop
			// sound start.
			m_animWaterAway.onFinish = delegate(CompositionSequence a)
			{
				m_lakeOpeningInProgress = false;
				m_animPitIdle.Show();
				m_animPitIdle.Play();
				PlayPitLoopSound();
				ShowTip("29_lake_down");
			};
		}
	}
	
	/// <summary>
	/// The pit loop starts only once per scene instance, although OpenLake can run on every layer
	/// refresh.
	/// </summary>
	private void PlayPitLoopSound()
	{
		if(m_pitLoopSound == null)
			m_pitLoopSound = PlaySound("29/pit_loop", true);
	}
}

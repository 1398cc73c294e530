/*
 * Sets up the area outside the house: portals, a door zoom, a box that drops a screwdriver, and
 * the entry to the lamp minigame. Start restores most visuals from GameState flags, and each
 * one-time event (intro video, lights starting, door explosion) sets its own flag so it plays
 * once. The door zoom sets the explosive and matches flags that OnZoomClose reads to add or remove
 * the matches target and play the explosion.
 */
using UnityEngine;
using System;

public class Scene_24_house_exit : QuestScene {
#pragma warning disable 649
	[SerializeField] private CompositionSequence m_animLight;
	[SerializeField] private CompositionSequence m_animLightStarting;
	[SerializeField] private CompositionSequence m_animScrewdriver;
	[SerializeField] private CompositionSequence m_animExplosion;
	[SerializeField] private CompositionSequence m_animGulls;

	[SerializeField] private Sprite m_seaVideoSprite;

	[SerializeField] private Sprite m_screwdriver;
	[SerializeField] private ActiveZone m_zoneTipDarkForward;
	[SerializeField] private ActiveZone m_zoneTipDarkDoor;
	[SerializeField] private ActiveZone m_zoneOpenBox;
	[SerializeField] private ActiveZone m_zoneTakeScrewdriver;
	[SerializeField] private ActiveZone m_portalMG;
	[SerializeField] private ActiveZone m_zoneZoomDoor;

	[SerializeField] private Sprite m_layerLampsOn;
	[SerializeField] private Sprite m_introVideo;
#pragma warning restore 649

	/// <summary>
	/// Kept so HintCandidate can point at the box until it is opened.
	/// </summary>
	private TriggerTask m_openBoxTask = null;

	public override void Awake() {
		base.Awake();

		//-------------
		// portals
		//-------------
		CreateLevelLink("portal_back", "17_living_room", Cursor.Type.MoveDown);
		CreateLevelLink("portal_forward", "25_bridge", Cursor.Type.MoveUp);
		CreateLevelLink("portal_right", "27_bank", Cursor.Type.MoveRight);
		CreateLevelLink("portal_left", "20_tower_downstairs", Cursor.Type.MoveLeftUp);
		CreateMGLink(m_portalMG, "24_mg_lamp_puzzle", Cursor.Type.Zoom);
		CreateZoomLink("zone_zoom_door", "24_zoom_door");

		RegisterClosesApplyTool("31_lamp", m_portalMG);
		RegisterClosesApplyTool("28_explosive", m_zoneZoomDoor);
		// Matches become a target for the door zone only after the explosive is applied;
		// OnZoomClose repeats this check because the flag is set inside the zoom.
		if (GameState.Has("24_apply_explosive")) {
			RegisterClosesApplyTool("03_matches", m_zoneZoomDoor);
		}

		// Goals
		Profiles.current.journal.GoalsAdd("goals_page_24_0");

		//-------------
		// hide all anims
		//-------------
		m_portalMG.Hide();
		// Animations start stopped and hidden, and Start shows those the current flags call for;
		// the minigame portal stays hidden until the box is opened.
		m_animLight.Stop();
		m_animLight.Hide();
		m_animLightStarting.Stop();
		m_animLightStarting.Hide();
		m_animScrewdriver.Stop();
		m_animScrewdriver.Hide();
		m_animExplosion.Stop();
		m_animExplosion.Hide();
		m_layerLampsOn.Hide();
		m_zoneZoomDoor.Hide();

		//-------------
		// tips on click
		//-------------
		m_seaVideoSprite.PlayVideo(loop: true);

		ShowTipOnClick(m_zoneTipDarkForward, "24_dark_forward_1", "24_dark_forward_2");
		ShowTipOnClick(m_zoneTipDarkDoor, "24_dark_door");
		m_zoneTakeScrewdriver.Hide();

		AudioSystem.StopMusic();
		AudioSystem.PlayInternoise("24/idle");
	}

	public override void Start() {
		base.Start();

		// Gulls replay forever: each finish calls RestartRandomlyCycledAnim again, which restarts
		// the sequence via PlayAt with a random value from 3 to 8.
		m_animGulls.onFinish += RestartRandomlyCycledAnim;
		RestartRandomlyCycledAnim(m_animGulls);

		// First play scene
		PlayIntro();

		if (GameState.Has("24_door_open")) {
			m_animExplosion.Show();
			m_animExplosion.Rewind(true);
		}

		//-------------
		// open box
		//-------------
		m_openBoxTask = AddTriggerTask(m_zoneOpenBox, (Task task) => {
			m_zoneOpenBox.Hide();
			m_portalMG.Show();
			m_animScrewdriver.Show();

			if (!task.complete) {
				PlaySound("24/screwdriver_fall");
				m_animScrewdriver.onFinish += (CompositionSequence a) => {
					m_zoneTakeScrewdriver.Show();
				};
				m_animScrewdriver.Play();
			}
			else {
				m_animScrewdriver.Rewind(true);
				m_zoneTakeScrewdriver.Show();
			}
		});

		//-------------
		// lamps puzzle
		//-------------
		if (GameState.Has("24_mg_lamp_puzzle_complete")) {
			m_layerLampsOn.Show();

			if (!GameState.Has("24_first_in")) {
				ShowTip("24_lightup");
				GameState.SetIfNot("24_first_in", true);
			}


			m_portalMG.Hide(); // deny minigame playing

			//-----
			// lamps
			//-----
			if (!GameState.Has("24_anim_light_start")) {
				// Flag set before playing so the starting animation runs once; it hands off to the
				// looping light animation when it ends, and later visits start that loop directly.
				GameState.Set("24_anim_light_start", true);
				PlaySound("24/lantern_on");
				m_animLightStarting.onFinish = (CompositionSequence a) => {
					m_animLight.Show();
					m_animLight.Play();
				};
				m_animLightStarting.PlayAt(0.5f);
				m_animLightStarting.Show();
			}
			else {
				m_animLight.Show();
				m_animLight.Play();
			}

			// this tips are deprecated
			m_zoneTipDarkForward.Hide();
			m_zoneTipDarkDoor.Hide();

			if (!GameState.Has("24_zoom_door_disabled")) {
				m_zoneZoomDoor.Show();
			}
		}

		//-------------
		// AttachScrewdriver
		//-------------
		AddFindToolTask("24_screwdriver", m_zoneTakeScrewdriver, (Task task) => {
			Destroy(m_screwdriver.gameObject);
			m_screwdriver = null;
		});
	}

	public override void OnZoomClose(ZoomScene zoom) {
		base.OnZoomClose(zoom);

		if (GameState.Has("24_apply_explosive")) {
			RegisterClosesApplyTool("03_matches", m_zoneZoomDoor);
		}

		if (GameState.Has("24_use_matches")) {
			RemoveClosesApplyTool("03_matches", m_zoneZoomDoor);
		}

		// The explosion plays once per save, half a second after closing the door zoom with the
		// door opened; later loads show it through Start.
		if (zoom.name == "24_zoom_door" && GameState.Has("24_door_open") && !GameState.Has("24_door_open_anim")) {
			GameState.Set("24_door_open_anim", true);

			AddTimer(0.5f, (timer) => {
				m_animExplosion.Show();
				m_animExplosion.Play();
				PlaySound("24/blow");
			});
		}
	}

	private void RestartRandomlyCycledAnim(CompositionSequence seq) {
		seq.PlayAt(Randomizer.Float(3f, 8f));
	}

	public override Vector2? HintCandidate() {
		var candidate = base.HintCandidate();
		// Falls back to the box trigger only when the base finds no hint and the box is still
		// closed.
		if (candidate == null && !m_openBoxTask.complete) {
			return (Vector2)m_openBoxTask.trigger.transform.position;
		}
		return candidate;
	}

	// #################################################################
	//	private functions
	// #################################################################

	private void PlayIntro() {
		// Three timers measured from scene start: at 0 s the intro is flagged as played and the
		// panel and cursor hidden, at 0.5 s the video starts, and at 4.5 s (0.5 + 4) it fades out.
		if (!GameState.Has("24_intro_played")) {
			var duration = 4.0f;
			var startTime = 0.0f;
			var videoStartTime = 0.5f;


			m_introVideo.Show();
			m_introVideo.opacity = 0.0f;

			gameObject.AddComponent<Timer>().Init(startTime, (timer) => { 
				GameState.Set("24_intro_played", true);
				IngamePanel.HideDynamically();
				App.OverrideCursor(Cursor.Type.None);
			}, false);

			gameObject.AddComponent<Timer>().Init(startTime + videoStartTime, (timer) => {
				m_introVideo.PlayVideo();
				PlaySound("24/cutscene");
				m_introVideo.opacity = 1.0f;
			}, false);

			gameObject.AddComponent<Timer>().Init(startTime + videoStartTime + duration, (timer) => {
				m_introVideo.FadeOut(1.0f);

				// make delay for cutscene audio
				m_fade.Show();
				// A full-opacity fade covers the screen; half a second later (5.0 s) the video is
				// hidden and the fade and UI return, and the intro tip follows at about 6.0 s.
				m_fade.opacity = 1.0f;

				AddTimer(0.5f, (tt) => {
					AddTimer(1.0f, (t) => {
						ShowTip("24_intro");
					});

					m_introVideo.Hide();
					m_fade.FadeOutAndHide();

					IngamePanel.ShowDynamically();
					App.OverrideCursor();
				});

				App.OverrideCursor();
			}, false);
		}
	}
}

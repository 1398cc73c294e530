/*
 * Tests zoom scenes by building each one, opening it over a blank quest scene, then clicking its
 * zones by name with or without a held inventory tool. Each test checks the resulting game-state
 * flags, inventory, tips and visibility, and often reopens the zoom to confirm that its progress
 * survives a reload. The zoom and zoomName fields hold the zoom currently under test. Open or
 * Opened must set them before Use, Shown or Disabled read them. A final test covers the timed show
 * and hide of composition sequences.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ZoomTests : GameTest {
  ZoomScene zoom;
  string zoomName;

  public ZoomTests() {
    // Open plays or reloads this level before loading any zoom, so it must be registered before a
    // test opens one.
    Level<QuestScene>("blank");
  }

  // Zones named as in the scene data (m_zoneTakeRope is zone_take_rope), the content raised.
  void Zoom<T>(string name, Action<T> setup = null, params string[] children) where T : ZoomScene {
    Level<T>(name, delegate(T s) {
      Raise(s);
      // Example: m_zoneTakeRope loses its first two characters to give zoneTakeRope, gets an
      // underscore between each lowercase and uppercase pair, and is lowered to zone_take_rope.
      // m_zoneStraw1 becomes zone_straw1, since a digit is not uppercase. Names without the m_zone
      // prefix, such as m_rope, stay as they are, which is why tests look up both forms.
      foreach (Transform t in s.gameObject.GetComponentsInChildren<Transform>())
        if (t.name.StartsWith("m_zone")) t.name = Regex.Replace(t.name.Substring(2), "(?<=[a-z])(?=[A-Z])", "_").ToLower();
      // Setup runs after the renaming, so any children it adds keep the names it gives them.
      if (setup != null) setup(s);
    }, children);
  }

  // Opens the zoom over a plain quest scene as its link does; again, over that scene reloaded.
  void Open<T>(string name, Action<T> setup = null, params string[] children) where T : ZoomScene {
    // A builder is registered only on the first Open of a name. The setup and children passed on
    // later calls for the same name are ignored.
    if (!builders.ContainsKey(name)) Zoom(name, setup, children);
    // The first Open starts the app; later ones reload the blank scene, and the tests then check
    // that the zoom's state carries over.
    if (App.instance == null) Play("blank");
    else Reload("blank");
    App.LoadScreen(name);
    // The zoom is looked up only after Step(2) advances the game past the load requested above.
    Step(2);
    zoom = Find<T>(name);
    zoomName = name;
  }

  void Opened() {
    // Used when a zoom is opened from inside another zoom rather than through Open. The cast
    // throws if the current scene is not a ZoomScene.
    zoom = (ZoomScene)Scene.CurrentScene;
    zoomName = zoom.name;
  }

  void Use(string name, string tool = null) {
    // With no tool the zone is clicked empty-handed.
    if (tool != null) Hold(tool);
    Click(zoom.GetObject<Transform>(name));
  }

  // A wrong tool goes back to the inventory.
  void Wrong(string zone, string tool) {
    Use(zone, tool);
    // A rejected tool must leave the hand empty and still be held in the inventory.
    Assert.Null(InventoryPanel.instance.activeTool);
    Assert.True(Tools.HaveAlive(tool));
  }

  bool Shown(string name) {
    return zoom.GetObject<GameElement>(name).visible;
  }

  void Tip(string id) {
    // The shown tip must equal the localized text for the id in the tips table.
    Assert.Equal(Localization.GetString(id, "tips"), tip);
  }

  bool Disabled() {
    // Example: for 20_zoom_rope this checks the flag 20_zoom_rope_disabled.
    return GameState.Has(zoomName + "_disabled");
  }

  [Fact]
  public void RopeZoomGivesTheRope() {
    Open<Scene_20_zoom_rope>("20_zoom_rope");
    Use("zone_take_rope");
    Found("20_rope");
    Assert.True(Disabled());
    // Reopening after the rope is taken must leave it hidden, with no screen stack.
    Open<Scene_20_zoom_rope>("20_zoom_rope");
    Assert.False(Shown("m_rope"));
    Assert.Null(zoom.screenStack);
  }

  [Fact]
  public void StrawZoomUncoversTheScoopLayerByLayer() {
    Open<Scene_19_zoom_straw>("19_zoom_straw");
    Use("zone_straw1");
    Assert.False(Shown("zone_straw3"));
    Open<Scene_19_zoom_straw>("19_zoom_straw");
    Assert.False(Shown("m_straw1"));
    Use("zone_straw2");
    Use("zone_straw3");
    Use("zone_take_scoop");
    Assert.True(GameState.Has("19_straw_use_3"));
    Assert.True(Disabled());
    Found("19_scoop");
  }

  [Fact]
  public void BarrelZoomGivesTheTapeAndABlockPieceThatShowsInTheInventoryOnceAllAreFound() {
    Open<Scene_20_zoom_barrel>("20_zoom_barrel");
    // Pieces 2 to 4 are added first, so taking the barrel's piece brings the count to 4.
    for (int i = 2; i <= 4; i++) Tools.Add("23_puzzle_block#" + i);
    Use("zone_take_puzzle");
    Found("23_puzzle_block");
    // Not disabled yet, because the tape is still in the barrel.
    Assert.False(Disabled());
    Open<Scene_20_zoom_barrel>("20_zoom_barrel");
    Assert.False(Shown("m_puzzleBlock"));
    Use("zone_take_tape");
    Found("20_tape");
    Assert.True(Disabled());
    Assert.Equal(4, Tools.Get("23_puzzle_block").piecesFound);
    // Four pieces do not yet make the block's inventory slot appear.
    Assert.Null(InventoryPanel.instance.transform.FindChild("slot_23_puzzle_block"));
    Tools.Add("23_puzzle_block#5");
    Reload("blank");
    // After the fifth piece and a reload, the slot appears.
    Assert.NotNull(InventoryPanel.instance.transform.FindChild("slot_23_puzzle_block"));
  }

  [Fact]
  public void LockZoomTakesTheKeyThenOpensTheDoor() {
    Open<Scene_22_zoom_lock>("22_zoom_lock");
    // The torch is rejected here, and the test expects the lock's tip to be shown.
    Wrong("zone_apply_key", "20_torch");
    Tip("20_lock_1");
    Use("zone_apply_key", "26_key");
    Assert.False(Tools.HaveAlive("26_key"));
    Open<Scene_22_zoom_lock>("22_zoom_lock");
    Assert.True(Shown("m_key"));
    Use("zone_use_key");
    Assert.True(GameState.Has("22_door_open"));
    Assert.True(Disabled());
    // Right after the door opens, the zoom is still on top; only after a second does its screen
    // stack clear.
    Assert.Same(zoom, top);
    Wait(1);
    Assert.Null(zoom.screenStack);
  }

  [Fact]
  public void TorchZoomTakesTheTorchThenTheMatches() {
    // The setup adds a background sprite and a tip_bracket zone. It applies only on this first
    // Open of the name.
    Open<Scene_22_zoom_torch>("22_zoom_torch", s => { Child<Sprite>(s, "background"); Child<ActiveZone>(s, "tip_bracket"); });
    Wrong("zone_apply_torch", "03_matches");
    Use("zone_apply_torch", "20_torch");
    Assert.True(GameState.Has("22_torch_inplace"));
    Use("zone_apply_matches", "03_matches");
    Assert.True(GameState.Has("22_torch_burns"));
    // Lighting the torch also sets the downstairs hidden-object scene to State2Enabled.
    Assert.Equal(HOState.State2Enabled, HOState.GetState("20_tower_downstairs_ho"));
    Open<Scene_22_zoom_torch>("22_zoom_torch");
    Assert.True(Shown("m_animTorch"));
    // Once the torch burns, the matches zone is hidden on reopening.
    Assert.False(Shown("zone_apply_matches"));
    Use("m_tipScheme");
    Tip("20_scheme");
  }

  [Fact]
  public void DoorZoomTakesExplosiveThenMatches() {
    Open<Scene_24_zoom_door>("24_zoom_door");
    Wrong("zone_apply_explosive", "03_matches");
    Use("zone_apply_explosive", "28_explosive");
    Assert.True(GameState.Has("24_apply_explosive"));
    Open<Scene_24_zoom_door>("24_zoom_door");
    Assert.True(Shown("m_animExplosives"));
    Use("zone_apply_matches", "03_matches");
    Assert.True(GameState.Has("24_door_open"));
    // The matches are not used up by lighting the explosive.
    Assert.True(Tools.HaveAlive("03_matches"));
    Wait(2);
    Assert.True(Disabled());
    Assert.Null(zoom.screenStack);
  }

  [Fact]
  public void ButtonZoomStartsTheWinchOnlyWhenReady() {
    Open<Scene_25_zoom_button>("25_zoom_button");
    Use("zone_apply_button", "31_button");
    Use("zone_push_button");
    Wait(1.5f);
    Tip("25_winch_not_working");
    // Both flags must be set before the push for the winch to start; without them the first push
    // only showed a tip.
    GameState.Set("25_rope_attached_to_scuba", true);
    GameState.Set("25_wire_fixed", true);
    Open<Scene_25_zoom_button>("25_zoom_button");
    Assert.True(Shown("m_layerButton"));
    Use("zone_push_button");
    Assert.True(GameState.Has("25_winch_active"));
    Wait(1.5f);
    Assert.True(Disabled());
  }

  [Fact]
  public void CostumeZoomTakesHelmetHookAndRope() {
    // Play starts the app first so that the flag can be set before the zoom opens. Open then
    // reloads rather than plays.
    Play("blank");
    GameState.Set("25_rope_inplace", true);
    Open<Scene_25_zoom_costume>("25_zoom_costume");
    Wrong("zone_apply_helmet", "21_hook");
    Use("zone_apply_helmet", "19_helmet");
    Use("zone_apply_hook", "21_hook");
    Open<Scene_25_zoom_costume>("25_zoom_costume");
    Assert.True(Shown("m_layerHelmet"));
    Assert.True(Shown("m_layerHook"));
    GameState.Set("25_wire_fixed", true);
    Use("zone_use_hook");
    Tip("25_ready_to_dive");
    Wait(1);
    Assert.True(Disabled());
  }

  [Fact]
  public void StonesZoomFreesTheKeyPart() {
    Open<Scene_27_zoom_stones>("27_zoom_stones");
    // A journal goal and two key parts are added so the test can check that finding the third part
    // clears the goal count to 0.
    Profiles.current.journal.GoalsAdd("goals_page_29_0");
    Tools.Add("23_sign_key_part");
    Tools.Add("26_sign_key_part");
    Use("zone_take_stone1");
    Use("zone_take_stone2");
    Open<Scene_27_zoom_stones>("27_zoom_stones");
    Assert.False(Shown("m_stone2"));
    Use("zone_take_stone3");
    Use("zone_take_stone4");
    Use("zone_take_stone5");
    Use("zone_take_key_part");
    Found("27_sign_key_part");
    Assert.Equal(0, Profiles.current.journal.GoalsCount);
    Assert.True(Disabled());
  }

  [Fact]
  public void ChestZoomOpensTheNotebookZoom() {
    // The notebook is opened from the chest, not through Open, so its builder is registered here,
    // with a background sprite.
    Zoom<Scene_28_zoom_notebook>("28_zoom_notebook", s => Child<Sprite>(s, "background"));
    Open<Scene_28_zoom_chest>("28_zoom_chest", null, "tip_clothing");
    Use("m_gasJet");
    Found("28_gas_jet_cap");
    Use("zone_open_notebook");
    Use("zone_read_notebook");
    // Opened replaces zoom with the notebook, so the chest is kept and restored after the notebook
    // closes.
    ZoomScene chest = zoom;
    Opened();
    Assert.True(GameState.Has("28_saw_scheme"));
    Use("zone_take_note");
    // Clicks a screen point rather than a named object before the journal page count is checked.
    Click(new Vector2(500, 500));
    Assert.Equal(1, Profiles.current.journal.PagesCount);
    Use("zone_take_ring");
    Found("17_hatch_ring");
    CloseZoom();
    zoom = chest;
    Assert.False(Shown("m_layerNoteSmall"));
    Open<Scene_28_zoom_chest>("28_zoom_chest");
    Assert.False(Shown("m_gasJet"));
    Assert.True(Shown("m_notebookOpen"));
    Assert.False(Shown("m_layerNoteSmall"));
  }

  [Fact]
  public void TableZoomBuildsTheExplosive() {
    // chest_key has no m_zone prefix, so it keeps its name and is clicked as chest_key in the
    // scroll zoom below.
    Zoom<Scene_28_zoom_scroll>("28_zoom_scroll", null, "tip_sign", "chest_key");
    Open<Scene_28_zoom_table>("28_zoom_table");
    Wrong("zone_apply_dry_resin", "03_matches");
    Tip("28_matches_to_empty_bowl");
    Use("zone_apply_dry_resin", "06_dry_resin");
    Use("zone_apply_matches", "03_matches");
    Assert.True(Tools.HaveAlive("03_matches"));
    Use("zone_take_resin");
    Found("28_resin");
    // GameObject.Find searches the whole scene, so the resin object must be gone entirely, not
    // just hidden.
    Assert.Null(GameObject.Find("m_resin"));
    Use("zone_tip_fire", "28_gas_jet_cap");
    Use("zone_take_gas_jet");
    Found("28_gas_jet");
    Use("zone_take_valve");
    Found("18_valve");
    Use("zone_apply_capsula", "09_capsule");
    Use("zone_apply_saw", "06_saw");
    // The wait lets the sawing finish before the scroll can be taken.
    Wait(2);
    Use("zone_take_scroll");
    Use("zone_zoom_scroll");
    ZoomScene table = zoom;
    Opened();
    Use("chest_key");
    Found("28_chest_key");
    // Taking the chest key also enables the cemetery ship hidden-object scene.
    Assert.Equal(HOState.State2Enabled, HOState.GetState("09_cemetery_ship_ho"));
    CloseZoom();
    zoom = table;
    Assert.False(Shown("m_captainKey"));
    // Applying the cork before the powder is rejected with its own tip.
    Wrong("zone_apply_powder", "02_cork");
    Tip("28_cork_before_powder");
    Use("zone_apply_powder", "02_powder_flask_full");
    Use("zone_apply_cork", "02_cork");
    Use("zone_apply_wick", "10_wick");
    Use("zone_take_explosive");
    Found("28_explosive");
    Open<Scene_28_zoom_table>("28_zoom_table");
    // After reopening, the explosive zone is gone while the scroll stays shown and the captain key
    // stays hidden.
    Assert.False(Shown("zone_take_explosive"));
    Assert.True(Shown("m_scroll"));
    Assert.False(Shown("m_captainKey"));
  }

  [Fact]
  public void RingZoomTakesRingThenLadder() {
    Open<Scene_29_zoom_ring>("29_zoom_ring");
    Wrong("zone_apply_ring", "23_rope_ladder");
    Tip("29_apply_ring");
    Use("zone_apply_ring", "32_ring");
    Assert.True(GameState.Has("29_ladder_ring_inplace"));
    Open<Scene_29_zoom_ring>("29_zoom_ring");
    Assert.True(Shown("m_layerRing"));
    Use("zone_apply_rope_ladder", "23_rope_ladder");
    Assert.True(GameState.Has("29_ladder_inplace"));
    Wait(1);
    Assert.True(Disabled());
  }

  [Fact]
  public void SignSlotZoomAssemblesTheSign() {
    Open<Scene_29_zoom_sign_slot>("29_zoom_sign_slot");
    Use("zone_apply_sign_part", "26_sign_key_part");
    Open<Scene_29_zoom_sign_slot>("29_zoom_sign_slot");
    Assert.True(Shown("m_26signPart"));
    Wrong("zone_apply_sign_part", "07_knife");
    Use("zone_apply_sign_part", "27_sign_key_part");
    Use("zone_apply_sign_part", "23_sign_key_part");
    Assert.True(GameState.Has("29_sign_assembled"));
    // The test expects two journal goals once the sign is assembled.
    Assert.Equal(2, Profiles.current.journal.GoalsCount);
    Wait(1);
    Assert.True(Disabled());
  }

  [Fact]
  public void StairsZoomGivesBlockAndJewel() {
    Open<Scene_29_zoom_stairs>("29_zoom_stairs");
    Use("zone_take_puzzle");
    Found("23_puzzle_block");
    Wrong("zone_apply_knife", "20_brush");
    Tip("29_apply_knife");
    Use("zone_apply_knife", "07_knife");
    // The knife stays in the inventory after use and uncovers the jewel zone, which is still shown
    // after a reopen.
    Assert.True(Tools.HaveAlive("07_knife"));
    Assert.True(Shown("zone_take_jewel"));
    Open<Scene_29_zoom_stairs>("29_zoom_stairs");
    Assert.True(Shown("zone_take_jewel"));
    Use("zone_take_jewel");
    Found("29_jewel");
    Assert.True(Disabled());
  }

  [Fact]
  public void WallZoomIsCleanedByTheWetRag() {
    Open<Scene_29_zoom_wall>("29_zoom_wall");
    Wrong("zone_apply_rag", "20_brush");
    Tip("29_brush2dirt");
    // A dry rag is rejected with a different tip than the brush; only the wet rag cleans the wall.
    Wrong("zone_apply_rag", "23_rag");
    Tip("29_dryrag2dirt");
    Use("zone_apply_rag", "29_wet_rag");
    Assert.True(GameState.Has("29_sign_sawn"));
    Use("zone_tip_sign");
    Tip("29_sign_on_wall");
    Open<Scene_29_zoom_wall>("29_zoom_wall");
    Assert.True(Shown("zone_tip_sign"));
    // After cleaning, the sign tip zone stays shown and the rag zone is hidden.
    Assert.False(Shown("zone_apply_rag"));
  }

  [Fact]
  public void AZoomClosedBesideItsContentTellsTheParentWhetherTasksRemain() {
    Open<Scene_29_zoom_wall>("29_zoom_wall");
    // Closing returns to the blank scene and records in a has_tasks flag whether work remains in
    // the zoom.
    CloseZoom();
    Assert.Equal("blank", Scene.CurrentScene.name);
    Assert.Equal(true, GameState.Get("29_zoom_wall_has_tasks"));
    Open<Scene_29_zoom_wall>("29_zoom_wall");
    Use("zone_apply_rag", "29_wet_rag");
    CloseZoom();
    Assert.Equal(false, GameState.Get("29_zoom_wall_has_tasks"));
    // With no tasks left the flag turns false, but the zoom is still not disabled.
    Assert.False(Disabled());
  }

  [Fact]
  public void ASequenceShowsEachElementInItsLifetimeAndFinishesOrLoops() {
    Play("blank");
    CompositionSequence seq = new GameObject("anim").AddComponent<CompositionSequence>();
    // Element a lives from 0 to 0.5 and b from 0.5 to 1, per their Animator start and end times.
    CompositionElement a = Child<CompositionElement>(seq, "a"), b = Child<CompositionElement>(seq, "b");
    a.gameObject.AddComponent<Animator>().m_endTime = 0.5f;
    Animator life = b.gameObject.AddComponent<Animator>();
    life.m_startTime = 0.5f;
    life.m_endTime = 1;
    int finished = 0;
    seq.onFinish = s => finished++;
    seq.Stop();
    // After Stop and Rewind(false), only a is visible.
    seq.Rewind(false);
    Assert.True(a.visible && !b.visible);
    seq.PlayAt(0.5f);
    Wait(0.5f);
    Assert.True(a.visible);
    Wait(0.5f);
    Assert.True(!a.visible && b.visible);
    Wait(0.5f);
    // Each completed run calls onFinish once, and a sequence without looping leaves its animator
    // paused.
    Assert.Equal(1, finished);
    Assert.True(seq.animator.paused);
    seq.m_loop = true;
    seq.Play();
    // With looping on, a run that ends at 1 is counted and restarts, so at 1.2 the time is 0.2,
    // inside only a's lifetime.
    Wait(1.2f);
    Assert.Equal(2, finished);
    Assert.True(a.visible && !b.visible);
  }
}

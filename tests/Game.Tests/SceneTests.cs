/*
 * Play single game levels through their zones, setting game state and tools directly in place of
 * playing zooms and minigames. Each test checks which zones, layers and tips show and which level
 * each portal loads. Level sets up a scene with an optional setup action and the further names it
 * holds, and Named supplies a setup that renames children so a scene field and a looked-up name
 * meet on one object. Reload after a state change shows what a later visit shows, and CloseZoom
 * returns from a zoom to its scene.
 */
using UnityEngine;
using Xunit;

public class SceneTests : GameTest {
  // A field the scene also looks up by name is that named object in the level: (field, name) pairs.
  static System.Action<Scene> Named(params string[] pairs) {
    return s => {
      // i steps by 2, so pairs[i] and pairs[i + 1] form one pair; for ("m_a", "a", "m_b", "b") two
      // children are renamed.
      for (int i = 0; i < pairs.Length; i += 2) s.transform.FindChild(pairs[i]).name = pairs[i + 1];
    };
  }

  void Cave() {
    // The ring field is renamed to its zone name; the further names are the other objects of the
    // cave level.
    Level<Scene_29_cave_entrance>("29_cave_entrance", Named("m_zoneZoomRing", "zone_zoom_ring"), "portal_back", "zone_zoom_sign_slot", "zone_zoom_stairs", "zone_zoom_head", "zone_zoom_wall", "tip_light");
    Play("29_cave_entrance");
  }

  [Fact]
  public void TowerDownstairsLinksTheHiddenObjectSceneWhileItHasAStage() {
    Towers();
    Play("20_tower_downstairs");
    // The hidden-object stage starts enabled, and its portal opens that scene. Once the stage is
    // complete and the rope zoom is disabled, a reload hides both zones and the forward portal
    // leads on.
    Assert.Equal(HOState.State1Enabled, HOState.GetState("20_tower_downstairs_ho"));
    Click(Zone("tip_ladder"));
    Assert.Equal("Die Leiter führt nach oben.", tip);
    Click(Zone("m_portalHO"));
    Assert.Equal("20_tower_downstairs_ho", last);
    HOState.ProgressTo("20_tower_downstairs_ho", HOState.State1Complete);
    GameState.Set("20_zoom_rope_disabled", true);
    Reload("20_tower_downstairs");
    Assert.False(Zone("m_portalHO").visible);
    Assert.False(Zone("zone_zoom_rope").visible);
    Click(Zone("portal_forward"));
    Assert.Equal("21_tower_upstairs", last);
  }

  [Fact]
  public void IngameMenuContinuesOrLeavesForTheMainMenuWhosePlayResumesTheLevel() {
    Level<IngameMenuScreen>("ingame_menu", null, "button_continue", "button_main_menu");
    Towers();
    Play("21_tower_upstairs");
    Click(Zone("button_menu"));
    // Continue closes the in-game menu, so 0.5 s later the torch tip answers again. Escape over
    // the tool-found screen brings the menu back, since its main-menu button is tapped next.
    // StartPlaying then resumes the level that was left.
    Tap("button_continue");
    Wait(0.5f);
    Click(Zone("tip_torch"));
    Assert.Equal("Es ist zu dunkel. Ich brauche eine Fackel.", tip);
    ToolFoundScreen.Show(Tools.Add("01_key"));
    Step(2);
    Input.SetKey(KeyCode.Escape, true);
    Step(2);
    Tap("button_main_menu");
    Assert.Equal("main_menu", last);
    // As the main menu's Play does.
    App.StartPlaying();
    Assert.Equal("21_tower_upstairs", last);
  }

  [Fact]
  public void TowerUpstairsZoomGivesTheHookOnceAndThePortalLeavesFromUnderTheToolFoundScreen() {
    Towers();
    Play("21_tower_upstairs");
    Scene tower = (Scene)top;
    Click(Zone("tip_torch"));
    Assert.Equal("Es ist zu dunkel. Ich brauche eine Fackel.", tip);
    Click(Zone("zone_zoom_window"));
    Assert.Equal("21_zoom_window", last);
    // Taking the hook pushes the tool-found screen, adds the hook and hides the window zone at
    // once. The up portal still works 0.5 s later with that screen open and leaves no screen.
    // After another 0.5 s the tower scene and the found screen are both destroyed, which Unity's
    // object-to-bool test reads as false.
    Tap("m_zoneTakeHook");
    Screen found = top;
    Assert.IsType<ToolFoundScreen>(found);
    Assert.True(Tools.Have("21_hook"));
    Assert.False(Zone("zone_zoom_window").visible);
    Wait(0.5f);
    Click(Zone("portal_up"));
    Assert.Equal("22_light_room_door", last);
    Assert.Null(top);
    Wait(0.5f);
    Assert.False(tower || found);
    // With the torch owned and the hook taken, a reload hides both the window zoom and the torch
    // tip.
    Tools.Add("20_torch");
    Reload("21_tower_upstairs");
    Assert.False(Zone("zone_zoom_window").visible || Zone("tip_torch").visible);
  }

  [Fact]
  public void LightRoomDoorOpensWhenTheLockZoomClosesOpen() {
    Level<Scene_22_light_room_door>("22_light_room_door", null, "portal_back", "zone_zoom_lock", "zone_zoom_torch", "tip_stone");
    Level<ZoomScene>("22_zoom_lock");
    Play("22_light_room_door");
    // Taking the note shows it large, and clicking the large note files it as the journal's one
    // page. The forward portal appears only once the door state is set and the lock zoom closes.
    // It stays after a reload, which also hides the note zone.
    Click(Zone("m_zoneTakeNote"));
    Assert.True(Zone("m_layerNoteBig").visible);
    Click(Zone("m_layerNoteBig"));
    Assert.Equal(1, Profiles.current.journal.PagesCount);
    Assert.False(Zone("m_portalForward").visible);
    Click(Zone("zone_zoom_lock"));
    Assert.Equal("22_zoom_lock", last);
    GameState.Set("22_door_open", true);
    CloseZoom();
    Assert.True(Zone("m_portalForward").visible);
    Reload("22_light_room_door");
    Assert.True(Zone("m_portalForward").visible);
    Assert.False(Zone("m_zoneTakeNote").visible);
    Click(Zone("m_portalForward"));
    Assert.Equal("23_light_room", last);
  }

  [Fact]
  public void HouseExitGivesTheScrewdriverAndLightsUpAfterTheLampPuzzle() {
    Level<Scene_24_house_exit>("24_house_exit", Named("m_zoneZoomDoor", "zone_zoom_door"),
      "portal_back", "portal_forward", "portal_right", "portal_left");
    Level<ZoomScene>("24_zoom_door");
    Play("24_house_exit");
    // The entry tip shows after 6.5 s. Opening the box reveals the minigame portal and the
    // screwdriver. After the puzzle is complete and the screwdriver is gone, a reload lights the
    // lamps, shows the bright tip, and hides the box, screwdriver and portal.
    Wait(6.5f);
    Assert.Equal("Das Haus ist verlassen.", tip);
    Click(Zone("m_zoneOpenBox"));
    Assert.True(Zone("m_portalMG").visible);
    Click(Zone("m_zoneTakeScrewdriver"));
    Found("24_screwdriver");
    Click(Zone("m_portalMG"));
    Assert.Equal("24_mg_lamp_puzzle", last);
    GameState.Set("24_mg_lamp_puzzle_complete", true);
    Tools.Remove("24_screwdriver");
    Reload("24_house_exit");
    Assert.False(Tools.HaveAlive("24_screwdriver"));
    Assert.Equal("Jetzt ist es hell genug.", tip);
    Assert.True(Zone("m_layerLampsOn").visible);
    Assert.False(Zone("m_portalMG").visible || Zone("m_zoneOpenBox").visible || Zone("m_zoneTakeScrewdriver").visible);
    // A held explosive stays active into the door zoom. With the door open, the explosion shows
    // 0.6 s after the zoom closes.
    Hold("28_explosive");
    Click(Zone("zone_zoom_door"));
    Assert.Equal("28_explosive", InventoryPanel.instance.activeTool.name);
    GameState.Set("24_door_open", true);
    CloseZoom();
    Wait(0.6f);
    Assert.True(Zone("m_animExplosion").visible);
  }

  [Fact]
  public void BridgeWinchCarriesTheRopeAndOpensTheWayDown() {
    Level<Scene_25_bridge>("25_bridge", null, "portal_back", "zone_zoom_costume");
    Level<ZoomScene>("25_zoom_costume");
    Play("25_bridge");
    // Closing the costume zoom with the helmet in place shows the helmet at once. The held rope
    // goes with the winch portal into its zoom. With the winch active, a reload moves the suit
    // from the ground to the winch, hides the winch portal and lets the forward portal lead on.
    Wait(1.1f);
    Assert.Equal("Eine alte Brücke über das Wasser.", tip);
    Click(Zone("zone_zoom_costume"));
    GameState.Set("25_helmet_inplace", true);
    CloseZoom();
    Assert.True(Zone("m_layerHelmet").visible);
    Hold("20_rope");
    Click(Zone("m_portalWinch"));
    Assert.Equal("25_zoom_winch", last);
    Assert.Equal("20_rope", InventoryPanel.instance.activeTool.name);
    GameState.Set("25_winch_active", true);
    Reload("25_bridge");
    Assert.False(Zone("m_portalWinch").visible || Zone("m_layerSuitOnGround").visible);
    Assert.True(Zone("m_layerSuitOnWinch").visible);
    Click(Zone("m_portalForward"));
    Assert.Equal("26_under_water", last);
  }

  [Fact]
  public void AtticChestOpensAfterTheBarrelMinigame() {
    // The chest zoom field and the minigame portal are renamed to the names the test clicks.
    Level<Scene_28_attic>("28_attic", Named("m_zoneZoomChest", "zone_zoom_chest", "m_portalMG", "portal_mg"), "portal_back", "zone_zoom_table");
    Level<ZoomScene>("28_zoom_chest");
    Play("28_attic");
    // Before the minigame, neither the chest zoom nor the open cap shows. After it, 2 s past the
    // reload, the portal is gone and the closed cap is at opacity 0. A held tool then goes into
    // the chest zoom.
    Assert.False(Zone("zone_zoom_chest").visible || Zone("m_capOpen").visible);
    Click(Zone("portal_mg"));
    Assert.Equal("28_mg_barrel", last);
    GameState.Set("28_mg_barrel_complete", true);
    Reload("28_attic");
    Wait(2);
    Assert.False(Zone("portal_mg").visible);
    Assert.Equal(0, Zone("m_capClosed").opacity);
    Hold("03_balls");
    Click(Zone("zone_zoom_chest"));
    Assert.Equal("28_zoom_chest", last);
    Assert.Equal("03_balls", InventoryPanel.instance.activeTool.name);
  }

  [Fact]
  public void CaveEntranceWetsTheRagOnceAndOpensTheBridgeAndTheLake() {
    Level<ZoomScene>("29_zoom_sign_slot");
    Cave();
    Hold("23_rag");
    // Applying the held rag shows no tip, adds a wet-rag slot and uses up the dry rag. The bridge
    // tip shows until the sign is assembled; then the ring zoom and the minigame portal appear.
    Click(Zone("m_zoneApplyRag"));
    Assert.Null(GameObject.Find("tip"));
    Assert.NotNull(InventoryPanel.instance.transform.FindChild("slot_29_wet_rag"));
    Found("29_wet_rag");
    Assert.False(Tools.HaveAlive("23_rag"));
    Click(Zone("m_zoneTipBridge"));
    Assert.Equal("Ich brauche eine Brücke.", tip);
    Click(Zone("zone_zoom_sign_slot"));
    GameState.Set("29_sign_assembled", true);
    CloseZoom();
    Assert.True(Zone("zone_zoom_ring").visible && Zone("m_portalMG").visible);
    Assert.False(Zone("m_zoneTipBridge").visible);
    // Next, the wet rag is used up, both eyes and the ladder are in place and the joints minigame
    // is complete. A reload then opens the right portal and hides the minigame portal and the rag
    // zone. It shows the ladder, and the water-down state reads true though the test never sets
    // it.
    Tools.Remove("29_wet_rag");
    GameState.Set("29_left_eye_inplace", true);
    GameState.Set("29_right_eye_inplace", true);
    GameState.Set("29_ladder_inplace", true);
    GameState.Set("29_mg_joints_complete", true);
    Reload("29_cave_entrance");
    Assert.True(Zone("m_portalRight").visible && !Zone("m_portalMG").visible);
    Assert.False(Tools.HaveAlive("29_wet_rag") || Zone("m_zoneApplyRag").visible);
    Assert.True(Zone("zone_zoom_ring").visible && Zone("m_layerRopeLadder").visible);
    Assert.Equal(true, GameState.Get("29_water_down"));
    Click(Zone("m_portalForward"));
    Assert.Equal("30_cave", last);
  }

  // A composite task counts an eye set on an earlier visit; its disable holds when closed early.
  [Fact]
  public void HeadZoomTakesAnEyeAVisitAndTheCaveShowsEachOnItsSide() {
    Level<Scene_29_zoom_head>("29_zoom_head", null, "background");
    Cave();
    // The 32 eye goes to the left socket while the apply zone stays. Closing and reopening keeps
    // it, so it counts across visits. A knife is refused: it leaves the hand and stays in the
    // inventory. The 18 eye then fills the right socket and hides the apply zone.
    Hold("32_stone_eye");
    Click(Zone("zone_zoom_head"));
    Tap("m_zoneApplyEyes");
    Assert.True(Part<Sprite>("m_layerEyeLeft").visible && Zone("m_zoneApplyEyes").visible);
    CloseZoom();
    Assert.True(Part<Sprite>("m_layerEyeLeft").visible);
    Assert.False(Part<Sprite>("m_layerEyeRight").visible);
    Click(Zone("zone_zoom_head"));
    Assert.True(Part<Sprite>("m_layerEyeLeft").visible);
    Hold("07_knife");
    Tap("m_zoneApplyEyes");
    Assert.True(InventoryPanel.instance.activeTool == null && Tools.HaveAlive("07_knife"));
    Hold("18_stone_eye");
    Tap("m_zoneApplyEyes");
    Assert.True(Part<Sprite>("m_layerEyeRight").visible);
    Assert.False(Zone("m_zoneApplyEyes").visible);
    // Closing after the second eye returns to the cave within 1 s. The right eye shows, the zoom
    // is disabled and its zone is hidden.
    CloseZoom();
    Wait(1);
    Assert.IsType<Scene_29_cave_entrance>(top);
    Assert.True(Part<Sprite>("m_layerEyeRight").visible && GameState.Has("29_zoom_head_disabled"));
    Assert.False(Zone("zone_zoom_head").visible);
    Assert.Equal(true, GameState.Get("29_water_down"));
  }

  [Fact]
  public void HeldToolIsDroppedUnlessTheZoneTakesItOrCarriesItIntoItsZoom() {
    Level<ZoomScene>("29_zoom_stairs");
    Cave();
    // A held tool the zone does not take is dropped back, as the knife on the rag zone shows, and
    // the zone's tip answers. The stairs zoom carries the knife in until the knife-used state is
    // set; after that, the click drops it.
    Hold("07_knife");
    Click(Zone("m_zoneApplyRag"));
    Assert.Null(InventoryPanel.instance.activeTool);
    Assert.True(Zone("m_zoneApplyRag").visible && Tools.HaveAlive("07_knife"));
    Assert.Equal("Den Lappen könnte ich im See nass machen.", tip);
    Hold("07_knife");
    Click(Zone("zone_zoom_stairs"));
    Assert.Equal("07_knife", InventoryPanel.instance.activeTool.name);
    GameState.Set("29_knife_used", true);
    CloseZoom();
    Hold("07_knife");
    Click(Zone("zone_zoom_stairs"));
    Assert.Null(InventoryPanel.instance.activeTool);
  }

  [Fact]
  public void HintPointsAtATaskWhoseToolIsOwnedElseAZoomWithTasksAndThenRecharges() {
    Level<ZoomScene>("29_zoom_sign_slot");
    Cave();
    // After the sign zoom is visited and closed, the stairs zoom is the hint target. Once the rag
    // is owned, a hint 3.5 s later shows no marker, so the hint is still recharging. After 60 s
    // more it points at the rag zone, whose tool is owned, rather than at the zoom.
    Click(Zone("zone_zoom_sign_slot"));
    CloseZoom();
    Click(Zone("button_hint"));
    Assert.Equal(Zone("zone_zoom_stairs").globalPos, Zone("hint_marker").globalPos);
    Tools.Add("23_rag");
    Wait(3.5f);
    Click(Zone("button_hint"));
    Assert.False(Zone("hint_marker").visible);
    Wait(60);
    Click(Zone("button_hint"));
    Assert.Equal(Zone("m_zoneApplyRag").globalPos, Zone("hint_marker").globalPos);
  }
}

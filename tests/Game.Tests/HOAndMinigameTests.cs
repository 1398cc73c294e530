/*
 * Plays the tower's hidden-object scene and the lamp, barrel, joints and rope minigames as a
 * player would, then checks the water-drop effect, subtitle parsing, the slideshow and the guide
 * parser on their own. Each minigame test registers its level with a setup delegate that builds
 * the children the level class looks up. It then plays that level, holds the needed tool from the
 * inventory and clicks the zone that takes it. Objects named like fields (m_portalHO,
 * _zoneApplyBalls) are the blanks that the base fixture's Fill puts into a scene's empty
 * serialized fields. RopeGame, at the end, is the level class that the power test loads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

public class HOAndMinigameTests : GameTest {
  const string HO = "20_tower_downstairs_ho";

  /// <summary>
  /// Looks an object up by name under the current scene, not the whole world, so it finds what the
  /// level builder placed beneath the scene root.
  /// </summary>
  static Transform Find(string name) { return MonoBehaviourEx.GetChild(Scene.CurrentScene, name).transform; }

  /// <summary>
  /// Reads the GameElement's own visible flag, so an object counts as shown only if the game set it
  /// visible.
  /// </summary>
  static bool Shown(string name) { return Find(name).GetComponent<GameElement>().visible; }

  // The HOItems but cup (and moreItems) are quest items, which a stage draws no items from.
  void PlayHO(string moreItems = "") {
    Towers();
    Level<Scene_20_tower_downstairs_ho>(HO, delegate(Scene_20_tower_downstairs_ho s) {
      // Split() with no arguments splits on whitespace, so moreItems needs a leading space:
      // PlayHO(" a b") gives the eight items torch spyglass cup paint coins brush a b.
      foreach (string n in ("torch spyglass cup paint coins brush" + moreItems).Split()) Child<HOItem>(s, n);
      foreach (string n in "idle_00_49_1 red_bull_18_5 layer_bull paint_brash watermelon layer_peare pear layer_sauceboat lantern".Split()) Child<Sprite>(s, n);
    }, "zone_apply_brush", "zone_apply_flute");
    // The game starts in the tower room; each test enters the hidden-object scene through its
    // portal.
    Play("20_tower_downstairs");
  }

  [Fact]
  public void TowerHOFirstVisitFreesSnakeAndBullAndGivesTheTorch() {
    PlayHO();
    // m_portalHO is the blank that Fill gave the tower scene's empty field of that name.
    Click(Find("m_portalHO"));
    Assert.Equal(HO, last);
    HiddenObjectScene ho = (HiddenObjectScene)Scene.CurrentScene;
    Assert.Equal(new[] { "cup", "idle_00_49_1", "red_bull_18_5", "torch" }, ho.shownItems);
    // The panel lists one TextMesh per shown item, named after it and in the same order.
    Assert.Equal(ho.shownItems, HiddenObjectPanel.instance.GetObjects<TextMesh>().ConvertAll(t => t.name));
    Click(Find("m_zoneChestOpen"));
    Assert.False(Shown("spyglass"));
    // Clicking the snake before the flute has been applied finds nothing.
    Click(Find("idle_00_49_1"));
    Assert.False(ho.IsFound("idle_00_49_1"));
    Click(Find("m_flute"));
    Click(Find("m_zoneApplyFlute"));
    // Waits for what the flute starts to finish before the snake is clicked again.
    Wait(2.1f);
    Click(Find("idle_00_49_1"));
    Assert.True(ho.IsFound("idle_00_49_1"));
    Click(Find("m_brush"));
    Click(Find("m_zoneApplyBrush"));
    Wait(2.1f);
    Click(Find("cup"));
    // The found cup has to survive leaving and reloading the scene.
    Reload(HO);
    ho = (HiddenObjectScene)Scene.CurrentScene;
    Assert.True(ho.IsFound("cup"));
    Assert.False(Shown("cup"));
    // Found items drop out of the list and are not replaced, so only the bull and the torch are
    // left.
    Assert.Equal(new[] { "red_bull_18_5", "torch" }, ho.shownItems);
    Click(Find("red_bull_18_5"));
    Click(Find("torch"));
    Found("20_torch");
    Assert.Equal("20_tower_downstairs", last);
    Assert.False(Shown("m_portalHO"));
  }

  [Fact]
  public void TowerHOReturnVisitOpensChestAndStoneAndGivesTheBrush() {
    PlayHO();
    // Jumps the stored state past the first visit, so the second stage is drawn.
    HOState.ProgressTo(HO, HOState.State1Complete | HOState.State2Enabled);
    Click(Find("m_portalHO"));
    HiddenObjectScene ho = (HiddenObjectScene)Scene.CurrentScene;
    Assert.Equal(new[] { "cup", "paint", "coins", "brush" }, ho.shownItems);
    Assert.False(Shown("spyglass"));
    Click(Find("m_zoneChestOpen"));
    Assert.True(Shown("spyglass"));
    Click(Find("coins"));
    Assert.False(ho.IsFound("coins"));
    // The coins count only once the stone is open.
    Click(Find("m_zoneOpenStone"));
    Click(Find("coins"));
    Assert.True(ho.IsFound("coins"));
    Reload(HO);
    ho = (HiddenObjectScene)Scene.CurrentScene;
    Assert.True(Shown("spyglass"));
    Assert.False(Shown("m_zoneOpenStone"));
    Assert.Equal(new[] { "cup", "paint", "brush" }, ho.shownItems);
    Click(Find("cup"));
    Click(Find("paint"));
    Click(Find("brush"));
    Found("20_brush");
    Assert.Equal("20_tower_downstairs", last);
    Assert.Equal(15, HOState.GetStateOriginal(HO));
  }

  [Fact]
  public void TowerHOHintPointsAtTheFluteWhileTheSnakeIsEnclosed() {
    PlayHO();
    Click(Find("m_portalHO"));
    Click(Find("cup"));
    // The flute's position is read before the click that picks it up.
    Vector2 flute = Find("m_flute").position;
    Click(Find("m_flute"));
    Click(Find("torch"));
    Click(Zone("button_hint"));
    // The hint marks the place where the flute lay, even though the flute is now held.
    Assert.Equal(flute, Zone("hint_marker").globalPos);
    Assert.False(((HiddenObjectScene)Scene.CurrentScene).IsFound("torch"));
  }

  [Fact]
  public void TowerHOListsEightItemsAtOnceAndFillsAFoundOnesPlace() {
    // Eight extra items give the second stage more candidates than its eight places.
    PlayHO(" a b c d e f g h");
    HOState.ProgressTo(HO, HOState.State1Complete | HOState.State2Enabled);
    Click(Find("m_portalHO"));
    HiddenObjectScene ho = (HiddenObjectScene)Scene.CurrentScene;
    Assert.Equal(8, ho.shownItems.Count);
    Click(Find("paint"));
    // Paint clicked while not listed stays unfound; it is the item that later fills the freed
    // place.
    Assert.False(ho.IsFound("paint"));
    Click(Find(ho.shownItems[2]));
    Assert.Equal("paint", ho.shownItems[2]);
    Assert.Equal(8, ho.shownItems.Count);
  }

  const string Lamps = "24_mg_lamp_puzzle";

  // Three lamps: the first two have bases wired by every one of 46 wires and need 22, the third
  // needs none. The lamp is put in.
  void PlayLamps() {
    Level<Game11_LampPuzzle>(Lamps, delegate(Game11_LampPuzzle s) {
      Child<Sprite>(s, "swicher");
      // The switch's on state starts hidden, so the plain swicher is what the first click reaches.
      Child<Sprite>(s, "swicher_on").Hide();
      Child<Sprite>(s, "sp_item_layer");
      // Threads sits at the root's origin, so a wire's local position is its place within the
      // raised root.
      Transform threads = Child<Transform>(s, "Threads"), lamps = Child<Transform>(s, "Lamps_on");
      threads.localPosition = Vector3.zero;
      Raise(s);
      MG11_Base[] bases = new MG11_Base[3];
      for (int i = 0; i < 18; i++) {
        // Eighteen lamps, all hidden: the first three are the bases that Lit checks, and the rest
        // are plain sprites.
        Sprite lamp = i < 3 ? bases[i] = Child<MG11_Base>(lamps, "Lamp_on" + i) : Child<Sprite>(lamps, "Lamp_on" + i);
        lamp.Hide();
      }
      // The third base keeps its default MaxNumber.
      bases[0].MaxNumber = bases[1].MaxNumber = 22;
      for (int i = 1; i <= 46; i++) {
        MG11_Wire wire = Child<Sprite>(threads, "thread" + i).gameObject.AddComponent<MG11_Wire>();
        // Overrides the place Blank gave each wire with a grid of its own, 12 to a row: thread13
        // goes to (120, 330).
        wire.transform.localPosition = new Vector3(40 + i % 12 * 80, 260 + i / 12 * 70, 0);
        wire.firstBase = bases[0];
        wire.secondBase = bases[1];
      }
    }, "zone_apply_lamp");
    Play(Lamps);
    Hold("31_lamp");
    Click(Find("zone_apply_lamp"));
  }

  static bool[] Lit() {
    return new[] { Shown("Lamp_on0"), Shown("Lamp_on1"), Shown("Lamp_on2") };
  }

  void Switch() {
    Click(Find("swicher"));
  }

  [Fact]
  public void LampPuzzleLightsLampsWithExactlyTheirWires() {
    PlayLamps();
    Reload(Lamps);
    Assert.False(Shown("zone_apply_lamp"));
    // Switching on with 23 wires gives bases 0 and 1 one more than their 22, so only the third
    // lamp lights.
    for (int i = 1; i <= 23; i++) Click(Find("thread" + i));
    Switch();
    Assert.Equal(new[] { false, false, true }, Lit());
    Click(Find("swicher_on"));
    // Switching off, then clicking thread23 and thread22 again, leaves 21 wires; clicking thread22
    // once more makes exactly 22.
    Click(Find("thread23"));
    Click(Find("thread22"));
    Switch();
    Assert.Equal(new[] { false, false, true }, Lit());
    Click(Find("swicher_on"));
    Click(Find("thread22"));
    Switch();
    Assert.Equal(new[] { true, true, true }, Lit());
    Wait(2);
    // After the win and a 2 s wait, the game moves on to the house exit.
    Assert.Equal("24_house_exit", last);
    Assert.True(GameState.Has(Lamps + "_complete"));
  }

  [Fact]
  public void MinigameSkipWaitsOutItsCooldownAcrossVisits() {
    PlayLamps();
    GameElement skip = Zone("button_skip");
    Click(skip);
    // A skip clicked as the puzzle starts has done nothing even 40 s later.
    Wait(40);
    Assert.Equal(new[] { false, false, false }, Lit());
    Click(Find("portal_back"));
    Assert.Equal("24_house_exit", last);
    Wait(1);
    App.LoadLevel(Lamps);
    Wait(20);
    // The panel's skip, taken before leaving, is clicked again after 20 s back in the puzzle, and
    // now finishes it.
    Click(skip);
    Assert.Equal(new[] { true, true, true }, Lit());
    Wait(2);
    Assert.Equal("24_house_exit", last);
    Assert.True(GameState.Has(Lamps + "_complete"));
  }

  const string Barrel = "28_mg_barrel";

  // The balls sit in the board's cells: row r, column c at (60 c, -60 r), a cell as wide as the
  // block. They are put in.
  void PlayBarrel() {
    Level<MG28_Barrel>(Barrel, delegate(MG28_Barrel s) {
      Raise(s);
      Sprite board = Child<Sprite>(Child<Sprite>(s, "sp_Barrel"), "sp_Board");
      Child<Sprite>(board, "sp_Block");
      int[] cells = { 6, 1, 5, 4, 6, 6 };
      // cells holds (row, column) pairs: ball 1 goes to row 6, column 1 at (60, -360), ball 2 to
      // (240, -300), ball 3 to (360, -360).
      for (int i = 0; i < 3; i++) Child<Sprite>(board, "sp_Ball" + (i + 1)).transform.localPosition = new Vector3(60 * cells[2 * i + 1], -60 * cells[2 * i], 0);
    }, "zone_apply_balls");
    Play(Barrel);
    Hold("03_balls");
    // The zone clicked is the blank Fill gave the _zoneApplyBalls field, not the zone_apply_balls
    // child.
    Click(Find("_zoneApplyBalls"));
  }

  void Turn(string turns) {
    foreach (char turn in turns) {
      // 'L' clicks the up button and any other letter the down button, with 1.5 s left for each
      // turn.
      Click(Find(turn == 'L' ? "_upBtn" : "_downBtn"));
      Wait(1.5f);
    }
  }

  [Fact]
  public void BarrelTurnsLetAllBallsThroughTheHole() {
    PlayBarrel();
    Reload(Barrel);
    Assert.False(Shown("_zoneApplyBalls"));
    // Two balls go through together on the fourteenth turn.
    Turn("RRRRRRLRLLLLRLLLRRRL");
    Wait(3);
    Assert.Equal("28_attic", last);
    Assert.True(GameState.Has(Barrel + "_complete"));
  }

  [Fact]
  public void BarrelSkipDropsTheBallsLeft() {
    PlayBarrel();
    Turn("LRRR");
    Wait(60);
    Click(Zone("button_skip"));
    // After the skip, 12 s let the remaining balls drop before the level changes.
    Wait(12);
    Assert.Equal("28_attic", last);
    Assert.True(GameState.Has(Barrel + "_complete"));
  }

  const string Joints = "29_mg_joints";


  MG29_Joint Joint(Component root, string name, int winState) {
    MG29_Joint joint = Child<Sprite>(root, name).gameObject.AddComponent<MG29_Joint>();
    // m_winState is set through reflection, since the test cannot reach it directly.
    Set(joint, "m_winState", winState);
    return joint;
  }

  // Joint a turns right at state 1, joint b (turned by its bone) at state 2. Head and chain are put in.
  void PlayJoints() {
    Level<MG29_Joints>(Joints, delegate(MG29_Joints s) {
      Raise(s);
      Joint(s, "joint_a", 1);
      // The bone, 80 up on joint_b, is what turns that joint.
      Child<Sprite>(Joint(s, "joint_b", 2), "bone").gameObject.AddComponent<MG29_Bone>().transform.localPosition = new Vector3(0, 80, 0);
    });
    Play(Joints);
    // The flag is set before the head and the chain are applied.
    GameState.Set("29_sign_sawn", true);
    Hold("29_jewel");
    Click(Find("m_applyHead"));
    Hold("27_jewels_chain");
    Click(Find("m_applyChain"));
  }

  static float Angle(string joint) {
    // eulerAngles reports z in degrees from 0 to 360, so a win pose reads as 0.
    return Find(joint).localRotation.eulerAngles.z;
  }

  void ClickAndTurn(string name, int times) {
    for (int i = 0; i < times; i++) {
      Click(Find(name));
      // Waits 0.4 s after each click before the next one.
      Wait(0.4f);
    }
  }

  [Fact]
  public void JointsTurnToTheirWinPosesAndKeepThem() {
    PlayJoints();
    Assert.Equal(new[] { 30f, 60f }, new[] { Angle("joint_a"), Angle("joint_b") });
    ClickAndTurn("joint_a", 3);
    Reload(Joints);
    Assert.True(Shown("m_head"));
    // Joint a keeps its win pose across the reload, and joint b stays where it started.
    Assert.Equal(new[] { 0f, 60f }, new[] { Angle("joint_a"), Angle("joint_b") });
    ClickAndTurn("bone", 2);
    Assert.Equal(0f, Angle("joint_b"));
    Wait(2);
    Assert.Equal("29_cave_entrance", last);
    Assert.True(GameState.Has(Joints + "_complete"));
  }

  [Fact]
  public void JointsSkipTurnsEveryJointToItsWinPose() {
    PlayJoints();
    ClickAndTurn("joint_a", 2);
    Wait(60);
    Click(Zone("button_skip"));
    Wait(1);
    // The skip puts both joints at 0 in under a second.
    Assert.Equal(new[] { 0f, 0f }, new[] { Angle("joint_a"), Angle("joint_b") });
    Wait(1);
    Assert.Equal("29_cave_entrance", last);
  }

  // Clicks the rope so many times in each of so many one-second windows; gives the segments lit.
  int Pull(int seconds, int clicks) {
    for (int i = 0; i < seconds; i++) {
      for (int c = 0; c < clicks; c++) Click(Find("rope"));
      // Each Click takes four frames, so the step pads every window to 60 frames, one second at
      // 1/60: two clicks use 8 frames, then 52 more.
      Step(60 - 4 * clicks);
    }
    // Counts the indicator's visible sprites as the lit segments.
    return Find("m_indicator").GetComponent<MGPowerIndicator>().GetObjects<Sprite>().FindAll(s => s.visible).Count;
  }

  [Fact]
  public void PowerNeedsAClickEachSecondAndTwoFromSevenTenths() {
    Level<RopeGame>("rope_mg", null, "rope");
    Play("rope_mg");
    // The pulls build on one another in the same game: 16, then 22, then 29, then back down to 11.
    Assert.Equal(16, Pull(10, 1));
    Assert.Equal(22, Pull(8, 1));
    Assert.Equal(29, Pull(6, 2));
    // The second idle second on, it drains five times as fast.
    Assert.Equal(11, Pull(4, 0));
  }

  [Fact]
  public void WaterDropRipplesForThreeSeconds() {
    Start();
    FieldInfo mesh = typeof(PostEffectsSystem.WaterDrop).GetField("m_Mesh", BindingFlags.NonPublic | BindingFlags.Static);
    // A snapshot of the mesh before any drop.
    Vector3[] flat = (Vector3[])((Mesh)mesh.GetValue(null)).vertices.Clone();
    PostEffectsSystem.DropWater(new Vector3(512, 384, 0));
    Wait(2.9f);
    Assert.True(PostEffectsSystem.WaterDrop.Enabled);
    // At 2.9 s the effect is still on, with the vertices moved.
    Assert.NotEqual(flat, ((Mesh)mesh.GetValue(null)).vertices);
    Wait(0.2f);
    Assert.False(PostEffectsSystem.WaterDrop.Enabled);
  }

  [Fact]
  public void SubtitlesComeInIdOrderFromSrtTextAndXml() {
    MovieSubtitles subtitles = new MovieSubtitles();
    subtitles.Parse(Resources.Load("subtitles/intro") as TextAsset);
    MovieSubtitles.Subtitle first = subtitles.MoveNext(), second = subtitles.MoveNext();
    Assert.Equal(new object[] { 1, 1.25f, 3f, "Erste" }, new object[] { first.id, first.startTime, first.endTime, first.text });
    Assert.Equal(new object[] { 4f, 62.5f, "Zweite Zeile\nund mehr" }, new object[] { second.startTime, second.endTime, second.text });
    Assert.Null(subtitles.MoveNext());
    XmlDocument xml = new XmlDocument();
    xml.LoadXml("<s><Subtitle id='7' timeStart='5' timeEnd='8.5' text='Sieben'/><Subtitle id='3' timeStart='1' timeEnd='2' text='Drei'/></s>");
    CultureInfo culture = CultureInfo.CurrentCulture;
    // A German culture writes decimals with a comma, so reading 8.5 correctly shows the XML is
    // parsed independently of the culture.
    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
    // The culture is restored even if Parse throws, so later tests are not affected.
    try { subtitles.Parse(xml.DocumentElement); } finally { CultureInfo.CurrentCulture = culture; }
    // The XML lists id 7 before id 3, yet id 3 comes first.
    Assert.Equal("Drei", subtitles.MoveNext().text);
    Assert.Equal(8.5f, subtitles.MoveNext().endTime);
  }

  [Fact]
  public void SlideshowShowsOneSpriteAtATimeAndWraps() {
    Start();
    Transform root = new GameObject("slides").transform;
    Sprite[] slides = { Child<Sprite>(root, "a"), Child<Sprite>(root, "b"), Child<Sprite>(root, "c") };
    SpriteSlideshow show = new SpriteSlideshow(slides);
    Func<bool[]> shown = () => Array.ConvertAll(slides, s => s.visible);
    Assert.Equal(new[] { true, false, false }, shown());
    show.ShowPrevious();
    Wait(1.1f);
    // Going back from the first slide wraps to the last; the 1.1 s wait lets the change show.
    Assert.Equal(new[] { false, false, true }, shown());
    show.ShowNext();
    // Show(3) with three slides wraps to the first.
    show.Show(3);
    Wait(1.1f);
    Assert.Equal(new[] { true, false, false }, shown());
  }

  [Fact]
  public void GuideParserNumbersPagesAcrossChapters() {
    XmlDocument xml = new XmlDocument();
    xml.LoadXml("<g><chapter><h2>A</h2><page><img src='map.v2.png'/></page><page/></chapter>" +
                "<chapter><h2>B</h2><page><ul><li>eins</li><li>zwei</li></ul></page></chapter></g>");
    Dictionary<string, int> chapters = new Dictionary<string, int>();
    List<SGPageInfo> pages = new List<SGPageInfo>();
    SGXmlParser.Parse(xml.SelectNodes("g/chapter"), chapters, pages);
    // A chapter maps to the index of its first page: chapter A has two pages, so chapter B starts
    // at 2.
    Assert.Equal(new[] { 0, 2 }, new[] { chapters["A"], chapters["B"] });
    // Only the last extension is cut from the image's source.
    Assert.Equal("map.v2", pages[0].imageNames[0]);
    // An empty page gives empty text, and each list item becomes "•\t" plus its text plus a
    // newline.
    Assert.Equal(new[] { "", "", "•\teins\n•\tzwei\n" }, pages.ConvertAll(p => p.text));
  }
}

// A power minigame as a level would make one: a click on its rope counts.
public class RopeGame : ClickProgressMinigame {
  public override void Start() {
    base.Start();
    // The rope's click handler is added after the base Start has run.
    GetObject<ActiveZone>("rope").onMouseClick += RopeClick;
  }
}

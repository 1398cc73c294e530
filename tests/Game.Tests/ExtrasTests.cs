/*
 * Tests for the extras screens: the image and movie viewers, saving concept art, the music page
 * and its progress bar, the strategy guide, the journal, the tool-found screen and character
 * dialogs. Each test builds or opens a screen through the GameTest helpers, drives it with clicks,
 * taps, mouse moves and Wait on game time, and then checks names, visibility, opacity and audio
 * state. The constructor passes setup callbacks for the strategy guide and journal levels to
 * Level. These add the buttons and sprites, by the names the tests later look up with Find and
 * Tap. The Extras, Viewer and MusicPage helpers do the same for pages built inside single tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ExtrasTests : GameTest {
  public ExtrasTests() {
    // The chapters object gets a fixed position, so the chapter titles the guide tests click on
    // sit at known screen points.
    Level<StrategyGuideScreen>("strategy_guide", s => {
      Child<Button>(s.GetObject<ArrowsSwitcher>("m_arrowsSwitcher"), "left_button");
      Child<Button>(s.GetObject<ArrowsSwitcher>("m_arrowsSwitcher"), "right_button");
      s.GetObject<SGChapters>("m_chapters").pos = new Vector2(512, 600);
    });
    Level<JournalScreen>("journal_screen", s => {
      foreach (string b in new[] { "left_button", "right_button", "goals_button", "story_button", "exit_button" }) Child<Button>(s, b);
      Child<Sprite>(s, "bgpicture");
    });
  }

  void Show(string screen) {
    // Two frames are stepped after loading so the screen's start-up has run before the test looks
    // at it.
    App.LoadScreen(screen);
    Step(2);
  }

  // The extras level with the pages that `pages` puts under it, a tab for each.
  void Extras(Action<ExtrasScreen> pages) {
    Load<ExtrasScreen>("extras", s => {
      pages(s);
      // The pages are taken in the order GetObjects returns them, and m_tabs is built from that
      // same list. Tab i therefore belongs to page i; for example, a page named "music" gets a
      // button named "tab_music".
      List<ExtraPage> list = s.GetObjects<ExtraPage>();
      Set(s, "m_pages", list);
      Set(s, "m_tabs", list.ConvertAll(p => Child<Button>(s, "tab_" + p.name)));
    });
  }

  // A viewer's images under it, its buttons beside it.
  ExtraImageViewer Viewer(ExtraImageViewer v, params Texture[] textures) {
    Fill(v, v.transform.parent);
    // Each texture gets a child sprite named after it, so the sprites come in argument order.
    // ImageViewerPages relies on this when it reads opacities as a, b, c.
    foreach (Texture t in textures) Child<Sprite>(v, t.name).texture = t;
    return v;
  }

  static Texture2D Tex(string name) {
    // The size constructor gives the texture readable pixels; only the name matters to the tests.
    return new Texture2D(60, 60) { name = name };
  }

  [Fact]
  public void ImageViewerPagesWithTheButtonsOffAtTheEnds() {
    ExtraImageViewer v = null;
    Extras(s => v = Viewer(Child<ExtraImageViewer>(s, "viewer"), Tex("a"), Tex("b"), Tex("c")));
    Button left = Find<Button>("m_btnLeft"), right = Find<Button>("m_btnRight");
    Assert.False(left.enabled);
    Click(right);
    Click(right);
    // The third click comes after the second has already reached the last image, so it must change
    // nothing. The wait lets the switch settle before opacities are read, which is why only c's
    // sprite is at 1.
    Click(right);
    Wait(1.1f);
    Assert.Equal("c", v.CurrentImage.name);
    Assert.Equal(new[] { 0f, 0f, 1f }, v.GetObjects<Sprite>().ConvertAll(s => s.opacity));
    Assert.True(left.enabled);
    Assert.False(right.enabled);
    Click(left);
    Assert.Equal("b", v.CurrentImage.name);
    Assert.True(right.enabled);
  }

  [Fact]
  public void MovieViewerPlaysOnlyTheShownVideo() {
    ExtraImageViewer v = null;
    Extras(s => v = Viewer(Child<ExtraMovieViewer>(s, "viewer"), new MovieTexture { name = "a" }, new MovieTexture { name = "b" }));
    List<Sprite> movies = v.GetObjects<Sprite>();
    // Only the shown movie plays; after one step right, the first one stops and the second one
    // starts.
    Assert.Equal(new[] { true, false }, movies.ConvertAll(s => s.movie.isPlaying));
    Click(Find<Button>("m_btnRight"));
    Assert.Equal(new[] { false, true }, movies.ConvertAll(s => s.movie.isPlaying));
  }

  [Fact]
  public void ConceptArtSaveCopiesTheShownPictureToPictures() {
    string pictures = Path.Combine(home, "Pictures");
    Directory.CreateDirectory(pictures);
    Directory.CreateDirectory(Path.Combine(Application.dataPath, "concept"));
    // The file holds plain text, not an image, because the save only has to copy the bytes.
    // Comparing the text proves that the file named after the shown picture "b" was copied.
    File.WriteAllText(Path.Combine(Application.dataPath, "concept", "b.jpg"), "jpg b");
    Extras(s => {
      ExtraConceptArtPage p = Child<ExtraConceptArtPage>(s, "concept");
      Fill(p, p.transform);
      Viewer(p.GetObject<ExtraImageViewer>("m_viewer"), Tex("a"), Tex("b"));
    });
    Click(Find<Button>("m_btnRight"));
    Click(Find<Button>("m_btnSave"));
    Assert.Equal("jpg b", File.ReadAllText(Path.Combine(pictures, "b.jpg")));
    Assert.Equal("message_dialog", last);
    Assert.Contains("b.jpg", Text());
  }

  ExtraMusicPage MusicPage(ExtrasScreen s) {
    ExtraMusicPage p = Child<ExtraMusicPage>(s, "music");
    Fill(p, p.transform);
    // The tracks list is private, so it is filled by reflection. The three sprites sit 80 units
    // apart, at y 600, 520 and 440, and the mark starts at 600 on track 0. The later checks on the
    // mark's y at 520 and 440 point to tracks 1 and 2.
    List<Sprite> tracks = (List<Sprite>)typeof(ExtraMusicPage).GetField("m_imageTracks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p);
    for (int i = 0; i < 3; i++) {
      tracks.Add(Child<Sprite>(p, "track" + i));
      tracks[i].pos = new Vector2(500, 600 - 80 * i);
    }
    p.GetObject<Sprite>("m_mark").pos = new Vector2(600, 600);
    p.GetObject<Sprite>("m_volumeArrow").gameObject.AddComponent<Animator>();
    ExtraProgressBar bar = p.GetObject<ExtraProgressBar>("m_brogrssBar");
    Fill(bar, bar.transform);
    return p;
  }

  ExtraMusicPage Music() {
    ExtraMusicPage page = null;
    Extras(s => page = MusicPage(s));
    return page;
  }

  // The first page shows; a tab leaves it for its own page, whose pictures load from Resources.
  [Fact]
  public void ExtrasTabsSwitchPagesAndBackGoesToTheMainMenu() {
    ExtraImageViewer viewer = null;
    Extras(s => {
      MusicPage(s);
      viewer = Viewer(Child<ExtraImageViewer>(s, "viewer"));
      Set(viewer, "m_resourcesPath", "vexi_shared_res/tools");
      Set(viewer, "m_dynamicInitialized", true);
    });
    // The first tab page, music, shows, and the viewer stays inactive until its tab is tapped.
    Assert.Null(GameObject.Find("viewer"));
    Tap("tab_viewer");
    Assert.Null(GameObject.Find("music"));
    // The two expected images follow the ordinal order of their names: "dummy_item" sorts before
    // "dummy_item_icon".
    Assert.Equal("dummy_item", viewer.CurrentImage.name);
    Click(Find<Button>("m_btnRight"));
    Assert.Equal("dummy_item_icon", viewer.CurrentImage.name);
    Tap("tab_music");
    Assert.False(viewer.IsActive);
    Click(Find<Button>("m_btnNext"));
    // Next moves the mark from track 0 at y 600 to track 1 at y 520.
    Assert.Equal(520, Find<Sprite>("m_mark").pos.y);
    Tap("m_btnBack");
    Assert.Equal("main_menu", last);
  }

  [Fact]
  public void MusicPagePlaysAndStepsTheTracksWithinTheEndsRestartsAFullOneAndStops() {
    ExtraProgressBar bar = Music().GetObject<ExtraProgressBar>("m_brogrssBar");
    AudioSystem audio = App.instance.GetComponent<AudioSystem>();
    Assert.False(Find<Button>("m_btnStop").visible);
    Click(Find<Button>("m_btnPlay"));
    Click(Find<Button>("m_btnPrev"));
    Assert.Equal("music/mayak-killer_4", audio.currentMusic.name);
    Assert.True(Find<Button>("m_btnStop").visible);
    Click(Find<Button>("m_btnNext"));
    Assert.Equal("music/mayak_killer_2", audio.currentMusic.name);
    Assert.Equal(520, Find<Sprite>("m_mark").pos.y);
    Wait(0.6f);
    Assert.InRange(bar.Value, 0.1f, 0.6f);
    // Clicking the third track's sprite selects it directly, and the mark moves to 600 - 80 * 2 =
    // 440.
    Click(Find<Sprite>("track2"));
    AudioItem third = audio.currentMusic;
    Assert.Equal("music/mayak_killer_3", third.name);
    Assert.Equal(440, Find<Sprite>("m_mark").pos.y);
    Click(Find<Button>("m_btnNext"));
    // Next on the last track keeps the very same AudioItem, so the steps stop at the end.
    Assert.Same(third, audio.currentMusic);
    Wait(1.6f);
    // Under the Unity-style bool conversion a destroyed object counts as false, so this checks
    // that the finished item is gone. Its successor has the same track name and an early play
    // time, which shows the track started over.
    Assert.False(third);
    Assert.Equal("music/mayak_killer_3", audio.currentMusic.name);
    Assert.InRange(audio.currentMusic.time, 0.05f, 0.7f);
    Click(Find<Button>("m_btnStop"));
    Assert.False(audio.currentMusic.GetComponent<AudioSource>().isPlaying);
    // Stop both halts the source and resets the bar to zero.
    Assert.Equal(0, bar.Value);
  }

  [Fact]
  public void MusicVolumeKnobFollowsADragOnItsLeft() {
    Music();
    Wait(1);
    Sprite knob = Find<Sprite>("m_volumeArrow");
    Vector2 p = knob.globalPos;
    // The drag starts on the knob. A point up and to the left gives 0.75 at a 135 degree angle,
    // and a point to the right leaves the volume as it was. The last pressed move, down and to the
    // left, sets 0.25. After the release, moving to the left changes nothing.
    MoveTo(p);
    Press(0, true);
    MoveTo(p + new Vector2(-100, 100));
    Assert.Equal(0.75f, AudioSystem.MusicVolume, 3);
    Assert.Equal(135, knob.angle, 1);
    MoveTo(p + new Vector2(100, 0));
    Assert.Equal(0.75f, AudioSystem.MusicVolume, 3);
    MoveTo(p + new Vector2(-100, -100));
    Press(0, false);
    MoveTo(p + new Vector2(-100, 0));
    Assert.Equal(0.25f, AudioSystem.MusicVolume, 3);
  }

  [Fact]
  public void ProgressBarLightsOnlyWholeSegments() {
    ExtraProgressBar bar = Music().GetObject<ExtraProgressBar>("m_brogrssBar");
    Func<int> lit = () => bar.GetObjects<Sprite>().FindAll(s => s.opacity == 1).Count;
    bar.Value = 0.57f;
    // The bar has ten segments and lights only whole ones. 0.57 lights 5, 0.09 lights 0, and 2 is
    // held at all 10.
    Assert.Equal(5, lit());
    bar.Value = 2;
    Assert.Equal(10, lit());
    bar.Value = 0.09f;
    Assert.Equal(0, lit());
  }

  string Index() {
    TextMesh index = Find<TextMesh>("m_pageIndexText");
    // Null means the index text is hidden, which is the case while the chapter list is shown
    // instead of a page.
    return index.renderer.enabled ? index.text : null;
  }

  List<string> ShownPages() {
    // The texts of the visible page views, one string per page, with each list item written as a
    // bullet, a tab and a newline.
    List<SGPageView> pages = Find<StrategyGuideScreen>("strategy_guide").GetObjects<SGPageView>().FindAll(p => p.visible);
    return pages.ConvertAll(p => p.GetObject<TextMesh>("text").text);
  }

  [Fact]
  public void GuidePagesFromItsChaptersAndReopensAtTheClosedPageOrAtTheChapters() {
    Start();
    Show("strategy_guide");
    Assert.Null(Index());
    Click(Find<TextMesh>("Das Haus und die Brücke"));
    Assert.Equal("3", Index());
    Click(Find<Button>("right_button"));
    Wait(0.7f);
    Assert.Equal("4", Index());
    Assert.Equal(new[] { "•\tVervollständigen Sie den Taucheranzug.\n" }, ShownPages());
    Tap("m_btnHome");
    Assert.Null(Index());
    Assert.Empty(ShownPages());
    Click(Find<TextMesh>("Der Turm"));
    Tap("m_btnClose");
    Wait(0.6f);
    // The guide was closed on a page, so reopening goes back to that page, with the chapters
    // hidden.
    Show("strategy_guide");
    Assert.Equal("1", Index());
    Assert.False(Find<SGChapters>("m_chapters").visible);
    Tap("m_btnHome");
    Tap("m_btnClose");
    Wait(0.6f);
    // This time it was closed from the chapter list, so reopening shows the chapters and no page
    // index.
    Show("strategy_guide");
    Assert.Null(Index());
    Assert.True(Find<SGChapters>("m_chapters").visible);
  }

  [Fact]
  public void GuideFromAnExternalKitWrapsAroundItsPages() {
    Start();
    System.Xml.XmlDocument kit = new System.Xml.XmlDocument();
    kit.LoadXml("<Localization><strategy_guide><guide><chapter><h2>Eins</h2><page><img src='a.png'/><ul><li>A</li><li>B</li></ul></page></chapter>" +
      "<chapter><h2>Zwei</h2><page><ul><li>C</li></ul></page></chapter></guide></strategy_guide></Localization>");
    // The kit replaces the built-in guide: two chapters of one page each, so the built-in chapter
    // "Der Turm" is gone. Stepping right from page 2 wraps to page 1.
    Localization.Init(kit);
    Show("strategy_guide");
    Assert.Null(GameObject.Find("Der Turm"));
    Click(Find<TextMesh>("Zwei"));
    Assert.Equal("2", Index());
    Click(Find<Button>("right_button"));
    Wait(0.7f);
    Assert.Equal("1", Index());
    Assert.Equal(new[] { "•\tA\n•\tB\n" }, ShownPages());
  }

  Journal OpenJournal(params string[] pages) {
    // Plays level "x", adds the story pages in order and one goal, then opens the journal through
    // its zone.
    Play("x");
    Journal journal = Profiles.current.journal;
    foreach (string page in pages) journal.AddPage(page);
    journal.GoalsAdd("goals_page_22_0");
    Click(Zone("button_journal"));
    return journal;
  }

  static string Shown() {
    List<LocalizedText> texts = Find<JournalScreen>("journal_screen").GetObjects<LocalizedText>(true);
    // Names of the journal's LocalizedText objects joined by "|", so a single name means that
    // exactly one page is shown.
    return string.Join("|", texts.ConvertAll(t => t.name).ToArray());
  }

  [Fact]
  public void JournalOpensAtTheNewestPageAndPagesItsTabs() {
    OpenJournal("story_page_20", "story_page_22", "story_page_27");
    Button left = Find<Button>("left_button"), right = Find<Button>("right_button");
    Assert.Equal("story_page_27", Shown());
    Assert.StartsWith("Die Fackel brennt.", Find<TextMesh>("story_page_27").text);
    Assert.True(left.enabled);
    // The journal opens on the newest page, so only the left arrow works.
    Assert.False(right.enabled);
    Click(left);
    Assert.Equal("story_page_22", Shown());
    Assert.True(right.enabled);
    Tap("goals_button");
    Assert.Equal("goals_page_22_0", Shown());
    Assert.True(Find<Sprite>("bgpicture").visible);
    // The goals tab turns off both arrows and shows the background picture. The story tab then
    // returns to page 22, where the story was left.
    Assert.False(left.enabled || right.enabled);
    Tap("story_button");
    Assert.Equal("story_page_22", Shown());
    Assert.False(Find<Sprite>("bgpicture").visible);
    Tap("exit_button");
    Wait(0.6f);
    Assert.Null(GameObject.Find("journal_screen"));
  }

  [Fact]
  public void JournalReopenedStaysOnItsPageUntilNewsAndSwitchesTabs() {
    Journal journal = OpenJournal("story_page_20", "story_page_22");
    Tap("left_button");
    Tap("exit_button");
    Wait(0.6f);
    Click(Zone("button_journal"));
    // Reopening without new pages keeps the page that was left, page 20.
    Assert.Equal("story_page_20", Shown());
    Tap("goals_button");
    Tap("exit_button");
    Wait(0.6f);
    journal.AddPage("story_page_27");
    Click(Zone("button_journal"));
    // Although goals was the last tab, a page added since then makes the journal open on that new
    // story page.
    Assert.Equal("story_page_27", Shown());
  }

  [Fact]
  public void JournalWithoutPagesOpensOnGoalsAndKeepsThem() {
    OpenJournal();
    Assert.Equal("goals_page_22_0", Shown());
    Assert.True(Find<Sprite>("bgpicture").visible);
    Tap("story_button");
    // With no story pages, the story tab stays on the goals page.
    Assert.Equal("goals_page_22_0", Shown());
  }

  [Fact]
  public void ToolFoundShowsTheToolAndFliesItAwayOnClose() {
    Play("x");
    Tool key = Tools.Add("01_key");
    ToolFoundScreen closed = null;
    ToolFoundScreen.Show(key, s => closed = s);
    Step(2);
    Assert.Equal("Schlüssel", Find<TextMesh>("m_toolNameTitle").text);
    Sprite icon = Find<Sprite>("toolIcon");
    Assert.Same(key.image, icon.texture);
    Tap("m_closeButton");
    // The close callback receives the screen itself.
    Assert.Same(Find<ToolFoundScreen>("tool_found_screen"), closed);
    Wait(0.6f);
    // About 0.6 s after closing, the icon has moved to x 512 and z -5000. Another 0.5 s later, its
    // object is gone.
    Assert.Equal(new Vector3(512, 0, -5000), icon.transform.localPosition);
    Wait(0.5f);
    Assert.Null(GameObject.Find("toolIcon"));
  }

  [Fact]
  public void ToolFoundDelayIsUsedOnce() {
    Play("x");
    ToolFoundScreen.Show(Tools.Add("01_key"), null, 2);
    Wait(1.5f);
    Assert.DoesNotContain("tool_found_screen", levels);
    // The two-second delay holds the screen back at 1.5 s and lets it in by 2.1 s. A later Show
    // without a delay loads at once, so the delay does not carry over.
    Wait(0.6f);
    Assert.Contains("tool_found_screen", levels);
    levels.Clear();
    ToolFoundScreen.Show(Tools.Add("01_key"));
    Assert.Contains("tool_found_screen", levels);
  }

  CharacterDialog Talk(params object[] data) {
    Play("x");
    // The data alternates a background (null for none) with a dialog key, one pair per frame.
    CharacterDialog d = CharacterDialog.Create(new GameObject("scene").transform, data);
    d.Play();
    Step();
    return d;
  }

  static string Said(CharacterDialog d) {
    TextMesh text = d.GetObject<TextMesh>("text");
    // Null when the text renderer is off, which is the case after the dialog has finished.
    return text.renderer.enabled ? text.text : null;
  }

  [Fact]
  public void CharacterDialogShowsItsFramesInOrderThenFinishes() {
    CharacterDialog d = Talk(null, "keeper_hello", null, "keeper_bye", null, "keeper_end");
    d.frames[1].displayTime = 1;
    int finished = 0;
    d.onFinish = () => finished++;
    // Frame 0 has no display time of its own and is still shown after 2 s, so only a click moves
    // it on. Frame 1 has a 1 s time and moves on by itself. The two last clicks end the dialog
    // only once.
    Wait(2);
    Assert.Equal("Willkommen am Leuchtturm.", Said(d));
    Click(new Vector2(512, 384));
    Assert.Equal("#dialogs/keeper_bye", Said(d));
    Wait(1);
    Assert.Equal("#dialogs/keeper_end", Said(d));
    Click(new Vector2(512, 384));
    Click(new Vector2(512, 384));
    Assert.Equal(1, finished);
    Assert.Null(Said(d));
    Assert.False(d.GetObject<Sprite>("frame").visible);
  }

  [Fact]
  public void CharacterDialogClickOnATimedFrameAdvancesOnceAndSwapsBackgrounds() {
    Sprite a = Sprite.Create("a", null, null), b = Sprite.Create("b", null, null);
    a.Hide();
    b.Hide();
    CharacterDialog d = Talk(a, "keeper_hello", a, "keeper_bye", b, "keeper_end");
    d.frames[0].displayTime = 1;
    Assert.True(a.visible);
    Click(new Vector2(512, 384));
    // A click on a frame that also has a timer advances just once; by 1.5 s its timer has not
    // added a second step.
    Wait(1.5f);
    Assert.Equal("#dialogs/keeper_bye", Said(d));
    Click(new Vector2(512, 384));
    // Frame 2 swaps background a for b, and ending the dialog hides b.
    Assert.True(b.visible);
    Click(new Vector2(512, 384));
    Assert.False(b.visible);
  }
}

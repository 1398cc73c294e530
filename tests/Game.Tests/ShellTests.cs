/*
 * Test the game shell: start-up, the typed debug commands and the log lines they write, and mouse
 * picking, dragging and tracking. Further tests cover cursors, focus loss, screen mode,
 * screenshots, saving on quit and the screen stack. Commands go in through Type(), and their
 * replies are checked as the tail of the log. One test runs the built host as a separate process,
 * with its standard input and output redirected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class ShellTests : GameTest {
  [Fact]
  public void StartLoadsTextToolsAndTheLogo() {
    Start();
    // 110 tools are registered and the key's name is localized. No tool keeps a name starting with
    // #, and only the logo level has loaded.
    Assert.Equal("Schlüssel", Tools.Registered()["01_key"].localizedName);
    Assert.Equal(110, Tools.Registered().Count);
    Assert.DoesNotContain(Tools.Registered().Values, t => t.localizedName.StartsWith("#"));
    Assert.Equal(new[] { "PellaRaLogo" }, levels.ToArray());
  }

  // The host run from a copy of the build that lacks the plug-in: the hook is only logged.
  [Fact]
  public void StartRunsWithoutTheWindowEventsPlugIn() {
    string bin = AppContext.BaseDirectory, dir = Path.Combine(home, "bin");
    // Every file of the build is copied into bin under home, keeping subfolders, except files
    // whose names start with the plug-in's name.
    foreach (string file in Directory.GetFiles(bin, "*", SearchOption.AllDirectories)) {
      if (Path.GetFileName(file).StartsWith("U3DWindowEventsControl")) continue;
      string copy = Path.Combine(dir, Path.GetRelativePath(bin, file));
      Directory.CreateDirectory(Path.GetDirectoryName(copy));
      File.Copy(file, copy);
    }
    // Closing standard input after one command ends the host's input. Reading all output before
    // WaitForExit stops a full output pipe from blocking the exit.
    Process host = Process.Start(new ProcessStartInfo("dotnet", "Host.dll") { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true });
    host.StandardInput.WriteLine("addtool 01_key");
    host.StandardInput.Close();
    string output = host.StandardOutput.ReadToEnd();
    host.WaitForExit();
    // The output must show the logo loading and then the command's reply.
    Assert.Contains("loading level PellaRaLogo\nadding 01_key to inventory\n", output);
  }

  [Fact]
  public void WithoutSoundTheMessageComesBeforeTheLogo() {
    // With an App added to a new object and no Start(), the message dialog loads first; the logo
    // loads only after OK.
    new GameObject("app_root").AddComponent<App>();
    Step(2);
    Assert.Equal(new[] { "message_dialog" }, levels.ToArray());
    Assert.Equal("Keine Soundkarte gefunden. Das Spiel läuft ohne Ton.", Text());
    Tap("m_btnOk");
    Assert.Equal("PellaRaLogo", levels[1]);
  }

  [Fact]
  public void AddtoolAnswersForEachName() {
    Play("x");
    // With the puzzle block already owned, one addtool line answers for each of its three names in
    // order. A bare addtool then reports missing arguments. Only the key is added, and it gets its
    // inventory slot.
    Tools.Add("23_puzzle_block");
    Type("addtool 01_key 23_puzzle_block bogus");
    Type("addtool");
    Assert.EndsWith("adding 01_key to inventory\ntool 23_puzzle_block already found\ntool bogus does not exist\nnot enough arguments\n", log);
    Assert.Equal(5, Tools.Get("23_puzzle_block").piecesFound);
    Assert.NotNull(InventoryPanel.instance.transform.FindChild("slot_01_key"));
  }

  [Fact]
  public void SetstateTypesTheValueAndResetstatesClearsThem() {
    Start();
    // Values are typed from their text: true as bool, 1.5 as float, anything else as string. A
    // missing value is refused. The log tail begins inside the first reply. resetstates also
    // removes tools, so the key added before it is gone.
    Type("setstate a true");
    Type("setstate b 1.5");
    Type("setstate c open");
    Type("setstate d");
    Type("loggamestates");
    Assert.Equal(1.5f, GameState.Get("b"));
    Type("addtool 01_key");
    Type("resetstates");
    Type("loggamestates");
    Assert.EndsWith("a to True as bool\nsetting state b to 1.5 as float\nsetting state c to open as string\nnot enough arguments\n" +
      "a is True\nb is 1.5\nc is open\nadding 01_key to inventory\nresetting game states\n", log);
    Assert.False(Tools.Have("01_key"));
  }

  [Fact]
  public void LoadlevelFindsTheLevelByNumberPostfixAndIndex() {
    Start();
    // A number picks the level, and ho, mg, or zoom with an index picks a sub-level. The five good
    // lines load in order. The four bad ones report, in turn, a non-number, a negative number, an
    // unknown level and a non-number index.
    foreach (string line in new[] { "loadlevel 21", "loadlevel 28 zoom 2", "loadlevel 20 ho", "loadlevel 28 mg", "loadlevel 27 zoom 1", "loadlevel x", "loadlevel -1", "loadlevel 99", "loadlevel 28 zoom x" }) Type(line);
    Assert.Equal(new[] { "PellaRaLogo", "21_tower_upstairs", "28_zoom_notebook", "20_tower_downstairs_ho", "28_mg_barrel", "27_zoom_stones" }, levels.ToArray());
    Assert.EndsWith("first argument should be integer\nlevel num should be positive.\nlevel not found\nsub level index should be integer\n", log);
  }

  [Fact]
  public void WinOpeninventoryAndGettoolsActOnTheTopScreen() {
    Level<Scene_22_zoom_lock>("22_zoom_lock");
    Level<MinigameScene>("mg");
    Level<HiddenObjectScene>("ho");
    Start();
    // Before any screen exists, win reports an empty stack and gettools reports no active tools.
    // On the zoom scene, gettools adds a key, win refuses a screen that is neither a minigame nor
    // a hidden-object scene, and openinventory opens the panel. On the mg and ho levels, win sets
    // the level name plus _complete.
    Type("win");
    Type("gettools");
    Profiles.AddProfile("p", true);
    App.StartPlaying("22_zoom_lock");
    Step(2);
    Type("gettools");
    Type("win");
    Type("openinventory");
    Assert.True(InventoryPanel.instance.open);
    foreach (string level in new[] { "mg", "ho" }) {
      App.LoadLevel(level);
      Step(2);
      Type("win");
      Assert.Equal(true, GameState.Get(level + "_complete"));
    }
    Assert.EndsWith("Win command error: no screen in screen stack\nno active tools\nadding 26_key to inventory\n" +
      "Win command error: screen is neither minigame or hidden object scene\nopening inventory manually\ntrying to win mg mg\ntrying to win ho ho\n", log);
    Assert.True(Tools.Have("26_key"));
  }

  [Fact]
  public void HoverShowsTheZoneCursorAndClicksReachTheNearestObject() {
    Towers();
    Play("21_tower_upstairs");
    Vector2 window = Zone("zone_zoom_window").globalPos;
    // Hovering the window zone shows the zoom cursor at the pointer. Clicking opens the zoom,
    // whose close zone under the pointer shows the move-down cursor. A second click closes it, and
    // 0.5 s later hovering brings the zoom cursor back. At (1000, 700) the cursor is default; at
    // (1100, 700) the game cursor is hidden while the system cursor stays shown.
    MoveTo(window);
    Assert.Equal(Cursor.Type.Zoom, App.currentCursor);
    Assert.Equal(window, (Vector2)App.CurrentCursor.transform.position);
    Click(window);
    Assert.Equal("zone_close_zoom", App.objectUnderMouse.name);
    Assert.Equal(Cursor.Type.MoveDown, App.currentCursor);
    Click(window);
    Wait(0.5f);
    MoveTo(window);
    Assert.Equal(Cursor.Type.Zoom, App.currentCursor);
    MoveTo(new Vector2(1000, 700));
    Assert.Equal(Cursor.Type.Default, App.currentCursor);
    MoveTo(new Vector2(1100, 700));
    Assert.False(App.CurrentCursor.visible);
    Assert.True(UnityEngine.Screen.showCursor);
  }

  [Fact]
  public void PickingSkipsHiddenAndIgnoringObjectsAndKeepsClicksForTheTargets() {
    Load<Scene>("room", null, "back", "front");
    GameElement back = Zone("back"), front = Zone("front");
    // Front sits one unit nearer on z than back, at the same spot. The recorded string follows the
    // six clicks, and the - comes from front's leave handler.
    front.transform.position = back.transform.position - new Vector3(0, 0, 1);
    string seen = "";
    back.onMouseClick = r => seen += "b";
    front.onMouseClick = r => seen += "f";
    front.onMouseLeave = r => seen += "-";
    Click(back);
    front.ignoreMouse = true;
    Click(back);
    front.ignoreMouse = false;
    front.Hide();
    Click(back);
    front.Show();
    App.SetTargetResponder(back);
    Click(back);
    App.SetTargetResponders(new List<MouseResponder> { front, back });
    Click(back);
    // The screen is doubled to 2048 by 1536, and the last click uses twice back's position to name
    // the same spot.
    UnityEngine.Screen.width = 2048;
    UnityEngine.Screen.height = 1536;
    front.Hide();
    Click(new Vector2(2 * back.globalPos.x, 2 * back.globalPos.y));
    Assert.Equal("f-bbf-b", seen);
  }

  [Fact]
  public void DraggedItemIsDroppedPutBackOrAborted() {
    Load<Scene>("room", null, "item");
    GameElement item = Zone("item");
    Vector2 home = item.globalPos, away = new Vector2(500, 500);
    bool accept = false;
    int aborts = 0;
    // Mouse down starts a drag. Its first callback decides whether a drop is kept, and its second
    // counts aborts. While dragged, the item follows the pointer at z -450 with the hand cursor. A
    // refused drop puts it back home at z 0 with the default cursor.
    item.onMouseDown = r => App.DragItem(item, mp => accept, mp => aborts++);
    MoveTo(home);
    Press(0, true);
    MoveTo(away);
    Assert.Equal(away, item.globalPos);
    Assert.Equal(-450, item.z);
    Assert.Equal(Cursor.Type.Hand, App.currentCursor);
    Press(0, false);
    Assert.Equal(home, item.globalPos);
    Assert.Equal(0, item.z);
    Assert.Equal(Cursor.Type.Default, App.currentCursor);
    MoveTo(home);
    Press(0, true);
    MoveTo(away);
    // Pressing the right button mid-drag aborts it once and returns the item home.
    Press(1, true);
    Press(0, false);
    Press(1, false);
    Assert.Equal(home, item.globalPos);
    Assert.Equal(1, aborts);
    // With drops accepted, a click at home and a move carry the item, and a click away leaves it
    // there.
    accept = true;
    Click(home);
    MoveTo(away);
    Assert.Equal(away, item.globalPos);
    Click(away);
    Assert.Equal(away, item.globalPos);
  }

  [Fact]
  public void TrackedMouseGoesToTheTrackerOnlyAndTheOverrideWinsOverTheStack() {
    Load<Scene>("room", null, "zone");
    GameElement zone = Zone("zone");
    zone.cursor = Cursor.Type.Zoom;
    int entered = 0;
    zone.onMouseEnter = r => entered++;
    List<Vector2> track = new List<Vector2>();
    Vector2 end = Vector2.zero;
    // Tracking starts while the button is down. On release the end value holds the zone position,
    // not zero, and the last tracked point is the zone position. The zone gets no enter while
    // tracking. With the cursor overridden to None, the next move enters the zone once and hides
    // the system cursor. Clearing the override brings back the zone's zoom cursor.
    MoveTo(new Vector2(500, 500));
    Press(0, true);
    App.TrackMouse(track.Add, p => end = p);
    App.TrackMouse(p => end = Vector2.zero);
    MoveTo(zone.globalPos);
    Press(0, false);
    Assert.Equal(zone.globalPos, end);
    Assert.Equal(zone.globalPos, track[track.Count - 1]);
    Assert.Equal(0, entered);
    App.OverrideCursor(Cursor.Type.None);
    MoveTo(zone.globalPos + new Vector2(1, 1));
    Assert.Equal(1, entered);
    Assert.Equal(Cursor.Type.None, App.currentCursor);
    Assert.False(UnityEngine.Screen.showCursor);
    App.OverrideCursor();
    Assert.Equal(Cursor.Type.Zoom, App.currentCursor);
  }

  [Fact]
  public void LosingFocusPausesFreezesAndMutes() {
    Scene room = Load<Scene>("room");
    AudioSystem.PlayMusic("mayak_killer_2");
    AudioSource music = App.instance.gameObject.GetComponentsInChildren<AudioSource>()[0];
    // The level load is delayed 0.5 s. Focus loss shows the pause screen and mutes the music, and
    // 1 s of pause does not use up the delay. After focus returns, the room is top again at full
    // volume and the load comes 0.5 s later, so paused time is not counted.
    App.LoadLevel("later", 0.5f);
    Engine.SendMessageToAll("OnApplicationFocus", false);
    Wait(1);
    Assert.Same(PauseScreen.instance, top);
    Assert.DoesNotContain("later", levels);
    Assert.Equal(0, music.volume);
    Engine.SendMessageToAll("OnApplicationFocus", true);
    Step();
    Assert.Same(room, top);
    Assert.Equal(1, music.volume);
    Wait(0.5f);
    Assert.Equal("later", last);
  }

  [Fact]
  public void OnASmallScreenAWindowedProfileIsForcedToFullscreenAndWindowedModeRefused() {
    // A saved windowed profile meets a screen 700 high, and start forces full screen with a
    // message. After ShowFullscreenChangeForbidden and a mode toggle, only one more dialog loads,
    // with the refusal text. Full screen stays, the cursor is default over the dialog, and the
    // overridden hand cursor returns after OK.
    Profiles.AddProfile("p", true);
    Profiles.current.options.fullScreen = false;
    Profiles.Save();
    UnityEngine.Screen.height = 700;
    Start();
    Assert.True(UnityEngine.Screen.fullScreen);
    Assert.Equal("Die Bildschirmauflösung ist zu klein. Das Spiel läuft im Vollbildmodus.", Text());
    App.ShowFullscreenChangeForbidden();
    Tap("m_btnOk");
    App.OverrideCursor(Cursor.Type.Hand);
    App.FullscreenModeChanged();
    Step(2);
    Assert.True(UnityEngine.Screen.fullScreen);
    Assert.Equal(new[] { "PellaRaLogo", "message_dialog", "message_dialog" }, levels.ToArray());
    Assert.Equal("Bei dieser Bildschirmauflösung ist der Fenstermodus nicht möglich.", Text());
    Assert.Equal(Cursor.Type.Default, App.currentCursor);
    Tap("m_btnOk");
    Assert.Equal(Cursor.Type.Hand, App.currentCursor);
  }

  [Fact]
  public void F11WritesTheNextScreenshot() {
    string pictures = Path.Combine(home, "Pictures");
    Directory.CreateDirectory(pictures);
    // With screenshots 1 and 3 present, F11 writes number 4, one above the highest, rather than
    // filling 2.
    File.WriteAllText(Path.Combine(pictures, "lighthouse_screenshot1.png"), "");
    File.WriteAllText(Path.Combine(pictures, "lighthouse_screenshot3.png"), "");
    Start();
    Input.SetKey(KeyCode.F11, true);
    Step();
    Assert.True(File.Exists(Path.Combine(pictures, "lighthouse_screenshot4.png")));
  }

  [Fact]
  public void QuitSavesTheProfileWithTheToggledScreenModeAndTheNextStartResumesIt() {
    Play("x");
    // Toggling the mode goes windowed. After Restart the profile named player is current and still
    // windowed, with its state and tool.
    Type("addtool 01_key");
    Type("setstate door open");
    App.FullscreenModeChanged();
    Assert.False(UnityEngine.Screen.fullScreen);
    Restart();
    Assert.Equal("player", Profiles.current.name);
    Assert.False(UnityEngine.Screen.fullScreen);
    Assert.Equal("open", GameState.Get("door"));
    Assert.True(Tools.Have("01_key"));
  }

  [Fact]
  public void PushedScreenFreezesTheOneBelowAndPopUndoesIt() {
    Scene room = Load<Scene>("room", null, "zone");
    int clicks = 0;
    Zone("zone").onMouseClick = r => clicks++;
    // The pushed dialog sits at z -1000 and is still fading in after two steps. Clicks do not
    // reach the zone under it. After OK the room is top at once while the dialog fades out. The
    // dialog is destroyed 0.5 s later, and the zone takes clicks again.
    MessageDialog.DoShow("message_dialog", "hallo");
    Step(2);
    MessageDialog dialog = (MessageDialog)top;
    Assert.Equal(-1000, dialog.transform.position.z);
    Assert.InRange(dialog.opacity, 0.01f, 0.2f);
    Click(Zone("zone"));
    Assert.Equal(0, clicks);
    Click(dialog.m_btnOk);
    Assert.Same(room, top);
    Assert.InRange(dialog.opacity, 0.6f, 0.99f);
    Wait(0.5f);
    Assert.False(dialog);
    Click(Zone("zone"));
    Assert.Equal(1, clicks);
  }
}

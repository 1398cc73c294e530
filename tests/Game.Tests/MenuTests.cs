/*
 * Drive the menu screens, dialogs, credits and bonus menu through simulated taps, waits and typed
 * text. Each test asserts which levels load, what text shows, and what reaches the profiles, game
 * state and files. Most tests build a started main menu with Menu(), which sets up the levels the
 * tests need before Start() and then loads the menu. Tests that need further levels set them up
 * before calling it. After each step, the loaded-level list, the last level and the top screen
 * show where control went.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest {
  // The main menu over a started game, its buttons taking clicks; `profile` is the current player.
  void Menu(string profile = "Anna") {
    // The chain sprite gets 4 frames at 12 per second, so playing it through to frame 3 takes
    // about a third of a second.
    Level<MainMenuScreen>("main_menu", delegate(MainMenuScreen m) {
      Sprite chain = m.GetObject<Sprite>("m_chain_anim");
      chain.colsCount = 4;
      chain.framesCount = 4;
      chain.FPS = 12;
    });
    Level<YesNoDialog>("yesno_dialog");
    Level<NewProfileDialog>("newProfile");
    Level<ModeSelect>("modeselect", delegate(ModeSelect s) {
      // Each mode box gets a child named check, and the first-play test reads that child's
      // visibility.
      Child<GameElement>(s.m_CasualCheck, "check");
      Child<GameElement>(s.m_AdvancedCheck, "check");
    });
    Start();
    // With null no profile exists, so the menu goes on to the new-profile dialog, as the
    // no-profile and corrupt-profile tests expect.
    if (profile != null) Profiles.AddProfile(profile, true);
    App.LoadLevel("main_menu");
    // Callers tap buttons as soon as this returns, 0.6 s after the menu level was loaded.
    Wait(0.6f);
  }

  [Fact]
  public void LogoMovesOnOnceAfterItsTimeOrAClick() {
    Level<LogoScreen>("PellaRaLogo", delegate(LogoScreen s) {
      // With a 1 s duration, the menu is not loaded at 0.9 s and is the last level at 1.1 s.
      Set(s, "m_duration", 1f);
      Set(s, "m_nextLevel", "main_menu");
    });
    Start();
    Wait(0.9f);
    Assert.DoesNotContain("main_menu", levels);
    Wait(0.2f);
    Assert.Equal("main_menu", last);
    // Reloading the logo and tapping it loads the menu once more. After a further 1 s the menu has
    // loaded exactly 2 times in all, so after the click the timer does not load it again.
    App.LoadScreen("PellaRaLogo");
    Step();
    Tap("m_logo");
    Wait(1);
    Assert.Equal(2, levels.FindAll(l => l == "main_menu").Count);
  }

  [Fact]
  public void ResellerLogoShowsThePublisherLogo() {
    Directory.CreateDirectory(Application.dataPath);
    // A short byte sequence is written as the publisher logo in the data folder. The background
    // sprite's texture must then report a 300 by 200 size.
    File.WriteAllBytes(Path.Combine(Application.dataPath, "publisher_logo.jpg"),
      new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 1, 44, 0, 0, 0, 200, 8, 6 });
    Load<ResellerLogoScreen>("reseller_logo", delegate(ResellerLogoScreen s) { Child<Sprite>(s, "background"); });
    Texture logo = Part<Sprite>("background").texture;
    Assert.Equal(300, logo.width);
    Assert.Equal(200, logo.height);
  }

  [Fact]
  public void MenuPlayFirstTimeAsksTheModeWithItsBoxesOppositeThenPlays() {
    Menu();
    Tap("m_playButton");
    Assert.Equal("modeselect", last);
    ModeSelect s = (ModeSelect)top;
    // result follows the advanced box: 0 while it is off, 1 once it is on. So the last tap before
    // OK stores game type 1 in the profile and the intro level loads.
    Assert.Equal(0, s.result);
    Tap("m_CasualCheck");
    Assert.True(s.m_AdvancedCheck.Value);
    Assert.Equal(1, s.result);
    Tap("m_AdvancedCheck");
    Assert.True(s.m_CasualCheck.Value);
    Assert.False(s.m_AdvancedCheck.Value);
    Assert.Equal(0, s.result);
    Assert.False(s.m_AdvancedCheck.GetObject<GameElement>("check").visible);
    Tap("m_AdvancedCheck");
    Tap("m_OkButton");
    Assert.Equal(1, Profiles.current.options.gameType);
    Assert.Equal("00_intro", last);
  }

  [Fact]
  public void MenuPlayAfterTheGameAsksToStartAgain() {
    Menu();
    // A finished game with the bonus unlocked and a last level on record makes Play ask before
    // starting over. Cancel changes nothing; on the second ask, OK clears the completion flag and
    // the last level before the mode dialog opens.
    GameState.Set("STANDART_GAME_HAS_COMPLETE", true);
    GameState.Set("EXTRA_BUTTON_HAS_UNLOCKED", true);
    Profiles.current.options.gameType = 0;
    Profiles.current.lastLevel = "21_tower_upstairs";
    Tap("m_playButton");
    Assert.Equal(Localization.GetString("want_play_again", "common"), Text());
    Tap("m_btnCancel");
    Tap("m_playButton");
    Assert.Equal("yesno_dialog", last);
    Tap("m_btnOk");
    Assert.False(GameState.Has("STANDART_GAME_HAS_COMPLETE"));
    Assert.Equal("", Profiles.current.lastLevel);
    Assert.Equal("modeselect", last);
  }

  [Fact]
  public void MenuExitAsksThenQuits() {
    Menu();
    Tap("m_exitButton");
    Tap("m_btnCancel");
    Assert.False(Application.quitRequested);
    Tap("m_exitButton");
    Assert.Equal("Möchten Sie das Spiel wirklich beenden?", Text());
    Tap("m_btnOk");
    Assert.True(Application.quitRequested);
  }

  [Fact]
  public void MenuButtonsOpenTheirScreensAndShowTheName() {
    Menu();
    Assert.Equal("Anna", Part<TextMesh>("m_playerName").text);
    // Each tapped button pushes its screen, and UnFreeze is called on the top screen before the
    // next tap. The extras button comes last, so the last four loaded levels read in tap order.
    foreach (string b in new[] { "m_optionsButton", "m_btnProfile", "m_creditsButton" }) {
      Tap(b);
      top.UnFreeze();
    }
    Tap("m_extrasButton");
    Assert.Equal(new[] { "options", "profiles", "main_menu_credits", "extras" }, levels.GetRange(levels.Count - 4, 4).ToArray());
  }

  [Fact]
  public void MenuWithoutProfileAsksForANameAndAnEmptyOneCreatesNone() {
    Menu(null);
    Assert.Equal("newProfile", last);
    // An empty name leaves no current profile. The backspace in the second text removes the
    // doubled letter, so the profile made current, shown and saved has the four-letter name.
    Type("");
    Assert.Null(Profiles.current);
    Type("Bertt\b");
    Step(2);
    Assert.Equal("Bert", Profiles.current.name);
    Assert.IsType<MainMenuScreen>(top);
    Assert.Equal("Bert", Part<TextMesh>("m_playerName").text);
    Assert.True(File.Exists(Path.Combine(Profiles.GetSavePath(), "Bert.profile")));
  }

  [Fact]
  public void ProfilesChooseAddAndDeleteDownToNone() {
    // The list apart from the buttons.
    Level<ProfilesScreen>("profiles", s => s.GetObject<Transform>("m_list").localPosition = new Vector3(500, 600, 0));
    Menu();
    // A second profile is saved without becoming current. Choosing it in the list changes the name
    // on the menu, and the menu reloaded after Restart still shows it, so the choice is stored.
    Profiles.AddProfile("Bert", false);
    Profiles.Save();
    Tap("m_btnProfile");
    Click(Find<TextMesh>("Bert"));
    Wait(0.6f);
    Assert.Equal("Bert", Part<TextMesh>("m_playerName").text);
    Restart();
    App.LoadLevel("main_menu");
    Wait(0.6f);
    Assert.Equal("Bert", Part<TextMesh>("m_playerName").text);
    Tap("m_btnProfile");
    // A new profile becomes current and listed. Each delete removes the current profile, first
    // falling back to the profile Menu() made. After the third delete no profile is left, the name
    // is blank, and the new-profile dialog follows 0.6 s later.
    Tap("m_btnNew");
    Type("Cleo");
    Step(2);
    Assert.NotNull(Find<TextMesh>("Cleo"));
    Tap("m_btnDelete");
    Assert.False(File.Exists(Path.Combine(Profiles.GetSavePath(), "Cleo.profile")));
    Assert.Equal("Anna", Profiles.current.name);
    Tap("m_btnDelete");
    Tap("m_btnDelete");
    Assert.Equal("", Find<TextMesh>("m_playerName").text);
    Wait(0.6f);
    Assert.Equal("newProfile", last);
    Assert.Empty(Directory.GetFiles(Profiles.GetSavePath(), "*.profile"));
  }

  [Fact]
  public void MenuReportsCorruptProfilesOneAfterAnother() {
    Directory.CreateDirectory(Profiles.GetSavePath());
    // Both profile files hold text that cannot load. Each gets its own message, a before b, and
    // the second shows only after the first OK. Once both are dismissed, the corrupt list is empty
    // and the new-profile dialog opens.
    foreach (string n in new[] { "a", "b" }) File.WriteAllText(Path.Combine(Profiles.GetSavePath(), n + ".profile"), "<x");
    Menu(null);
    Assert.Equal("\"a\" ist beschädigt und konnte nicht geladen werden.", Text());
    Tap("m_btnOk");
    Assert.StartsWith("\"b\"", Text());
    Tap("m_btnOk");
    Wait(0.6f);
    Assert.Equal("newProfile", last);
    Assert.Empty(Profiles.corruptProfiles);
  }

  [Fact]
  public void MenuUnlocksTheChainOnceAfterTheGame() {
    Menu();
    // With the game complete, the reloaded menu shows the unlock message after 1.1 s at text size
    // 9. After OK the chain plays to frame 3, the last of the 4 set in Menu(), and stops taking
    // the mouse.
    GameState.Set("STANDART_GAME_HAS_COMPLETE", true);
    App.LoadLevel("main_menu");
    Wait(1.1f);
    Assert.Equal("Sie haben das Spiel beendet! Das Bonusmenü ist jetzt freigeschaltet.", Text());
    Assert.Equal(9, Part<TextMesh>("m_textMesh").characterSize);
    Tap("m_btnOk");
    Wait(1.5f);
    Sprite chain = Part<Sprite>("m_chain_anim");
    Assert.Equal(3, chain.frame);
    Assert.True(chain.ignoreMouse);
    // A second reload shows no message, so the menu stays the last level, and the chain is already
    // at frame 3.
    App.LoadLevel("main_menu");
    Wait(1.1f);
    Assert.Equal("main_menu", last);
    Assert.Equal(3, Part<Sprite>("m_chain_anim").frame);
  }

  [Fact]
  public void MessageDialogCallsBackBeforeItCloses() {
    Start();
    bool open = false;
    // The callback records whether the dialog is still the top screen when it runs. It is, so the
    // call comes before the close, and no screen is left afterwards. The last argument sets the
    // text size of 12.
    MessageDialog.DoShow("message_dialog", "Hallo", d => open = top == d, 12);
    Step();
    Assert.Equal("Hallo", Text());
    Assert.Equal(12, Part<TextMesh>("m_textMesh").characterSize);
    Tap("m_btnOk");
    Assert.True(open);
    Assert.Null(top);
  }

  // The credits table under the scrolled area, top to bottom with yellow titles, rising and starting over.
  void CreditsScroll() {
    Wait(0.5f);
    Transform area = top.transform.FindChild("ScrolledArea");
    // Starting from the largest float, each entry must sit lower than the one before, and only
    // keys ending in title are yellow.
    float y = float.MaxValue;
    foreach (string k in new[] { "design_title", "design", "music_title", "music", "thanks_title", "thanks" }) {
      Transform t = area.FindChild(k);
      Assert.True(t.position.y < y);
      y = t.position.y;
      Assert.Equal(k.EndsWith("title"), t.renderer.material.color.Equals(Color.yellow));
    }
    Assert.Equal("Das Musikteam", area.FindChild("music").GetComponent<TextMesh>().text);
    // The area rises on each step, so a drop in its y marks the start over. The 600-step cap ends
    // the loop, with a failed assert if the area never wraps.
    float prev = area.position.y;
    bool wrapped = false;
    for (int i = 0; i < 600 && !wrapped; i++) {
      Step();
      wrapped = area.position.y < prev;
      prev = area.position.y;
    }
    Assert.True(wrapped);
  }

  [Fact]
  public void MainMenuCreditsScrollAndClose() {
    Level<MainMenuCredits>("main_menu_credits", delegate(MainMenuCredits c) {
      c.ScrollSpeed = 600;
      c.Size = new Vector2(1024, 768);
      c.MainFont = new Font();
      // In front of the sprite showing the rendered credits.
      c.ButtonOk.transform.localPosition += new Vector3(0, 0, -200);
    });
    Menu();
    Tap("m_creditsButton");
    CreditsScroll();
    // OK returns to the menu screen as the top screen. The credits level below instead closes by
    // loading the menu level.
    Tap("ButtonOk");
    Assert.IsType<MainMenuScreen>(top);
  }

  [Fact]
  public void CreditsScrollAndCloseToTheMenu() {
    Load<Credits>("credits", delegate(Credits c) {
      Set(c, "ScrollSpeed", 600f);
      Set(c, "MainFont", new Font());
    });
    CreditsScroll();
    Tap("m_btnClose");
    Assert.Equal("main_menu", last);
  }

  [Fact]
  public void BonusMenuLinksOpenTheirPages() {
    // The links file maps keys to addresses, one per line, and the second line has spaces around
    // the equals sign. Both lines must be read, the FORUM entry shows the text Forum, and the
    // addresses open in click order rather than file order.
    File.WriteAllText(Path.Combine(home, "links.txt"), "STRATEGY_GUIDE=http://guide\nFORUM = http://forum\n");
    Load<BonusMenu>("bonus_menu");
    TextMesh forum = Find<TextMesh>("FORUM");
    Assert.Equal("Forum", forum.text);
    Click(forum);
    Click(Find<Transform>("STRATEGY_GUIDE"));
    Assert.Equal(new[] { "http://forum", "http://guide" }, Application.openedURLs.ToArray());
  }

  [Fact]
  public void BonusMenuWithoutLinksSaysSo() {
    // Without the links file, the bonus menu shows the missing-file message.
    Load<BonusMenu>("bonus_menu");
    Assert.Equal("can't find file 'links.txt'", Text());
  }
}

/// <summary>
/// The in-game menu, loaded over the game as the screen "ingame_menu"; its buttons are the
/// level's own: "button_continue" closes it, "button_main_menu" leaves for the main menu, whose
/// Play resumes the level the profile keeps.
/// </summary>
public class IngameMenuScreen : Screen {
  public static void DoShow() {
    App.LoadScreen("ingame_menu");
  }

  public override void Start() {
    base.Start();
    GetObject<GameElement>("button_continue").onMouseClick += (b) => { App.screenStack.Pop(this); };
    GetObject<GameElement>("button_main_menu").onMouseClick += (b) => { App.LoadLevel("main_menu"); };
  }
}

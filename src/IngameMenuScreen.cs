/// <summary>
/// The in-game menu, loaded over the game as the screen "ingame_menu"; its buttons are the
/// level's own.
/// </summary>
public class IngameMenuScreen : Screen {
  public static void DoShow() {
    App.LoadScreen("ingame_menu");
  }
}

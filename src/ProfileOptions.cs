/// <summary>
/// A player's settings: screen mode and the game mode (-1 until chosen, 0 casual, 1 advanced).
/// </summary>
public class ProfileOptions {
  public bool fullScreen = true;
  public int gameType = -1;
}

/// <summary>
/// Loaded over everything while the game window has lost the focus; App pops it through
/// instance when the focus comes back.
/// </summary>
public class PauseScreen : Screen {
  static PauseScreen s_instance;

  public static PauseScreen instance {
    get { return s_instance; }
  }

  public override void Awake() {
    base.Awake();
    s_instance = this;
  }

  void OnDestroy() {
    if (s_instance == this) s_instance = null;
  }
}

/// <summary>
/// The tutorial's current window: while one is shown, clicks go to it only.
/// </summary>
public static class Tutorial {
  static TutorialWindow s_current;

  /// <summary>
  /// Lets clicks reach every object again.
  /// </summary>
  public static void ClearActiveResponders() {
    App.SetTargetResponder(null);
  }

  public static void SetCurrent(TutorialWindow window) {
    if (s_current != null && s_current != window) s_current.Close();
    s_current = window;
    App.SetTargetResponder(window);
  }

  /// <summary>
  /// The journal's lesson has been given: the journal no longer shows it on opening.
  /// </summary>
  public static void Journal() {
    GameState.Remove("tutorial_diary_load");
  }

  // Called by the window when the player dismisses it.
  internal static void Closed(TutorialWindow window) {
    if (s_current != window) return;
    s_current = null;
    ClearActiveResponders();
  }
}

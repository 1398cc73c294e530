using UnityEngine;

/// <summary>
/// The in-game bar with the hint, journal and menu buttons (children "button_hint",
/// "button_journal", "button_menu"). The hint shows the current scene's hint candidate with the
/// child "hint_marker" and then recharges for m_hintRecharge seconds; the time left is kept in
/// GameState "hint_cooldown". Shown and hidden "dynamically" it slides in from below the screen.
/// </summary>
public class IngamePanel : GenericPanel<IngamePanel> {
  [SerializeField]
  float m_hintRecharge = 60;
  [SerializeField]
  float m_slideDistance = 150;

  const float SLIDE_TIME = 0.5f;
  const float MARKER_TIME = 2;

  public float hintCooldown;

  GameElement m_hintMarker;
  Vector3 m_restPos;
  // Where the panel is heading (shown or hidden) and how far in it is, 0 (out) to 1 (in).
  bool m_slideIn = true;
  float m_slide = 1;

  void Start() {
    m_restPos = transform.localPosition;
    GameState.SetIfNot("hint_cooldown", 0f);
    hintCooldown = (float)GameState.Get("hint_cooldown");

    m_hintMarker = GetObject<GameElement>("hint_marker");
    m_hintMarker.Hide();

    GetObject<GameElement>("button_hint").onMouseClick += (b) => { ShowHint(); };
    GetObject<GameElement>("button_journal").onMouseClick += (b) => { App.LoadScreen("journal_screen"); };
    GetObject<GameElement>("button_menu").onMouseClick += (b) => { IngameMenuScreen.DoShow(); };
  }

  public static void ShowDynamically() {
    if (instance == null) return;
    // Brings it back from MovieFadeOut too, whose pending hide FadeIn cancels.
    if (!visible || instance.opacity < 1) instance.FadeIn(1);
    instance.m_slideIn = true;
  }

  /// <summary>
  /// Returns false when the panel was not shown (or is already leaving).
  /// </summary>
  public static bool HideDynamically() {
    if (instance == null || !visible || !instance.m_slideIn) return false;
    instance.m_slideIn = false;
    return true;
  }

  /// <summary>
  /// Fades the panel out where it stands instead of sliding it, as a movie takes the screen.
  /// </summary>
  public static void MovieFadeOut() {
    if (instance == null) return;
    instance.m_slideIn = false;
    instance.m_slide = 0;
    instance.FadeOutAndHide();
  }

  public override void DoUpdate(float timeDelta) {
    base.DoUpdate(timeDelta);

    if (hintCooldown > 0) {
      hintCooldown = Mathf.Max(0, hintCooldown - timeDelta);
      GameState.Set("hint_cooldown", hintCooldown);
    }

    float slide = Mathf.Clamp01(m_slide + (m_slideIn ? timeDelta : -timeDelta) / SLIDE_TIME);
    if (slide != m_slide) {
      m_slide = slide;
      transform.localPosition = m_restPos - new Vector3(0, (1 - m_slide) * m_slideDistance, 0);
      if (m_slide == 0) Hide();
    }
  }

  void ShowHint() {
    // Between two levels there is no scene to hint at.
    if (hintCooldown > 0 || Scene.CurrentScene == null) return;
    Vector2? candidate = Scene.CurrentScene.HintCandidate();
    if (candidate == null) return;

    m_hintMarker.globalPos = candidate.Value;
    m_hintMarker.FadeIn(1);
    AddTimer(MARKER_TIME, (t) => { m_hintMarker.FadeOutAndHide(); });
    hintCooldown = m_hintRecharge;
    GameState.Set("hint_cooldown", hintCooldown);
  }
}

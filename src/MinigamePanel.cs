using UnityEngine;

/// <summary>
/// The bar shown during a minigame. Its child button "button_skip" is enabled once skipCooldown
/// has run down to zero and then skips the minigame on top of the screen stack.
/// </summary>
public class MinigamePanel : GenericPanel<MinigamePanel> {
  public static float skipCooldown;

  Button m_skipButton;

  void Start() {
    m_skipButton = GetObject<Button>("button_skip");
    m_skipButton.onMouseClick += (b) => { Skip(); };
  }

  public override void DoUpdate(float timeDelta) {
    base.DoUpdate(timeDelta);
    skipCooldown = Mathf.Max(0, skipCooldown - timeDelta);
    m_skipButton.enabled = skipCooldown <= 0;
  }

  // The disabled button raises no click, so this runs only once the cooldown is over.
  void Skip() {
    MinigameScene minigame = App.screenStack.Top() as MinigameScene;
    if (minigame != null) minigame.OnSkip();
  }
}

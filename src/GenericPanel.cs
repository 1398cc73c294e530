/// <summary>
/// A panel is the root of its own additive level and exists once: its static Show, Hide and
/// visible act on that instance, and do nothing (or say false) while it is not loaded.
/// </summary>
public class GenericPanel<T> : GameElement where T : GenericPanel<T> {
  static T s_instance;

  public static T instance {
    get { return s_instance; }
  }

  // The statics hide GameElement's instance members of the same name; the cast reaches those.
  public new static void Show() {
    if (s_instance != null) ((GameElement)s_instance).Show();
  }

  public new static void Hide() {
    if (s_instance != null) ((GameElement)s_instance).Hide();
  }

  public new static bool visible {
    get { return s_instance != null && ((GameElement)s_instance).visible; }
  }

  public override void Awake() {
    base.Awake();
    s_instance = (T)this;
  }

  protected virtual void OnDestroy() {
    if (s_instance == this) s_instance = null;
  }
}

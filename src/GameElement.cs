using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A visible, clickable thing of a screen: visibility, opacity and placement over its transform,
/// its renderers and colliders (its own and its children's), the cursor shown while hovered and
/// the sounds of hover and click.
/// </summary>
public class GameElement : MouseResponder {
  // Length of FadeIn / FadeOut, in seconds.
  protected const float FadeTime = 1f;

  // The element whose cursor is on App's cursor stack. Kept by reference even after it is
  // destroyed, so the next element entered pops it and the stack stays balanced.
  private static GameElement s_cursorOwner;
  private static Cursor.Type? s_pushedCursor;

  public string MouseEnterSound = string.Empty;
  public string MouseClickSound = string.Empty;

  private bool m_visible = true;
  private float m_opacity = 1;
  private Cursor.Type m_cursor = Cursor.Type.Default;
  private Dictionary<string, object> m_userInfo;
  private Timer m_hideTimer;

  public GameElement(): base() {}

  /// <summary>
  /// An element starts as its renderer is set up: hidden if it is disabled, with the alpha of its
  /// material as opacity.
  /// </summary>
  public virtual void Awake() {
    Renderer r = renderer;
    Material m = r == null ? null : MaterialOf(r);
    m_visible = r == null || r.enabled;
    m_opacity = m == null ? 1 : m.color.a;
  }

  #region Visibility

  public bool visible {
    get { return m_visible; }
    set {
      if(value) { Show(); } else { Hide(); }
    }
  }

  public void Show() {
    m_visible = true;
    ApplyVisibility();
  }

  public void Hide() {
    m_visible = false;
    ApplyVisibility();
  }

  /// <summary>
  /// A child element hidden on its own stays hidden when its parent is shown.
  /// </summary>
  private void ApplyVisibility() {
    foreach(Transform t in gameObject.GetComponentsInChildren<Transform>()) {
      bool shown = m_visible && !HiddenBelow(t);
      Renderer r = t.GetComponent<Renderer>();
      if(r != null) { r.enabled = shown; }
      Collider c = t.GetComponent<Collider>();
      if(c != null) { c.enabled = shown; }
    }
  }

  private bool HiddenBelow(Transform t) {
    for(; t != transform; t = t.parent) {
      GameElement element = t.GetComponent<GameElement>();
      if(element != null && !element.m_visible) { return true; }
    }
    return false;
  }

  /// <summary>
  /// Its own opacity. What is drawn is the product of the opacities of the elements from a
  /// renderer up to the root, so an element faded inside a fading screen keeps its own value.
  /// </summary>
  public float opacity {
    get { return m_opacity; }
    set {
      m_opacity = value;
      foreach(Renderer r in gameObject.GetComponentsInChildren<Renderer>()) {
        Material m = MaterialOf(r);
        if(m != null) {
          Color c = m.color;
          c.a = InheritedOpacity(r.transform);
          m.color = c;
        }
      }
    }
  }

  private static float InheritedOpacity(Transform t) {
    float a = 1;
    for(; t != null; t = t.parent) {
      GameElement element = t.GetComponent<GameElement>();
      if(element != null) { a *= element.m_opacity; }
    }
    return a;
  }

  // Texts share their font's material, so they get a material of their own.
  private static Material MaterialOf(Renderer r) {
    return r.GetComponent<TextMesh>() != null ? r.material : r.sharedMaterial;
  }

  public void FadeIn(float to) {
    if(m_hideTimer != null) {
      Destroy(m_hideTimer);
      m_hideTimer = null;
    }
    Show();
    gameObject.AddComponent<OpacityChanger>().Change(0, to, 0, FadeTime, ChangeType.StartToEnd);
  }

  public virtual void FadeOut(float from) {
    gameObject.AddComponent<OpacityChanger>().Change(from, 0, 0, FadeTime, ChangeType.StartToEnd);
  }

  public void FadeOutAndHide() {
    FadeOut(opacity);
    m_hideTimer = AddTimer(FadeTime, (Timer t) => {
      m_hideTimer = null;
      Hide();
    });
  }

  #endregion

  #region Placement

  public Vector2 pos {
    get { return transform.localPosition; }
    set { transform.localPosition = new Vector3(value.x, value.y, transform.localPosition.z); }
  }

  public Vector2 globalPos {
    get { return transform.position; }
    set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
  }

  public float z {
    get { return transform.localPosition.z; }
    set {
      Vector3 p = transform.localPosition;
      p.z = value;
      transform.localPosition = p;
    }
  }

  public Vector2 scale {
    get { return transform.localScale; }
    set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
  }

  // Degrees clockwise, while the z rotation turns counter-clockwise: MG29_Joint sets -60 for a
  // pose that its -30 turns of the z rotation bring to 0 in two steps.
  public float angle {
    get { return (360 - transform.localRotation.eulerAngles.z) % 360; }
    set {
      Vector3 e = transform.localRotation.eulerAngles;
      transform.localRotation = Quaternion.Euler(e.x, e.y, -value);
    }
  }

  /// <summary>
  /// Parents the element and keeps its local placement, so it sits relative to the new parent.
  /// </summary>
  public void AttachTo(GameObject parent) {
    Vector3 p = transform.localPosition;
    Vector3 s = transform.localScale;
    Quaternion r = transform.localRotation;
    transform.parent = parent.transform;
    transform.localPosition = p;
    transform.localScale = s;
    transform.localRotation = r;
  }

  /// <summary>
  /// Moves the element to the root, where it stays in place and outlives its screen.
  /// </summary>
  public void Detach() {
    transform.parent = null;
  }

  #endregion

  public Dictionary<string, object> userInfo {
    get {
      if(m_userInfo == null) { m_userInfo = new Dictionary<string, object>(); }
      return m_userInfo;
    }
  }

  /// <summary>
  /// A new element beside this one with the same placement, click box and settings; Sprite
  /// copies its picture too.
  /// </summary>
  public virtual GameElement CloneElement() {
    GameObject go = new GameObject(name + "(clone)");
    go.transform.parent = transform.parent;
    go.transform.localPosition = transform.localPosition;
    go.transform.localScale = transform.localScale;
    go.transform.localRotation = transform.localRotation;
    go.layer = gameObject.layer;

    BoxCollider box = GetComponent<BoxCollider>();
    if(box != null) {
      go.AddComponent<BoxCollider>().size = box.size;
    }

    GameElement clone = go.AddComponent<GameElement>();
    clone.MouseEnterSound = MouseEnterSound;
    clone.MouseClickSound = MouseClickSound;
    clone.m_cursor = m_cursor;
    clone.m_ignoreMouse = m_ignoreMouse;
    clone.m_opacity = m_opacity;
    clone.visible = m_visible;
    return clone;
  }

  #region Mouse

  /// <summary>
  /// Shown while the mouse is over the element; Default shows nothing of its own.
  /// </summary>
  public Cursor.Type cursor {
    get { return m_cursor; }
    set {
      m_cursor = value;
      SyncCursor();
    }
  }

  public override void MouseEntered(Vector2 mp) {
    bool wasOver = m_mouseOver;
    base.MouseEntered(mp);
    if(m_mouseOver && !wasOver) {
      SyncCursor();
      PlayMouseSound(MouseEnterSound);
    }
  }

  public override void MouseMoved(Vector2 mp) {
    base.MouseMoved(mp);
    SyncCursor();
  }

  public override void MouseLeft(Vector2 mp) {
    base.MouseLeft(mp);
    SyncCursor();
  }

  public override void LeftMouseClick(Vector2 mp) {
    PlayMouseSound(MouseClickSound);
    base.LeftMouseClick(mp);
  }

  /// <summary>
  /// Keeps App's cursor stack holding exactly the cursor of the hovered element, if it has one.
  /// </summary>
  private void SyncCursor() {
    bool mine = ReferenceEquals(s_cursorOwner, this);
    if(!mine && !m_mouseOver) { return; }

    Cursor.Type? wanted = null;
    if(m_mouseOver && m_cursor != Cursor.Type.Default) { wanted = m_cursor; }
    if(mine && wanted == s_pushedCursor) { return; }

    if(!ReferenceEquals(s_cursorOwner, null)) {
      App.PopCursor();
      s_cursorOwner = null;
    }
    if(wanted != null) {
      App.PushCursor(wanted.Value);
      s_cursorOwner = this;
      s_pushedCursor = wanted;
    }
  }

  /// <summary>
  /// Through the screen the element belongs to; an element outside any screen plays nothing.
  /// </summary>
  private void PlayMouseSound(string soundName) {
    if(string.IsNullOrEmpty(soundName)) { return; }
    for(Transform t = transform; t != null; t = t.parent) {
      Screen screen = t.GetComponent<Screen>();
      if(screen != null) {
        screen.PlaySound(soundName);
        return;
      }
    }
  }

  #endregion
}

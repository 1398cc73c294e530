using System;
using UnityEngine;

/// <summary>
/// Receives the mouse from App's picking and turns it into events: a left press and release on
/// the same responder is a click. A frozen responder takes no input, and freezing ends its hover.
/// </summary>
public class MouseResponder : MonoBehaviourEx {
  public bool m_ignoreMouse;

  public Action<MouseResponder> onMouseClick;
  public Action<MouseResponder> onMouseDown;
  public Action<MouseResponder> onMouseEnter;
  public Action<MouseResponder> onMouseLeave;

  protected bool m_mouseDown;
  protected bool m_mouseOver;

  public bool ignoreMouse {
    get { return m_ignoreMouse; }
    set { m_ignoreMouse = value; }
  }

  /// <summary>
  /// Picking asks this after the collider was hit: the whole collider counts (Sprite tests its
  /// pixels).
  /// </summary>
  public virtual bool HitTest(RaycastHit hit) {
    return true;
  }

  public virtual void MouseEntered(Vector2 mp) {
    if(m_frozen || m_mouseOver) { return; }
    m_mouseOver = true;
    if(onMouseEnter != null) { onMouseEnter(this); }
  }

  /// <summary>
  /// A responder unfrozen under a still mouse is entered on the first move.
  /// </summary>
  public virtual void MouseMoved(Vector2 mp) {
    if(m_frozen) { return; }
    if(!m_mouseOver) { MouseEntered(mp); }
  }

  public virtual void MouseLeft(Vector2 mp) {
    if(!m_mouseOver) { return; }
    m_mouseOver = false;
    m_mouseDown = false;
    if(onMouseLeave != null) { onMouseLeave(this); }
  }

  public void LeftMouseDown(Vector2 mp) {
    if(m_frozen) { return; }
    m_mouseDown = true;
    if(onMouseDown != null) { onMouseDown(this); }
  }

  public void LeftMouseUp(Vector2 mp) {
    if(m_frozen || !m_mouseDown) { return; }
    m_mouseDown = false;
    LeftMouseClick(mp);
  }

  public virtual void LeftMouseClick(Vector2 mp) {
    if(onMouseClick != null) { onMouseClick(this); }
  }

  /// <summary>
  /// The right button cancels a left click in progress (a left release after it is no click).
  /// </summary>
  public void RightMouseDown(Vector2 mp) {
    m_mouseDown = false;
  }

  public void RightMouseUp(Vector2 mp) {
    m_mouseDown = false;
  }

  public override void OnFreeze() {
    base.OnFreeze();
    MouseLeft((Vector2)App.mousePosition);
  }
}

using System;
using UnityEngine;

/// <summary>
/// A mouse cursor drawn as a sprite that App moves with the mouse; systemRepresentation is the OS
/// cursor used instead when the system cursor is on.
/// </summary>
public class Cursor : Sprite {
  public enum Type {
    Default,
    Zoom,
    MoveLeft,
    MoveRight,
    MoveUp,
    MoveDown,
    MoveLeftUp,
    MoveRightUp,
    MoveLeftDown,
    MoveRightDown,
    Hand,
    HandAnimated,
    PunishIn,
    PunishOut,
    None
  }

  public IntPtr? systemRepresentation;

  /// <summary>
  /// The cursor sits under the mouse in front of everything, so it must never be picked.
  /// </summary>
  public override void Awake() {
    base.Awake();
    ignoreMouse = true;
    omitColliderAutoCreation = true;
  }
}

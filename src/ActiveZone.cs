using UnityEngine;

/// <summary>
/// An invisible click zone: a GameElement over a BoxCollider, without a renderer.
/// </summary>
public class ActiveZone : GameElement {
  /// <summary>
  /// Shows the zone and lets it take the mouse again.
  /// </summary>
  public void Activate() {
    Show();
    ignoreMouse = false;
  }
}

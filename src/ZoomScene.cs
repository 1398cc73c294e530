using UnityEngine;

/// <summary>
/// A close-up opened as a screen over the scene that was current when it loaded. A click outside its
/// content closes it back to that scene, whose OnZoomClose then runs.
/// </summary>
public class ZoomScene : Scene {
  Scene m_parent;

  public override void Awake() {
    m_parent = CurrentScene;

    base.Awake();

    // Full screen, one unit behind the zoom's content (local z 0) and in front of the scene below,
    // so only clicks that miss the content reach it.
    GameObject zone = new GameObject("zone_close_zoom");
    ActiveZone closeZone = zone.AddComponent<ActiveZone>();
    zone.transform.parent = transform;
    zone.transform.localPosition = new Vector3(App.ScreenWidth / 2 - transform.localPosition.x, App.ScreenHeight / 2 - transform.localPosition.y, 1);

    BoxCollider zoneCollider = zone.AddComponent<BoxCollider>();
    zoneCollider.size = new Vector3(App.ScreenWidth, App.ScreenHeight, 0);

    closeZone.cursor = Cursor.Type.MoveDown;
    closeZone.onMouseClick += delegate(MouseResponder responder) { Close(); };
  }

  /// <summary>
  /// Closes the zoom for good: the parent hides its link once "_disabled" is stored.
  /// </summary>
  protected void Disable() {
    GameState.Set(name + "_disabled", true);
    Close();
  }

  /// <summary>
  /// The flag is stored at once, so a player closing the zoom during the delay still finds it
  /// disabled.
  /// </summary>
  protected void DisableAt(float delay) {
    GameState.Set(name + "_disabled", true);
    AddTimer(delay, delegate(Timer timer) { Close(); });
  }

  void Close() {
    // Already closed, by the player or an earlier Disable.
    if(m_screenStack == null) { return; }

    RecalcTasksFlag();
    m_screenStack.Pop(this);

    CurrentScene = m_parent;
    if(m_parent != null) { m_parent.OnZoomClose(this); }
  }
}

using UnityEngine;

/// <summary>
/// The link to a hidden-object level: shown only while that level has a stage to play.
/// </summary>
public class HOPortal : ActiveZone {
  // The hidden-object level, set by Scene.CreateHOLink.
  public string levelID;

  public void ShowIfNeeded() {
    if(HOState.GetState(levelID) != HOState.Disabled) {
      Show();
    } else {
      Hide();
    }
  }
}

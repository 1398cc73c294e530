/*
 * Sets up the tower's upper floor with two level links and one zoom. The torch tip is offered only
 * while the player lacks the torch.
 */
using UnityEngine;

public class Scene_21_tower_upstairs : QuestScene
{

	public override void Awake()
  {
    base.Awake();

    CreateLevelLink("portal_up", "22_light_room_door", Cursor.Type.MoveUp);
    CreateLevelLink("portal_down", "20_tower_downstairs", Cursor.Type.MoveRightUp);
    CreateZoomLink("zone_zoom_window", "21_zoom_window");
    AudioSystem.ContinueMusic();

    // When the torch is already held, the tip zone is hidden, so the tip cannot show again.
    if (!Tools.Have("20_torch"))
      ShowTipOnClick("tip_torch", "21_torch");
    else
      GetObject<ActiveZone>(this, "tip_torch").Hide();
  }
}

using UnityEngine;
using Xunit;

public class SceneTests : GameTest {
  [Fact]
  public void TowerUpstairsZoomGivesTheHookOnce() {
    Level<Scene_21_tower_upstairs>("21_tower_upstairs", null, "portal_up", "portal_down", "zone_zoom_window", "tip_torch");
    Level<Scene_21_zoom_window>("21_zoom_window");
    Play("21_tower_upstairs");
    Click(GameObject.Find("zone_zoom_window").transform);
    Assert.Equal("21_zoom_window", levels[levels.Count - 1]);
    Scene_21_zoom_window zoom = (Scene_21_zoom_window)App.screenStack.Top();
    Click(zoom.transform.FindChild("m_zoneTakeHook"));
    Assert.True(Tools.Have("21_hook"));
    Assert.Equal("tool_found_screen", levels[levels.Count - 1]);
    Assert.Equal(true, GameState.Get("21_zoom_window_disabled"));
    Play("21_tower_upstairs");
    Assert.False(GameObject.Find("zone_zoom_window").GetComponent<ActiveZone>().visible);
  }
}

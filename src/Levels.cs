/*
 * Builds a map from level name to its kind ("level", "ho", "zoom" or "mg") on the first call, and
 * then returns that same dictionary to every later caller. A change a caller makes to it is
 * therefore seen by all other callers.
 */
using System.Collections.Generic;

/// <summary>
/// Every level the game can load, by name, with its kind. Each name starts with its number and
/// "_", which the console's loadlevel command parses.
/// </summary>
public static class Levels {
  /// <summary>
  /// Stays null until List runs the first time.
  /// </summary>
  static Dictionary<string, string> s_levels = null;

  public static Dictionary<string, string> List() {
    if(s_levels == null) {
      s_levels = new Dictionary<string, string>();
      string[] levels = {
        "00_intro", "level",
        "03_boat_street", "level",
        "05_house_inside", "level",
        "09_cemetery_ship_ho", "ho",
        "17_living_room", "level",
        "19_zoom_straw", "zoom",
        "20_tower_downstairs", "level",
        "20_tower_downstairs_ho", "ho",
        "20_zoom_barrel", "zoom",
        "20_zoom_rope", "zoom",
        "21_tower_upstairs", "level",
        "21_zoom_window", "zoom",
        "22_light_room_door", "level",
        "22_zoom_lock", "zoom",
        "22_zoom_torch", "zoom",
        "23_light_room", "level",
        "24_house_exit", "level",
        "24_mg_lamp_puzzle", "mg",
        "24_zoom_door", "zoom",
        "25_bridge", "level",
        "25_zoom_button", "zoom",
        "25_zoom_costume", "zoom",
        "25_zoom_winch", "zoom",
        "26_under_water", "level",
        "27_bank", "level",
        "27_zoom_stones", "zoom",
        "28_attic", "level",
        "28_mg_barrel", "mg",
        "28_zoom_chest", "zoom",
        "28_zoom_notebook", "zoom",
        "28_zoom_scroll", "zoom",
        "28_zoom_table", "zoom",
        "29_cave_entrance", "level",
        "29_mg_joints", "mg",
        "29_zoom_ring", "zoom",
        "29_zoom_sign_slot", "zoom",
        "29_zoom_stairs", "zoom",
        "29_zoom_head", "zoom",
        "29_zoom_wall", "zoom",
        "30_cave", "level",
        "32_ancient", "level"
      };
      // The array alternates name and kind, so the loop steps by 2: levels[0] "00_intro" maps to
      // levels[1] "level". Dictionary.Add throws if a name appears twice.
      for(int i = 0; i < levels.Length; i += 2) {
        s_levels.Add(levels[i], levels[i + 1]);
      }
    }
    return s_levels;
  }
}

using System.Collections.Generic;

/// <summary>
/// The current game's flags and values by key (bool, float or string, returned as stored). They
/// belong to the current profile and are saved with it.
/// </summary>
public static class GameState {
  static Dictionary<string, object> values {
    get { return Profiles.player.states; }
  }

  public static object Get(string key) {
    return Get(key, null);
  }

  public static object Get(string key, object defaultValue) {
    object value;
    return values.TryGetValue(key, out value) ? value : defaultValue;
  }

  public static bool Has(string key) {
    return values.ContainsKey(key);
  }

  public static void Set(string key, object value) {
    values[key] = value;
  }

  public static void SetIfNot(string key, object value) {
    if(!values.ContainsKey(key)) {
      values[key] = value;
    }
  }

  public static void Remove(string key) {
    values.Remove(key);
  }

  /// <summary>
  /// Starts the game over: besides the values, the profile's inventory and journal are emptied,
  /// since a replayed game must not begin with the tools and pages of the last one.
  /// </summary>
  public static void Reset() {
    values.Clear();
    Profiles.player.tools.Clear();
    Profiles.player.journal = new Journal();
  }

  public static Dictionary<string, object> GetAll() {
    return values;
  }
}

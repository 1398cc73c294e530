using System;

public static class Randomizer {
  private static Random s_random = new Random();

  /// <summary>
  /// From min up to, but not including, max: Int(0, 2) gives 0 or 1.
  /// </summary>
  public static int Int(int min, int max) {
    return s_random.Next(min, max);
  }

  public static float Float(float min, float max) {
    return min + (float)s_random.NextDouble() * (max - min);
  }

  public static bool Bool() {
    return s_random.Next(2) == 0;
  }
}

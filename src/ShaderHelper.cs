using UnityEngine;

/// <summary>
/// The game's own shaders by name ("Sprites/Normal", "ColorPlane/Alpha", "WaterDrop").
/// </summary>
public static class ShaderHelper {
  public static Shader Find(string name) {
    return Shader.Find(name);
  }
}

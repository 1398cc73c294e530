using UnityEngine;

public static class DrawingUtilities {
  private static Material s_colorMaterial;

  /// <summary>
  /// For GL lines drawn in the vertex colour (debug drawing).
  /// </summary>
  public static Material colorMaterial {
    get {
      if(s_colorMaterial == null) {
        s_colorMaterial = new Material(Shader.Find("Hidden/Internal-Colored"));
      }
      return s_colorMaterial;
    }
  }
}

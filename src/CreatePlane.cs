using UnityEngine;

/// <summary>
/// Builds a flat grid mesh of widthSegments x lengthSegments cells. Vertices run row by row,
/// widthSegments + 1 to a row, so vertex (x, y) has index y * (widthSegments + 1) + x.
/// </summary>
public static class CreatePlane {
  public enum Orientation {
    Horizontal
  }

  public enum AnchorPoint {
    Center
  }

  /// <summary>
  /// Horizontal: the plane lies in x/z, normal along +y. Center: the middle of the plane is at the
  /// origin. These are the only orientation and anchor the game has.
  /// </summary>
  public static Mesh Generate(Orientation orientation, AnchorPoint anchor, int widthSegments, int lengthSegments, float width, float length) {
    int rowLength = widthSegments + 1;
    Vector3[] vertices = new Vector3[rowLength * (lengthSegments + 1)];
    Vector2[] uv = new Vector2[vertices.Length];
    Vector3 origin = new Vector3(-width / 2, 0, -length / 2);

    for(int y = 0; y <= lengthSegments; y++) {
      for(int x = 0; x <= widthSegments; x++) {
        float u = (float)x / widthSegments;
        float v = (float)y / lengthSegments;
        vertices[y * rowLength + x] = origin + new Vector3(u * width, 0, v * length);
        uv[y * rowLength + x] = new Vector2(u, v);
      }
    }

    int[] triangles = new int[widthSegments * lengthSegments * 6];
    int t = 0;
    for(int y = 0; y < lengthSegments; y++) {
      for(int x = 0; x < widthSegments; x++) {
        int i = y * rowLength + x;
        triangles[t++] = i;
        triangles[t++] = i + rowLength;
        triangles[t++] = i + 1;
        triangles[t++] = i + rowLength;
        triangles[t++] = i + rowLength + 1;
        triangles[t++] = i + 1;
      }
    }

    Mesh mesh = new Mesh();
    mesh.name = "Plane" + widthSegments + "x" + lengthSegments;
    mesh.vertices = vertices;
    mesh.uv = uv;
    mesh.triangles = triangles;
    mesh.RecalculateBounds();
    return mesh;
  }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A natural cubic spline (second derivative zero at both ends) through a list of points, one
/// cubic per coordinate and per pair of neighbouring points, each spanning a parameter step of 1.
/// </summary>
public static class NaturalCubicSpline {
  private static List<Vector3> s_points = new List<Vector3>();
  // Second derivatives at the points.
  private static Vector3[] s_m = new Vector3[0];
  private static int s_segments;

  /// <summary>
  /// segments: the number of steps per span Curvize uses when it is given none.
  /// </summary>
  public static void Initialize(List<Vector3> points, int segments) {
    s_points = new List<Vector3>(points);
    s_segments = segments;

    // m[i-1] + 4 m[i] + m[i+1] = 6 (p[i+1] - 2 p[i] + p[i-1]), with m[0] = m[n] = 0, solved by
    // forward elimination and back substitution.
    int n = s_points.Count - 1;
    s_m = new Vector3[n + 1];
    if(n < 2) { return; }

    float[] c = new float[n];
    Vector3[] d = new Vector3[n];
    for(int i = 1; i < n; i++) {
      Vector3 rhs = (s_points[i + 1] - s_points[i] * 2 + s_points[i - 1]) * 6;
      float pivot = 4 - (i > 1 ? c[i - 1] : 0);
      c[i] = 1 / pivot;
      d[i] = (rhs - (i > 1 ? d[i - 1] : Vector3.zero)) * (1 / pivot);
    }
    for(int i = n - 1; i >= 1; i--) {
      s_m[i] = d[i] - s_m[i + 1] * c[i];
    }
  }

  /// <summary>
  /// The curve sampled with the given number of steps per span (the Initialize count if 0), from
  /// the first point to the last.
  /// </summary>
  public static List<Vector3> Curvize(int segments) {
    if(segments <= 0) { segments = s_segments; }

    List<Vector3> curve = new List<Vector3>();
    if(s_points.Count < 2) {
      curve.AddRange(s_points);
      return curve;
    }

    for(int i = 0; i < s_points.Count - 1; i++) {
      for(int k = 0; k < segments; k++) {
        curve.Add(At(i, (float)k / segments));
      }
    }
    curve.Add(s_points[s_points.Count - 1]);
    return curve;
  }

  private static Vector3 At(int i, float t) {
    float s = 1 - t;
    return s_points[i] * s + s_points[i + 1] * t
      + s_m[i] * ((s * s * s - s) / 6) + s_m[i + 1] * ((t * t * t - t) / 6);
  }
}

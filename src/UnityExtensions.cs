using UnityEngine;

/// <summary>
/// Helpers on engine types.
/// </summary>
public static class UnityExtensions {
  /// <summary>
  /// The child object with that name: a direct child, or (recursive) the first descendant found
  /// depth first.
  /// </summary>
  public static GameObject GetChild(this Component parent, string name, bool recursive = false) {
    if(!recursive) {
      Transform child = parent.transform.FindChild(name);
      return child == null ? null : child.gameObject;
    }
    foreach(Transform t in parent.gameObject.GetComponentsInChildren<Transform>()) {
      if(t != parent.transform && t.name == name) { return t.gameObject; }
    }
    return null;
  }

  /// <summary>
  /// The T of the descendant with that name.
  /// </summary>
  public static T GetComponentInChild<T>(this GameObject parent, string name) where T : Component {
    GameObject child = GetChild(parent.transform, name, true);
    return child == null ? null : child.GetComponent<T>();
  }

  public static void SetLocalX(this Transform t, float x) {
    Vector3 p = t.localPosition;
    p.x = x;
    t.localPosition = p;
  }

  public static void SetLocalY(this Transform t, float y) {
    Vector3 p = t.localPosition;
    p.y = y;
    t.localPosition = p;
  }

  /// <summary>
  /// The world z.
  /// </summary>
  public static void SetZ(this Transform t, float z) {
    Vector3 p = t.position;
    p.z = z;
    t.position = p;
  }
}

using UnityEngine;

/// <summary>
/// Holds what the last mouse ray hit, for inspection while cheats are on.
/// </summary>
public class DebugInformer : MonoBehaviour {
  public RaycastHit[] rayHits;
}

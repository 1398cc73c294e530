/// <summary>
/// How an animation runs: once, over and over from the start, or back and forth.
/// </summary>
public enum ChangeType {
  None,
  StartToEnd,
  StartToEndCycled,
  PingPongCycled
}

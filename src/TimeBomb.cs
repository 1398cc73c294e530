using System;

/// <summary>
/// A one-shot Timer that fires OnTime once after the time given to Initialize, then removes itself.
/// </summary>
public class TimeBomb : Timer {
  public Action OnTime;

  public TimeBomb Initialize(float time) {
    Init(time, Explode);
    return this;
  }

  private void Explode(Timer timer) {
    if(OnTime != null) {
      OnTime();
    }
  }
}

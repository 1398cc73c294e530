using System;

/// <summary>
/// Completed by a click on its trigger.
/// </summary>
public class TriggerTask : Task {
  public TriggerTask(Scene scene, GameElement trigger, Action<Task> callback)
    : base(scene, "trigger_" + trigger.name, trigger, callback) {
  }
}

using System;
using System.Collections.Generic;

/// <summary>
/// One step of a scene, stored in GameState under the scene and the task id so it survives leaving
/// the level. The callback runs with complete == false when the player does the step (first-time
/// effects), and again with complete == true when the scene loads with the step already done (to
/// rebuild the scene).
/// </summary>
public class Task {
  protected Scene        m_scene;
  protected GameElement  m_trigger;
  protected Action<Task> m_callback;

  string m_stateKey;
  bool   m_complete;

  public Action<Task> onComplete;

  public Task(Scene scene, string id, GameElement trigger, Action<Task> callback) {
    m_scene    = scene;
    m_trigger  = trigger;
    m_callback = callback;
    m_stateKey = scene.name + "_" + id + "_complete";
  }

  public GameElement trigger {
    get { return m_trigger; }
  }

  /// <summary>
  /// Tasks only move forward: setting true completes the task as if the player had done it.
  /// </summary>
  public bool complete {
    get { return m_complete; }
    set { if(value) { Complete(); } }
  }

  /// <summary>
  /// A task stored as complete replays its callback at once; an open one listens to its trigger
  /// and is listed in the scene's activeTasks under the trigger's name.
  /// </summary>
  public void Register() {
    if(GameState.Has(m_stateKey)) {
      m_complete = true;
      if(m_callback != null) { m_callback(this); }
      return;
    }

    if(m_trigger != null) {
      m_trigger.onMouseClick += OnTriggerClick;

      List<Task> tasks;
      if(!m_scene.activeTasks.TryGetValue(m_trigger.name, out tasks)) {
        tasks = new List<Task>();
        m_scene.activeTasks[m_trigger.name] = tasks;
      }
      tasks.Add(this);
    }
  }

  public virtual void Complete() {
    if(m_complete) { return; }

    // Taken off the open tasks before the callback, so a zoom that closes from its callback
    // records that this task is done.
    if(m_trigger != null) {
      m_trigger.onMouseClick -= OnTriggerClick;

      List<Task> tasks;
      if(m_scene.activeTasks.TryGetValue(m_trigger.name, out tasks)) {
        tasks.Remove(this);
        if(tasks.Count == 0) { m_scene.activeTasks.Remove(m_trigger.name); }
      }
    }

    if(m_callback != null) { m_callback(this); }

    m_complete = true;
    GameState.Set(m_stateKey, true);

    if(onComplete != null) { onComplete(this); }
  }

  protected virtual void OnTriggerClick(MouseResponder responder) {
    Complete();
  }
}

using System;

/// <summary>
/// Completed by a click on the trigger while the player holds the tool. The tool is used up unless
/// keepTool is set, in which case it stays held and the callback drops it itself.
/// </summary>
public class ApplyToolTask : Task {
  string m_toolName;
  bool   m_keepTool;

  public ApplyToolTask(Scene scene, string toolName, GameElement trigger, Action<Task> callback, bool keepTool)
    : base(scene, "apply_" + toolName + "_" + trigger.name, trigger, callback) {
    m_toolName = toolName;
    m_keepTool = keepTool;
  }

  public string toolName {
    get { return m_toolName; }
  }

  protected override void OnTriggerClick(MouseResponder responder) {
    string heldTool = InventoryPanel.activeToolName;
    // m_dontDropTool set means a task sharing this trigger already took the tool on this click.
    if(complete || Scene.m_dontDropTool || heldTool == null) {
      return;
    }

    if(heldTool == m_toolName) {
      Complete();
      return;
    }

    // Several tasks may share one trigger: the tool is wrong only when none of them takes it.
    if(!m_scene.TakesTool(m_trigger, heldTool)) {
      m_scene.OnWrongTool(this);
    }
  }

  public override void Complete() {
    if(complete) { return; }

    // Applying keeps App from dropping the tool back after the click.
    Scene.m_dontDropTool = true;
    if(!m_keepTool) {
      Tools.Remove(m_toolName);
    }

    base.Complete();
    // Rebuilt after the callback, which may add a tool (the cave's wet rag).
    if(!m_keepTool) {
      InventoryPanel.Reload();
    }
  }
}

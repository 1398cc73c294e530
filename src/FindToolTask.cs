using System;

/// <summary>
/// A click on the trigger puts the tool into the inventory and takes the item off the scene. The
/// name may end in "#n" for one piece of a multi-piece tool; toolName is the name without it.
/// </summary>
public class FindToolTask : Task {
  string m_itemName;

  public FindToolTask(Scene scene, string itemName, GameElement trigger, Action<Task> callback)
    : base(scene, "find_" + itemName, trigger, null) {
    m_itemName = itemName;

    // The trigger may be the item's own sprite, which the callbacks do not hide, so the taken item
    // is hidden here both on pickup and on replay.
    m_callback = delegate(Task task) {
      trigger.Hide();
      if(callback != null) { callback(task); }
    };
  }

  public string toolName {
    get { return Tools.BaseName(m_itemName); }
  }

  protected override void OnTriggerClick(MouseResponder responder) {
    if(complete) { return; }

    Tools.Add(m_itemName);
    InventoryPanel.Reload();

    Complete();
    m_scene.OnToolFound(this);
  }
}

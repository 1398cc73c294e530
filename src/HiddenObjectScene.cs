using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hidden-object level. Each stage (HOState) has its list of items to find: a few are listed in
/// HiddenObjectPanel at once and each found one is replaced by the next. Finding all of them gives
/// the target tool, records the stage as complete and returns to m_returnLocationID. The list, the
/// items found and the items freed are kept in GameState per stage, so a reload goes on from there.
/// </summary>
public class HiddenObjectScene : Scene {
  protected string m_returnLocationID = string.Empty;
  protected string m_targetToolID = string.Empty;

  int m_slots;
  List<string> m_items = new List<string>();
  List<string> m_shown = new List<string>();
  Dictionary<string, FindObjectTask> m_tasks = new Dictionary<string, FindObjectTask>();
  Dictionary<GameElement, GameElement> m_hintTargets = new Dictionary<GameElement, GameElement>();
  List<HiddenObjectActiveZone> m_zones = new List<HiddenObjectActiveZone>();

  public override void Awake() {
    base.Awake();

    AudioSystem.StopInternoise();
  }

  public override void Start() {
    base.Start();

    if(Profiles.current != null) {
      Profiles.current.lastLevel = name;
    }

    GenericPanel<InventoryPanel>.Hide();
    GenericPanel<HiddenObjectPanel>.Show();
    GenericPanel<MinigamePanel>.Hide();
    Profiles.current.Save();
  }

  /// <summary>
  /// The items listed in the panel now, in list order (read by HiddenObjectPanel).
  /// </summary>
  public List<string> shownItems {
    get { return m_shown; }
  }

  public bool IsFound(string item) {
    FindObjectTask task;
    return m_tasks.TryGetValue(item, out task) && task.complete;
  }

  #region Task list

  /// <summary>
  /// Draws count of the level's items (its HOItems) at random, leaving out the quest items, which
  /// a stage adds to its list itself or keeps out of it; count items are listed at once.
  /// </summary>
  protected void PrepareTaskList(int count, List<string> questItems) {
    m_slots = count;
    m_items = new List<string>();
    foreach(HOItem item in GetObjects<HOItem>(true)) {
      if(!questItems.Contains(item.name)) { m_items.Add(item.name); }
    }
    for(int i = m_items.Count - 1; i > 0; i--) {
      int j = Randomizer.Int(0, i + 1);
      string item = m_items[i];
      m_items[i] = m_items[j];
      m_items[j] = item;
    }
    if(m_items.Count > count) { m_items.RemoveRange(count, m_items.Count - count); }
  }

  /// <summary>
  /// The first order drawn in a stage is kept, so a reload lists the same items.
  /// </summary>
  protected void StoreTaskList() {
    string key = StageKey("list");
    if(GameState.Has(key)) {
      m_items = new List<string>(((string)GameState.Get(key)).Split('|'));
    } else {
      GameState.Set(key, string.Join("|", m_items.ToArray()));
    }
  }

  /// <summary>
  /// Called when the scene has added and hidden its items: every listed item becomes findable
  /// (items the level does not hold are dropped) and the panel's list is filled.
  /// </summary>
  protected void TaskListGenerated() {
    foreach(string item in m_items.ToArray()) {
      if(GetChild(this, item) == null) {
        m_items.Remove(item);
      } else {
        AddItemTask(item, false);
      }
    }

    string next;
    while(m_shown.Count < m_slots && (next = NextItem()) != null) {
      m_shown.Add(next);
    }

    if(m_shown.Count == 0) { Finish(); }
  }

  protected FindObjectTask AddFindObjectTask(string objName) {
    return AddItemTask(objName, false);
  }

  /// <summary>
  /// The item is listed but cannot be found until ActivateEnclosedTask frees it.
  /// </summary>
  protected FindObjectTask AddFindEnclosedObjectTask(string objName) {
    return AddItemTask(objName, true);
  }

  protected void ActivateEnclosedTask(FindObjectTask task) {
    GameState.Set(EnclosureKey(task.reference.name), true);
  }

  /// <summary>
  /// Hides the object at once; an item hidden so cannot be found and leaves the list.
  /// </summary>
  protected void HideItem(string objName) {
    GetObject<GameElement>(objName).Hide();
    m_items.Remove(objName);
    Unlist(objName);
  }

  FindObjectTask AddItemTask(string objName, bool enclosed) {
    FindObjectTask task;
    if(m_tasks.TryGetValue(objName, out task)) { return task; }

    if(!m_items.Contains(objName)) { m_items.Add(objName); }

    task = new FindObjectTask(this, "find_" + HOState.GetState(name) + "_" + objName, GetChild(this, objName),
                              enclosed ? EnclosureKey(objName) : null, OnItemFound);
    task.trigger.userInfo["fo_task"] = task;
    task.onComplete += OnItemComplete;
    m_tasks[objName] = task;
    AddTask(task);
    return task;
  }

  /// <summary>
  /// A found item fades away (at once when replayed on load) and no zone shows it again.
  /// </summary>
  void OnItemFound(Task task) {
    foreach(HiddenObjectActiveZone zone in m_zones) {
      zone.RemoveObjFromList(task);
    }

    if(task.complete) {
      task.trigger.Hide();
    } else {
      task.trigger.ignoreMouse = true;
      task.trigger.FadeOutAndHide();
      PlaySound("common/take_item");
    }
  }

  void OnItemComplete(Task task) {
    Unlist(((FindObjectTask)task).reference.name);
    if(m_shown.Count == 0) { Finish(); }
  }

  /// <summary>
  /// The next item takes the place of the one leaving the list.
  /// </summary>
  void Unlist(string item) {
    int index = m_shown.IndexOf(item);
    if(index < 0) { return; }

    m_shown.RemoveAt(index);
    string next = NextItem();
    if(next != null) { m_shown.Insert(index, next); }
  }

  string NextItem() {
    foreach(string item in m_items) {
      if(!m_shown.Contains(item) && !IsFound(item)) { return item; }
    }
    return null;
  }

  string StageKey(string what) {
    return name + "_" + HOState.GetState(name) + "_" + what;
  }

  string EnclosureKey(string objName) {
    return StageKey(objName + "_freed");
  }

  #endregion

  /// <summary>
  /// Builds a zone that opens over the named objects. A zone of a stage (state not Disabled) starts
  /// closed for the player to open, and stays open once opened in that stage; a zone built with
  /// Disabled stays open as it is built.
  /// </summary>
  protected HiddenObjectActiveZone CreateActiveZone(GameElement triggerIn, GameElement triggerOut, string[] objects, int state) {
    List<Sprite> sprites = new List<Sprite>();
    foreach(string objName in objects) {
      Sprite sprite = GetObject<Sprite>(objName);
      if(sprite != null) { sprites.Add(sprite); }
    }

    HiddenObjectActiveZone zone = new HiddenObjectActiveZone(triggerIn, triggerOut, sprites);
    m_zones.Add(zone);

    if(state != HOState.Disabled) {
      string openKey = name + "_" + state + "_" + triggerIn.name + "_open";
      if(!GameState.Has(openKey)) { zone.Close(); }
      zone.onOpen += delegate() { GameState.Set(openKey, true); };
    }
    // Sets the triggers for the zone's open state and hides its tip holder, a copy of triggerIn
    // that is made shown and would take its clicks.
    zone.Activate();
    return zone;
  }

  #region Hints

  /// <summary>
  /// A hint on from (an item's trigger) points at to while the item is enclosed.
  /// </summary>
  protected void RegisterHintRedirecting(GameElement from, GameElement to) {
    m_hintTargets[from] = to;
  }

  /// <summary>
  /// A listed item that can be found now; an enclosed one through what frees it, one in a closed
  /// zone through the zone's trigger.
  /// </summary>
  public override Vector2? HintCandidate() {
    foreach(string item in m_shown) {
      FindObjectTask task = m_tasks[item];
      GameElement target = task.trigger;
      if(task.enclosed && !m_hintTargets.TryGetValue(task.trigger, out target)) { continue; }

      HOItem hoItem = target.GetComponent<HOItem>();
      if(hoItem != null && hoItem.zone != null && !hoItem.zone.open) { target = hoItem.zone.triggerIn; }

      if(target.visible) { return target.globalPos; }
    }
    return null;
  }

  #endregion

  #region Completion

  /// <summary>
  /// All items found: the target tool is shown, and the level completes when its screen closes.
  /// </summary>
  void Finish() {
    Tool tool = GiveTargetTool();
    if(tool == null) {
      OnComplete();
      return;
    }
    ToolFoundScreen.Show(tool, delegate(ToolFoundScreen screen) { OnComplete(); });
  }

  // The tool is given once, also when the level is won from the console.
  Tool GiveTargetTool() {
    if(m_targetToolID.Length == 0 || Tools.Have(m_targetToolID)) { return null; }

    Tool tool = Tools.Add(m_targetToolID);
    InventoryPanel.Reload();
    return tool;
  }

  /// <summary>
  /// Gives the target tool if it was not yet, records the level and its current stage as complete
  /// and returns to the location it was entered from. Also the console's win command.
  /// </summary>
  public void OnComplete() {
    GiveTargetTool();
    GameState.Set(name + "_complete", true);

    int stage = HOState.GetState(name);
    if(stage == HOState.State1Enabled) {
      HOState.ProgressTo(name, HOState.State1Complete);
    } else if(stage == HOState.State2Enabled) {
      HOState.ProgressTo(name, HOState.State2Complete);
    }

    App.LoadLevel(m_returnLocationID);
  }

  #endregion
}

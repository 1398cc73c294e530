using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a game location: its tasks (replayed from GameState on load), links to other levels and
/// zooms, click tips, and the helpers that show items for tasks.
/// </summary>
public class Scene : Screen {
  const float TipDuration = 4.0f;

  static Scene s_currentScene;

  /// <summary>
  /// Cleared before each left-button release; whoever handles the click sets it to keep the held
  /// tool, otherwise App drops the tool back into the inventory.
  /// </summary>
  public static bool m_dontDropTool;

  protected bool m_complete;
  protected ColorPlane m_fade;
  protected List<ActiveZone> m_zooms = new List<ActiveZone>();

  Dictionary<string, List<Task>> m_activeTasks = new Dictionary<string, List<Task>>();
  Dictionary<GameElement, string> m_linkLevels = new Dictionary<GameElement, string>();
  Dictionary<GameElement, List<string>> m_closesApplyTools = new Dictionary<GameElement, List<string>>();
  Dictionary<GameElement, ShowTipInfo> m_tips = new Dictionary<GameElement, ShowTipInfo>();
  TextMesh m_tipText;

  #region MonoBehaviour functions

  public override void Awake() {
    base.Awake();

    s_currentScene = this;

    GameObject fade = new GameObject("fade");
    fade.transform.parent = transform;
    fade.transform.localPosition = new Vector3(0, 0, -700) - new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
    m_fade = fade.AddComponent<ColorPlane>();
    m_fade.Init(new Vector2(App.ScreenWidth, App.ScreenHeight));
    m_fade.color = Color.black;
    m_fade.Hide();
  }

  public override void Start() {
    base.Start();

    // Marked here, after Awake and before the subclass's own Start code: subclasses that need the
    // first-visit state read it in Awake or before calling base.Start (Scene_25_bridge,
    // Scene_20_tower_downstairs).
    GameState.Set(name + "_visited", true);
  }

  public virtual void OnDestroy() {
    if(s_currentScene == this) { s_currentScene = null; }
  }

  #endregion

  public static Scene CurrentScene {
    get { return s_currentScene; }
    protected set { s_currentScene = value; }
  }

  public bool complete {
    get { return m_complete; }
  }

  /// <summary>
  /// Open tasks by the name of their trigger.
  /// </summary>
  public Dictionary<string, List<Task>> activeTasks {
    get { return m_activeTasks; }
  }

  #region Virtual callbacks

  public virtual void OnSkip() {
    m_complete = true;
  }

  /// <summary>
  /// The zone of a zoom that disabled itself is hidden when the zoom closes.
  /// </summary>
  public virtual void OnZoomClose(ZoomScene zoom) {
    foreach(ActiveZone zone in m_zooms) {
      string level;
      if(m_linkLevels.TryGetValue(zone, out level) && GameState.Has(level + "_disabled")) {
        zone.Hide();
      }
    }
  }

  public virtual void OnToolFound(Task task) {
    ToolFoundScreen.Show(Tools.Get((task as FindToolTask).toolName));
  }

  public virtual void OnWrongTool(ApplyToolTask task) {
    InventoryPanel.instance.DropActiveTool();
  }

  /// <summary>
  /// Where the player can act next: a visible trigger of an open task (for a tool task, only while
  /// the tool is owned), else the link of a zoom that still has tasks.
  /// </summary>
  public virtual Vector2? HintCandidate() {
    foreach(List<Task> tasks in m_activeTasks.Values) {
      foreach(Task task in tasks) {
        ApplyToolTask applyTask = task as ApplyToolTask;
        if(task.trigger.visible && (applyTask == null || Tools.HaveAlive(applyTask.toolName))) {
          return task.trigger.globalPos;
        }
      }
    }

    foreach(ActiveZone zone in m_zooms) {
      string level;
      // A zoom never opened has no flag yet and is worth a visit.
      if(zone.visible && m_linkLevels.TryGetValue(zone, out level) && (bool)GameState.Get(level + "_has_tasks", true)) {
        return zone.globalPos;
      }
    }

    return null;
  }

  #endregion

  #region Tasks

  /// <summary>
  /// Registers a task built by a subclass (see Task.Register).
  /// </summary>
  protected Task AddTask(Task task) {
    task.Register();
    return task;
  }

  protected TriggerTask AddTriggerTask(ActiveZone trigger, Action<Task> onComplete) {
    return (TriggerTask)AddTask(new TriggerTask(this, trigger, onComplete));
  }

  protected Task AddFindToolTask(string toolName, ActiveZone trigger, Action<Task> onComplete) {
    return AddTask(new FindToolTask(this, toolName, trigger, onComplete));
  }

  protected Task AddFindToolTask(string toolName, string triggerName, Action<Task> onComplete) {
    return AddTask(new FindToolTask(this, toolName, GetObject<GameElement>(triggerName), onComplete));
  }

  protected Task AddApplyToolTask(string toolName, ActiveZone trigger, Action<Task> onComplete, bool keepTool = false) {
    return AddTask(new ApplyToolTask(this, toolName, trigger, onComplete, keepTool));
  }

  protected Task AddApplyToolTask(string toolName, string triggerName, Action<Task> onComplete, bool keepTool = false) {
    return AddTask(new ApplyToolTask(this, toolName, GetObject<GameElement>(triggerName), onComplete, keepTool));
  }

  /// <summary>
  /// Completes when all its parts have. When they were complete on load, its onComplete fires on the
  /// next frame, since the caller attaches it only after this returns.
  /// </summary>
  protected Task MakeCompositeTask(string name, params Task[] tasks) {
    Task composite = new Task(this, name, null, null);

    if(AllComplete(tasks)) {
      composite.Complete();
      StartCoroutine(FireOnCompleteNextFrame(composite));
    } else {
      foreach(Task task in tasks) {
        task.onComplete += delegate(Task part) {
          if(AllComplete(tasks)) { composite.Complete(); }
        };
      }
    }

    return composite;
  }

  static bool AllComplete(Task[] tasks) {
    foreach(Task task in tasks) {
      if(!task.complete) { return false; }
    }
    return true;
  }

  IEnumerator FireOnCompleteNextFrame(Task task) {
    yield return null;
    if(task.onComplete != null) { task.onComplete(task); }
  }

  /// <summary>
  /// Stores, per zoom, whether it still has open tasks; the parent scene's hints read it.
  /// </summary>
  protected void RecalcTasksFlag() {
    GameState.Set(name + "_has_tasks", m_activeTasks.Count > 0);
  }

  #endregion

  #region Links

  protected void CreateLevelLink(string zoneName, string levelID, Cursor.Type cursor) {
    CreateLevelLink(GetObject<ActiveZone>(zoneName), levelID, cursor);
  }

  protected void CreateLevelLink(ActiveZone zone, string levelID, Cursor.Type cursor) {
    zone.cursor = cursor;
    m_linkLevels[zone] = levelID;
    zone.onMouseClick += delegate(MouseResponder responder) {
      KeepRegisteredTool(zone);
      // Further clicks would queue a second load of the level.
      responder.ignoreMouse = true;
      App.LoadLevel(levelID);
    };
  }

  protected void CreateMGLink(string zoneName, string levelID, Cursor.Type cursor) {
    CreateLevelLink(zoneName, levelID, cursor);
  }

  protected void CreateMGLink(ActiveZone zone, string levelID, Cursor.Type cursor) {
    CreateLevelLink(zone, levelID, cursor);
  }

  /// <summary>
  /// A full-screen zoom is a level of its own; m_linkLevels lets a subclass list its zone in
  /// m_zooms for hints.
  /// </summary>
  protected void CreateFSZoomLink(ActiveZone zone, string levelID, Cursor.Type cursor) {
    CreateLevelLink(zone, levelID, cursor);
  }

  protected void CreateHOLink(HOPortal portal, string levelID) {
    portal.levelID = levelID;
    CreateLevelLink(portal, levelID, Cursor.Type.Zoom);
    portal.ShowIfNeeded();
  }

  protected void CreateZoomLink(string zoneName, string levelID) {
    CreateZoomLink(GetObject<ActiveZone>(zoneName), levelID);
  }

  /// <summary>
  /// The zoom opens as a screen over this scene; it reports back through OnZoomClose when it
  /// closes. A zoom that disabled itself keeps its zone hidden.
  /// </summary>
  protected void CreateZoomLink(ActiveZone zone, string levelID) {
    zone.cursor = Cursor.Type.Zoom;
    m_linkLevels[zone] = levelID;
    m_zooms.Add(zone);

    if(GameState.Has(levelID + "_disabled")) { zone.Hide(); }

    zone.onMouseClick += delegate(MouseResponder responder) {
      KeepRegisteredTool(zone);
      App.LoadScreen(levelID);
    };
  }

  /// <summary>
  /// Clicking the link while holding that tool carries the tool, still held, into the level behind
  /// the link.
  /// </summary>
  protected void RegisterClosesApplyTool(string toolName, string zoneName) {
    RegisterClosesApplyTool(toolName, GetObject<ActiveZone>(zoneName));
  }

  protected void RegisterClosesApplyTool(string toolName, ActiveZone zone) {
    List<string> tools;
    if(!m_closesApplyTools.TryGetValue(zone, out tools)) {
      tools = new List<string>();
      m_closesApplyTools[zone] = tools;
    }
    if(!tools.Contains(toolName)) { tools.Add(toolName); }
  }

  protected void RemoveClosesApplyTool(string toolName, string zoneName) {
    RemoveClosesApplyTool(toolName, GetObject<ActiveZone>(zoneName));
  }

  protected void RemoveClosesApplyTool(string toolName, ActiveZone zone) {
    List<string> tools;
    if(m_closesApplyTools.TryGetValue(zone, out tools)) { tools.Remove(toolName); }
  }

  void KeepRegisteredTool(GameElement zone) {
    List<string> tools;
    if(m_closesApplyTools.TryGetValue(zone, out tools) && tools.Contains(InventoryPanel.activeToolName)) {
      m_dontDropTool = true;
    }
  }

  #endregion

  #region Tips

  /// <summary>
  /// Shows the localized tip for a few seconds, replacing one already showing.
  /// </summary>
  public void ShowTip(string tipID) {
    if(m_tipText != null) { Destroy(m_tipText.gameObject); }

    TextMesh tip = TextMeshExtensions.CreateTextMesh(Localization.GetString(tipID, "tips"), "maiandra", 10f);
    tip.name = "tip";
    tip.anchor = TextAnchor.MiddleCenter;
    tip.alignment = TextAlignment.Center;
    tip.transform.parent = transform;
    tip.transform.localPosition = new Vector3(App.ScreenWidth / 2 - transform.localPosition.x, App.ScreenHeight - 80 - transform.localPosition.y, -900);
    tip.AlignWords(App.ScreenWidth - 200);
    tip.FadeInOldWay(1, 0.25f);
    m_tipText = tip;

    AddTimer(TipDuration, delegate(Timer timer) {
      // A newer tip has destroyed this one already.
      if(tip == null) { return; }
      tip.FadeOutOldWay(0.25f);
      AddTimer(0.25f, delegate(Timer t) {
        if(tip != null) { Destroy(tip.gameObject); }
      });
    });
  }

  protected void ShowTipOnClick(string objName, params string[] tipIDs) {
    SetTips(GetObject<GameElement>(objName), tipIDs);
  }

  protected void ShowTipOnClick(ActiveZone zone, params string[] tipIDs) {
    SetTips(zone, tipIDs);
  }

  /// <summary>
  /// Each click shows the next tip. Calling it again for the same zone replaces its tips.
  /// </summary>
  void SetTips(GameElement zone, string[] tipIDs) {
    if(!m_tips.ContainsKey(zone)) {
      zone.onMouseClick += delegate(MouseResponder responder) {
        ShowTipInfo info;
        if(m_tips.TryGetValue(zone, out info) && !AppliesTool(zone)) { ShowTip(info.GetNext()); }
      };
    }
    m_tips[zone] = new ShowTipInfo(tipIDs);
  }

  protected void OverrideTip(ActiveZone zone, params string[] newTipIDs) {
    SetTips(zone, newTipIDs);
  }

  /// <summary>
  /// Replaces the tips of the zone whose tips include tipID.
  /// </summary>
  protected void OverrideTip(string tipID, params string[] newTipIDs) {
    foreach(KeyValuePair<GameElement, ShowTipInfo> entry in m_tips) {
      if(entry.Value.tips.Contains(tipID)) {
        m_tips[entry.Key] = new ShowTipInfo(newTipIDs);
        return;
      }
    }
  }

  protected void RemoveTip(GameElement element) {
    m_tips.Remove(element);
  }

  /// <summary>
  /// A click that applies the held tool to the zone shows no tip, whichever handler runs first.
  /// </summary>
  bool AppliesTool(GameElement zone) {
    return m_dontDropTool || TakesTool(zone, InventoryPanel.activeToolName);
  }

  /// <summary>
  /// Whether an open task of the zone is completed by applying that tool.
  /// </summary>
  internal bool TakesTool(GameElement zone, string toolName) {
    List<Task> tasks;
    if(m_activeTasks.TryGetValue(zone.name, out tasks)) {
      foreach(Task task in tasks) {
        ApplyToolTask applyTask = task as ApplyToolTask;
        if(applyTask != null && applyTask.trigger == zone && applyTask.toolName == toolName) {
          return true;
        }
      }
    }
    return false;
  }

  #endregion

  #region Items

  /// <summary>
  /// Fades the item in on a first completion, shows it at once when the task is replayed on load.
  /// </summary>
  protected void ShowItemForTask(GameElement item, Task task) {
    item.Show();
    if(!task.complete) { item.FadeIn(1); }
  }

  protected void HideItemForTask(GameElement item, Task task) {
    if(task.complete) {
      item.Hide();
    } else {
      item.FadeOutAndHide();
    }
  }

  /// <summary>
  /// A sparkle over the element, kept in its userInfo["sparkle"]; it hides with the element.
  /// </summary>
  protected void AddAttractionStar(GameElement element) {
    GameObject sparkle = new GameObject("sparkle");
    sparkle.transform.parent = element.transform;
    sparkle.transform.localPosition = new Vector3(0, 0, -1);

    Texture texture = Resources.Load("gui/sparkle") as Texture;
    Sprite star = sparkle.AddComponent<Sprite>();
    star.omitColliderAutoCreation = true;
    if(texture != null) { star.hotSpot = new Vector2(texture.width / 2, texture.height / 2); }
    star.Init(null, texture);
    star.ignoreMouse = true;

    element.userInfo["sparkle"] = sparkle;
  }

  /// <summary>
  /// Shows the card over the scene, blocking other clicks; a click on the card or anywhere else
  /// lifts the block and runs onShown.
  /// </summary>
  protected void ShowPostCard(Sprite card, Action onShown) {
    card.Show();
    card.FadeIn(1);

    Action<MouseResponder> dismiss = delegate(MouseResponder responder) {
      m_inputBlocker.Hide();
      card.onMouseClick = null;
      if(onShown != null) { onShown(); }
    };
    card.onMouseClick = dismiss;
    m_inputBlocker.onMouseClick = dismiss;
    m_inputBlocker.Show();
  }

  /// <summary>
  /// The card shrinks towards the journal button and fades, and the journal gets the page.
  /// </summary>
  protected void FlyToDiary(Sprite card, string pageID) {
    float flightTime = 0.75f;
    Vector3 target = new Vector3(App.ScreenWidth - 60, 40, card.transform.localPosition.z);

    card.gameObject.AddComponent<LocalPositionChanger>().Change(target, 0, flightTime, ChangeType.StartToEnd);
    card.gameObject.AddComponent<ScaleChanger>().Change(new Vector3(0.1f, 0.1f, 1), 0, flightTime, ChangeType.StartToEnd);
    card.FadeOutAndHide();

    Profiles.current.journal.AddPage(pageID);
  }

  protected void DragItem(GameElement item, Func<Vector2, bool> onDragFinish, Action<Vector2> onDragAbort) {
    App.DragItem(item, onDragFinish, onDragAbort);
  }

  #endregion
}

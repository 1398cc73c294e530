using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bar of owned tools at the bottom of the screen. Opening slides it up by m_openRise; it
/// opens when the mouse comes onto it or a slot (or by DoOpen) and closes when the mouse moves
/// above m_closeHeight with no tool held. A clicked tool becomes the active one and follows the
/// mouse until it is dropped back into its slot.
/// </summary>
public class InventoryPanel : GenericPanel<InventoryPanel> {
  [SerializeField]
  Vector3 m_firstSlotPos = new Vector3(180, 50, -10);
  [SerializeField]
  float m_slotStep = 90;
  [SerializeField]
  float m_slotSize = 80;
  [SerializeField]
  float m_openRise = 100;
  [SerializeField]
  float m_closeHeight = 200;

  const float MOVE_TIME = 0.3f;
  // In front of every screen, behind the cursor (-9999).
  const float HELD_Z = -9000;

  List<Sprite> m_slots = new List<Sprite>();
  List<Tool> m_slotTools = new List<Tool>();
  Sprite m_activeSlot;
  Tool m_activeTool;
  Vector3 m_closedPos;
  bool m_open;
  Vector2 m_lastMouse;

  public Tool activeTool {
    get { return m_activeTool; }
  }

  public bool open {
    get { return m_open; }
  }

  // The name of the tool the player holds, or null.
  internal static string activeToolName {
    get { return instance != null && instance.m_activeTool != null ? instance.m_activeTool.name : null; }
  }

  void Start() {
    m_closedPos = transform.localPosition;
    onMouseEnter += (panel) => { SetOpen(true); };
    Rebuild();
  }

  /// <summary>
  /// Builds the slots again from the owned tools; a tool in parts shows once all are found.
  /// </summary>
  public static void Reload() {
    if (instance != null) instance.Rebuild();
  }

  public static void DoOpen() {
    if (instance == null) return;
    Show();
    instance.SetOpen(true);
  }

  public void DropActiveTool(bool animated = false) {
    if (m_activeTool == null) return;

    Vector3 slotPos = SlotPosition(m_slots.IndexOf(m_activeSlot));
    m_activeSlot.ignoreMouse = false;
    if (animated) {
      m_activeSlot.z = slotPos.z;
      MoveTo(m_activeSlot, slotPos);
    } else {
      m_activeSlot.transform.localPosition = slotPos;
    }
    m_activeSlot = null;
    m_activeTool = null;
  }

  public override void DoUpdate(float timeDelta) {
    base.DoUpdate(timeDelta);

    Vector3 mp = App.mousePosition;
    if (m_activeSlot != null) {
      m_activeSlot.transform.position = new Vector3(mp.x, mp.y, HELD_Z);
    } else if (m_open && mp.y > m_closeHeight && (Vector2)mp != m_lastMouse) {
      SetOpen(false);
    }
    m_lastMouse = mp;
  }

  void Rebuild() {
    DropActiveTool();
    foreach (Sprite slot in m_slots) {
      Destroy(slot.gameObject);
    }
    m_slots.Clear();
    m_slotTools.Clear();

    foreach (Tool tool in Tools.Owned()) {
      if (tool.piecesFound < tool.pieces) continue;

      GameObject obj = new GameObject("slot_" + tool.name);
      obj.transform.parent = transform;
      // The box is the slot's hit area, so the sprite makes no mesh collider of its own.
      BoxCollider box = obj.AddComponent<BoxCollider>();
      box.size = new Vector3(m_slotSize, m_slotSize, 0);
      Sprite slot = obj.AddComponent<Sprite>();
      slot.Init(null, tool.icon);
      slot.HotSpotToCenter();
      slot.hitTestBoundsOnly = true;
      slot.transform.localPosition = SlotPosition(m_slots.Count);
      slot.onMouseClick += PickTool;
      slot.onMouseEnter += (s) => { SetOpen(true); };
      // Like the rest of a hidden panel, but not hidden on its own: showing the panel shows it.
      if (!((GameElement)this).visible) {
        slot.renderer.enabled = false;
        box.enabled = false;
      }

      m_slots.Add(slot);
      m_slotTools.Add(tool);
    }
  }

  Vector3 SlotPosition(int index) {
    return m_firstSlotPos + new Vector3(index * m_slotStep, 0, 0);
  }

  void PickTool(MouseResponder responder) {
    DropActiveTool(true);
    m_activeSlot = (Sprite)responder;
    m_activeTool = m_slotTools[m_slots.IndexOf(m_activeSlot)];
    LocalPositionChanger moving = m_activeSlot.GetComponent<LocalPositionChanger>();
    if (moving != null) Destroy(moving);
    // The held icon must not catch the clicks meant for what lies under the mouse.
    m_activeSlot.ignoreMouse = true;
    Scene.m_dontDropTool = true;
  }

  void SetOpen(bool open) {
    if (open == m_open) return;
    m_open = open;
    MoveTo(this, open ? m_closedPos + new Vector3(0, m_openRise, 0) : m_closedPos);
  }

  // A move still running is replaced, so two never pull the same object.
  static void MoveTo(Component target, Vector3 to) {
    LocalPositionChanger moving = target.GetComponent<LocalPositionChanger>();
    if (moving != null) Destroy(moving);
    target.gameObject.AddComponent<LocalPositionChanger>().Change(to, 0, MOVE_TIME, ChangeType.StartToEnd);
  }
}

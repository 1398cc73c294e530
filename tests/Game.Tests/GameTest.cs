using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The shared fixture: a fresh world and game for each test, started as the host starts it, with the
// levels a test builds (their root object, its serialized fields filled with blank objects named
// after them, and the named children its class looks up).
public abstract class GameTest : IDisposable {
  protected readonly List<string> levels = new List<string>();
  protected readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
  protected readonly string home = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
  readonly StringWriter m_out = new StringWriter(), m_err = new StringWriter();
  int m_placed;

  protected GameTest() {
    Engine.Reset();
    ResetStatics();
    Directory.CreateDirectory(home);
    Environment.SetEnvironmentVariable("HOME", home);
    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
    Application.dataPath = Path.Combine(home, "Data");
    System.Console.SetOut(m_out);
    System.Console.SetError(m_err);
    Engine.levelLoader = delegate(string name) {
      levels.Add(name);
      Action build;
      if (builders.TryGetValue(name, out build)) build();
    };
    Level<IngamePanel>("ingame_panel", null, "hint_marker", "button_hint", "button_journal", "button_menu");
    // The panels lie in front of the scenes, as a minigame's back portal (z -990) expects.
    Level<InventoryPanel>("inventory_panel", delegate(InventoryPanel s) { s.z = -1000; });
    Level<HiddenObjectPanel>("hidden_object_panel");
    Level<MinigamePanel>("minigame_panel", delegate(MinigamePanel s) {
      s.z = -1000;
      Child<Button>(s, "button_skip");
    });
    Level<PauseScreen>("pause_screen");
    Level<MessageDialog>("message_dialog");
    Level<ToolFoundScreen>("tool_found_screen", delegate(ToolFoundScreen s) {
      Child<TextMesh>(s, "title");
      Child<TextMesh>(s, "yhvf");
    });
  }

  // The tower's levels, which several files play.
  protected void Towers() {
    Level<Scene_20_tower_downstairs>("20_tower_downstairs", null, "tip_ladder", "portal_back", "portal_forward", "zone_zoom_barrel", "zone_zoom_rope");
    Level<Scene_21_tower_upstairs>("21_tower_upstairs", null, "portal_up", "portal_down", "zone_zoom_window", "tip_torch");
    Level<Scene_21_zoom_window>("21_zoom_window");
  }

  // Starts the game as the host does and lets the first frames run.
  protected void Start() {
    Program.CreateAppRoot();
    Step(2);
  }

  // Quits as the host does (OnApplicationQuit, then every object destroyed) and starts the game
  // again with its statics afresh, over the files it saved.
  protected void Restart() {
    Action<string> loader = Engine.levelLoader;
    Engine.SendMessageToAll("OnApplicationQuit", null);
    Engine.Reset();
    Engine.levelLoader = loader;
    ResetStatics();
    Start();
  }

  // Starts the game and a new game at that level, with the panels, as the main menu's play does.
  protected void Play(string level) {
    Start();
    if (Profiles.current == null) Profiles.AddProfile("player", true);
    App.StartPlaying(level);
    Step(2);
  }

  // Starts the game showing this level alone.
  protected T Load<T>(string level, Action<T> setup = null, params string[] children) where T : MonoBehaviour {
    Level<T>(level, setup, children);
    Start();
    App.LoadLevel(level);
    Step(2);
    return Find<T>(level);
  }

  // Leaves the level and comes back once the old one is gone.
  protected void Reload(string level) {
    App.LoadLevel("elsewhere");
    Wait(0.6f);
    App.LoadLevel(level);
    Wait(0.6f);
  }

  // A click beside a zoom's content closes it; it then fades out.
  protected void CloseZoom() {
    Click(new Vector2(1000, 700));
    Wait(0.5f);
  }

  // The tool-found screen on top names the tool; a click beside it closes it, the tool left in the
  // inventory.
  protected void Found(string tool) {
    ToolFoundScreen s = (ToolFoundScreen)top;
    Assert.Equal(Tools.Get(tool).localizedName, s.m_toolNameTitle.text);
    Click(s.m_fade);
    Wait(0.5f);
    Assert.True(Tools.HaveAlive(tool));
  }

  // Puts the tool into the inventory and picks it up from its slot.
  protected void Hold(string tool) {
    Tools.Add(tool);
    InventoryPanel.Reload();
    Step();
    Click(InventoryPanel.instance.transform.FindChild("slot_" + tool));
  }

  protected T Child<T>(Component parent, string name) where T : Component {
    return (T)Blank(typeof(T), name, parent.transform);
  }

  public void Dispose() {
    Engine.Reset();
    Directory.Delete(home, true);
    System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
    System.Console.SetError(new StreamWriter(System.Console.OpenStandardError()) { AutoFlush = true });
    // Any exception the game threw in a frame fails the test.
    if (m_err.ToString() != "") Assert.Fail(m_err.ToString());
  }

  protected string log { get { return m_out.ToString(); } }

  protected string last { get { return levels[levels.Count - 1]; } }

  protected static Screen top { get { return App.screenStack.Top(); } }

  protected static T Find<T>(string name) where T : Component {
    return GameObject.Find(name).GetComponent<T>();
  }

  protected static GameElement Zone(string name) {
    return Find<GameElement>(name);
  }

  // A part of the top screen, a click on it, the text of a dialog and of the tip shown.
  protected static T Part<T>(string name) where T : Component {
    return top.transform.FindChild(name).GetComponent<T>();
  }

  protected void Tap(string name) {
    Click(top.transform.FindChild(name));
  }

  protected static string Text() {
    return Part<TextMesh>("m_textMesh").text;
  }

  protected static string tip { get { return Find<TextMesh>("tip").text; } }

  // Content above the inventory bar and a minigame's back portal, which lie along the bottom.
  protected static void Raise(Component root) {
    root.transform.localPosition = new Vector3(0, 200, 0);
  }

  protected static void Set(object o, string field, object value) {
    o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
  }

  protected void Step(int frames = 1, float dt = 1f / 60) {
    for (int i = 0; i < frames; i++) Engine.Step(dt);
  }

  protected void Wait(float seconds) {
    Step((int)(seconds * 60) + 1);
  }

  protected void Type(string line) {
    Input.inputString = line + "\n";
    Step();
  }

  protected void MoveTo(Vector2 p) {
    Input.mousePosition = new Vector3(p.x, p.y, 0);
    Step();
  }

  protected void Press(int button, bool down) {
    Input.SetMouseButton(button, down);
    Step();
  }

  // Ends a frame after the release, so that what the click loads has started.
  protected void Click(Vector2 p, int button = 0) {
    MoveTo(p);
    Press(button, true);
    Press(button, false);
    Step();
  }

  protected void Click(Component c, int button = 0) {
    Vector3 p = c.transform.position;
    Click(new Vector2(p.x, p.y), button);
  }

  // Registers a level whose root object carries T; `setup` fills in what the test needs before the
  // object wakes.
  protected void Level<T>(string name, Action<T> setup = null, params string[] children) where T : MonoBehaviour {
    builders[name] = delegate() {
      GameObject go = new GameObject(name);
      go.active = false;
      T root = go.AddComponent<T>();
      foreach (string child in children) Blank(typeof(ActiveZone), child, go.transform);
      Fill(root, go.transform);
      if (setup != null) setup(root);
      go.active = true;
    };
  }

  // Serialized fields of a component type (or GameObject) left empty get a blank object named after
  // the field, each at its own place so that a click reaches only it.
  protected void Fill(object owner, Transform parent) {
    for (Type t = owner.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType) {
      foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
        bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        if (!serialized || f.GetValue(owner) != null) continue;
        if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(owner, Blank(f.FieldType, f.Name, parent));
        else if (f.FieldType == typeof(GameObject)) f.SetValue(owner, Blank(typeof(Transform), f.Name, parent).gameObject);
      }
    }
  }

  protected Component Blank(Type type, string name, Transform parent) {
    GameObject go = new GameObject(name);
    go.active = false;
    go.transform.parent = parent;
    go.transform.localPosition = new Vector3(40 + m_placed % 12 * 80, 40 + m_placed / 12 * 80, 0);
    m_placed++;
    Component c = type == typeof(Transform) ? go.transform : (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null);
    if (c is MouseResponder && !(c is Sprite)) go.AddComponent<BoxCollider>().size = new Vector3(60, 60, 0);
    if (c is TextMesh) go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("GUI/Text Shader"));
    Sprite sprite = c as Sprite;
    if (sprite != null) {
      sprite.Init(null, Resources.Load("vexi_shared_res/tools/dummy_item") as Texture);
      sprite.width = sprite.height = 60;
      sprite.hotSpot = new Vector2(30, 30);
      sprite.Resize();
    }
    go.active = true;
    return c;
  }

  // The game keeps its state in statics (App, GameState, panels...): each test starts them afresh,
  // zeroed, then set again by their type's initializer (run directly: Invoke will not run it twice).
  static unsafe void ResetStatics() {
    List<Type> types = new List<Type>(typeof(App).Assembly.GetTypes());
    foreach (Type t in typeof(App).Assembly.GetTypes()) {
      for (Type b = t.BaseType; b != null; b = b.BaseType) {
        if (b.IsGenericType && !b.ContainsGenericParameters && !types.Contains(b)) types.Add(b);
      }
    }
    foreach (Type t in types) {
      if (t.ContainsGenericParameters) continue;
      foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
        if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
      }
      if (t.TypeInitializer != null && !t.IsGenericType) ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())();
    }
  }
}

/*
 * Runs the whole game from one Unity component. Awake hooks native window events, decides whether
 * windowed mode is allowed from the screen height and the saved profile, loads localization,
 * builds the cursor set, registers inventory tools and console commands, and then opens the first
 * screen. Each frame DoUpdate scales the raw mouse position into a fixed 1024x768 space, ray-casts
 * along +z to find the MouseResponder with the lowest z, and sends it enter, leave, move and
 * button events; when nothing is hit, the top screen of the shared ScreenStack gets them. The
 * shown cursor comes from a stack of cursor types with an optional override above it, and
 * _SetCursor applies the result to a sprite cursor or the OS cursor. Mouse tracking and item
 * dragging run as coroutines that set s_trackingMouse, which pauses normal hover and click
 * dispatch until the left button is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.IO;
using System.Text;
using System.Xml;

public class App : MonoBehaviourEx
{
    /// <summary>
    /// Signature of the parameterless callback the native window hook calls when the user asks to
    /// switch between fullscreen and windowed mode.
    /// </summary>
    public delegate void FullScreenCallback();
    /// <summary>
    /// The delegate is held in a static field so it stays reachable for as long as the native side
    /// keeps the callback; a delegate referenced only by the interop call could be
    /// garbage-collected while native code still calls it.
    /// </summary>
    public static FullScreenCallback fsCBKDel = new FullScreenCallback(FullscreenModeChanged);

    /// <summary>
    /// Guards the two fullscreen message dialogs so only one is open at a time; each dialog's close
    /// callback clears it again.
    /// </summary>
    static bool s_fullscreenForbiddenShown = false;
    /// <summary>
    /// Set in Awake when the screen is shorter than ScreenHeight. Init reads it so a loaded profile
    /// still cannot turn windowed mode back on.
    /// </summary>
    static bool s_startedInLowRes = false;
    /// <summary>
    /// Set by Init when a loaded profile asked for windowed mode but a low resolution forces
    /// fullscreen. Awake then shows the forcing-fullscreen message after InitEx.
    /// </summary>
    static bool s_showFSWarningOnStartup = false;
    /// <summary>
    /// Exposed through windowedModeAllowed; FullscreenModeChanged toggles the display mode only
    /// while this is true.
    /// </summary>
    static bool s_WindowedModeAllowed = true;

    /// <summary>
    /// OS default cursor handle from the native hook, filled in Awake; it stays null if that call
    /// threw.
    /// </summary>
    static IntPtr? s_defaultSystemCursor = null;

    #region dlls
    [DllImport("user32.dll")]
    protected static extern IntPtr GetForegroundWindow();

    [DllImport("USER32.DLL")]
    protected static extern bool ShowWindow(System.IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr LoadCursorFromFile(string filename);

    [DllImport("user32.dll")]
    private static extern IntPtr SetCursor(IntPtr cursor);

    /// <summary>
    /// The win32_proc_* functions come from a native window-events library. Awake and OnDestroy
    /// wrap their calls in try/catch, so a missing library there is only logged.
    /// </summary>
    [DllImport("U3DWindowEventsControl.dll")]
    private static extern void win32_proc_set_cursor(IntPtr cursor);

    [DllImport("U3DWindowEventsControl.dll")]
    private static extern IntPtr win32_proc_get_cursor();

    [DllImport("U3DWindowEventsControl.dll")]
    private static extern IntPtr win32_proc_get_default_cursor();

    [DllImport("user32.dll")]
    static extern IntPtr GetCursor();

    [DllImport("U3DWindowEventsControl")]
    protected static extern void win32_proc_set_fullscreen_callback(FullScreenCallback clbck);

    [DllImport("U3DWindowEventsControl")]
    protected static extern bool win32_proc_intercept_init();

    [DllImport("U3DWindowEventsControl")]
    protected static extern void win32_proc_intercept_release();
    #endregion

    /// <summary>
    /// Tracks focus so repeated focus-loss events load the pause screen only once, and focus gain
    /// pops it only after a recorded loss.
    /// </summary>
    bool m_haveFocus = true;

    /// <summary>
    /// Set in Awake before InitEx. PrepareCursors parents every cursor under this object, and
    /// delayed loads and coroutines run on it, so those static calls need Awake to have run first.
    /// </summary>
    static App s_instance = null;
    #region screens stack elements
    /// <summary>
    /// Created lazily by Init or by the screenStack property; LoadLevel, LoadLevelAsync and
    /// LoadScreenAsync use it directly.
    /// </summary>
    static ScreenStack s_screenStack = null;

    /// <summary>
    /// Responder that last got MouseEntered. Each frame it is compared with the new hit, which
    /// decides whether MouseLeft, MouseEntered or MouseMoved is sent.
    /// </summary>
    static MouseResponder s_objUnderMouse = null;

    /// <summary>
    /// Mouse position from the previous frame, in 1024x768 space; MouseMoved is sent only when the
    /// new position differs from it.
    /// </summary>
    static Vector2 s_mousePosition = new Vector2(0, 0);

    /// <summary>
    /// When null, any responder under the mouse gets button events. When set, only the listed
    /// responders do. LoadLevel resets it to null.
    /// </summary>
    static List<MouseResponder> s_targetResponders = null;
    #endregion
    #region cursor
    /// <summary>
    /// Cursor component of the selected type; null when the selected type has no entry in
    /// s_cursors.
    /// </summary>
    static Cursor s_currentCursor = null;
    /// <summary>
    /// When true, the sprite cursor is hidden each frame and _SetCursor sets the OS cursor instead.
    /// Changing the flag affects the OS cursor only at the next cursor type change.
    /// </summary>
    static bool s_useSystemCursor = false;

    /// <summary>
    /// Type last applied by _SetCursor. Its initial null makes the first _SetCursor call apply even
    /// if the type would otherwise compare equal.
    /// </summary>
    static Cursor.Type? s_currentCursorType = null;
    /// <summary>
    /// When set, this type wins over whatever type is on top of s_cursorStack.
    /// </summary>
    static Cursor.Type? s_cursorOverride = null;

    /// <summary>
    /// Stack of pushed cursor types; _InitCursors recreates it with Default at the bottom.
    /// </summary>
    static Stack<Cursor.Type> s_cursorStack;
    /// <summary>
    /// One hidden GameObject with a Cursor component per type, filled by PrepareCursors.
    /// </summary>
    static Dictionary<Cursor.Type, GameObject> s_cursors;
    #endregion
    #region drag
    /// <summary>
    /// Drag state set by DragItem and read by the DoDragItem coroutine; the item and the finish
    /// callback are cleared when the drag ends.
    /// </summary>
    static GameElement s_draggedItem;
    static Func<Vector2, bool> s_onDragFinish;
    static Action<Vector2> s_onDragAbort;
    #endregion

    #region initialization
    /// <summary>
    /// When true, InitEx loads the three gameplay panels additively before Init and does not open
    /// the first screen.
    /// </summary>
    public static bool SkipLevelLoading = false;

    /// <summary>
    /// Startup sequence called from Awake once s_instance is set. Localization comes first because
    /// _RegisterToolEx reads localized tool names. PrepareCursors must run before Init, because
    /// _InitCursors pushes Default and _SetCursor can select it only if the dictionary already
    /// holds it. Console commands are registered after Init, and the first screen opens last.
    /// </summary>
    static void InitEx()
    {
        bool loadFromSavePath = false;
        // load localization
        if (loadFromSavePath)
        {
            XmlDocument xml = new XmlDocument();
            string path = Path.Combine(Profiles.GetSavePath(), Path.Combine(Application.dataPath, "../localization.xml"));
            xml.Load(path);
            Localization.Init(xml);
        }
        else
        {
            Localization.Init("text/de");
        }

        // initialize needful components

        PrepareCursors();

        // Needs Localization initialized, since each tool reads its localized name from the
        // "tools" section.
        _RegisterTools();

        if (SkipLevelLoading)
        {
            Application.LoadLevelAdditive("ingame_panel");
            Application.LoadLevelAdditive("inventory_panel");
            Application.LoadLevelAdditive("hidden_object_panel");
        }

        // Creates the screen stack, mouse scale and cursor stack, and loads and applies the
        // profile, which may force fullscreen.
        Init();

        _RegisterConsoleCommands();

        if (!SkipLevelLoading)
        {
            // Opens the first screen. RESELLER returns false in the shown code, so the
            // non-reseller logo screen is the one loaded.
            Action<MessageDialog> clbck = (MessageDialog msg) =>
            {
                if (RESELLER)
                    LoadScreen("reseller_logo");
                else
                    LoadScreen("PellaRaLogo");
            };

            // Without audio, a "no sound card" message is shown first and the first screen opens
            // from its callback; with audio, the callback runs at once with a null dialog.
            if (!AudioSystem.AudioEnabled)
                MessageDialog.DoShow("message_dialog", Localization.GetString("no_sound_card"), clbck, 9.0f);
            else
                clbck(null);
        }
    }

    /// <summary>
    /// Builds every cursor type as a hidden child of App and stores it in s_cursors. Animated types
    /// use a sheet of colsCount by rowsCount cells with framesCount frames; for example, the
    /// movement cursors use 4 by 3, giving their 12 frames. Zoom, the movement cursors and
    /// HandAnimated also get an OS cursor loaded from dataPath/system_cursors. Default, Hand,
    /// PunishIn and PunishOut have none, so in system-cursor mode _SetCursor falls back to the
    /// default OS cursor for them. Dictionary.Add throws on a duplicate key, so each type may
    /// appear only once here.
    /// </summary>
    static void PrepareCursors()
    {
        s_cursors = new Dictionary<Cursor.Type, GameObject>();

        Cursor cursor;
        GameObject obj;
        //common cursor
        obj = new GameObject("GlobalCursorDefault");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(4.0f, 66.0f);
        cursor.Init(null, Resources.Load("gui/cursor/default") as Texture2D);
        cursor.Hide();
        // Parenting under App needs s_instance, so this must not run before Awake assigns it.
        obj.transform.parent = s_instance.transform;
        s_cursors.Add(Cursor.Type.Default, obj);

        obj = new GameObject("GlobalCursorZoom");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(34.0f, 57.0f);
        cursor.Init(null, Resources.Load("gui/cursor/zoom") as Texture2D);
        cursor.Hide();
        // The handle from the .cur file is what _SetCursor passes to the OS when useSystemCursor
        // is on.
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/system_cursors/Magnify.cur");
        s_cursors.Add(Cursor.Type.Zoom, obj);
        obj.transform.parent = s_instance.transform;

        //movement cursors
        //left
        obj = new GameObject("GlobalCursorLeft");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(74.0f - 1, 34.0f);
        cursor.Init(null, Resources.Load("gui/cursor/left") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 4;
        cursor.rowsCount = 3;
        cursor.framesCount = 12;
        cursor.FPS = 12.0f;
        // Resize runs after the sheet layout is set, so it sees the 4 by 3 grid and not the
        // defaults.
        cursor.Resize();
        // The movement cursors are drawn at three quarters of their sheet frame size.
        cursor.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        // Movement cursors loop their 12 frames back and forth on their own; HandAnimated instead
        // cycles start to end.
        cursor.m_autoPlayType = ChangeType.PingPongCycled;
        obj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/system_cursors/Left.cur");
        s_cursors.Add(Cursor.Type.MoveLeft, obj);

        //right
        obj = new GameObject("GlobalCursorRight");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(36.0f, 34.0f);
        cursor.Init(null, Resources.Load("gui/cursor/right") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 4;
        cursor.rowsCount = 3;
        cursor.framesCount = 12;
        cursor.FPS = 12.0f;
        cursor.Resize();
        cursor.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        cursor.m_autoPlayType = ChangeType.PingPongCycled;
        obj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/system_cursors/Right.cur");
        s_cursors.Add(Cursor.Type.MoveRight, obj);

        //up
        obj = new GameObject("GlobalCursorUp");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(38.0f, 39.0f);
        cursor.Init(null, Resources.Load("gui/cursor/up") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 4;
        cursor.rowsCount = 3;
        cursor.framesCount = 12;
        cursor.FPS = 12.0f;
        cursor.Resize();
        cursor.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        cursor.m_autoPlayType = ChangeType.PingPongCycled;
        obj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/system_cursors/Up.cur");
        s_cursors.Add(Cursor.Type.MoveUp, obj);

        //down
        obj = new GameObject("GlobalCursorDown");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(37.0f, 62.0f);
        cursor.Init(null, Resources.Load("gui/cursor/down") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 4;
        cursor.rowsCount = 3;
        cursor.framesCount = 12;
        cursor.FPS = 12.0f;
        cursor.Resize();
        cursor.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        cursor.m_autoPlayType = ChangeType.PingPongCycled;
        cursor.Hide();
        obj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/system_cursors/Down.cur");
        s_cursors.Add(Cursor.Type.MoveDown, obj);

        //left up
        obj = new GameObject("GlobalCursorLeftUp");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(58.0f, 34.0f);
        cursor.Init(null, Resources.Load("gui/cursor/left_up") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 4;
        cursor.rowsCount = 3;
        cursor.framesCount = 12;
        cursor.FPS = 12.0f;
        cursor.Resize();
        cursor.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        cursor.m_autoPlayType = ChangeType.PingPongCycled;
        obj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/system_cursors/LeftUp.cur");
        s_cursors.Add(Cursor.Type.MoveLeftUp, obj);

        //right up
        obj = new GameObject("GlobalCursorRightUp");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(36.0f, 35.0f);
        cursor.Init(null, Resources.Load("gui/cursor/right_up") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 4;
        cursor.rowsCount = 3;
        cursor.framesCount = 12;
        cursor.FPS = 12.0f;
        cursor.Resize();
        cursor.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        cursor.m_autoPlayType = ChangeType.PingPongCycled;
        obj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/system_cursors/RightUp.cur");
        s_cursors.Add(Cursor.Type.MoveRightUp, obj);

        //left down
        obj = new GameObject("GlobalCursorLeftDown");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(56.0f, 41.0f);
        cursor.Init(null, Resources.Load("gui/cursor/left_down") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 4;
        cursor.rowsCount = 3;
        cursor.framesCount = 12;
        cursor.FPS = 12.0f;
        cursor.Resize();
        cursor.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        cursor.m_autoPlayType = ChangeType.PingPongCycled;
        obj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/system_cursors/LeftDown.cur");
        s_cursors.Add(Cursor.Type.MoveLeftDown, obj);

        //right down
        obj = new GameObject("GlobalCursorRightDown");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(35.0f, 41.0f);
        cursor.Init(null, Resources.Load("gui/cursor/right_down") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 4;
        cursor.rowsCount = 3;
        cursor.framesCount = 12;
        cursor.FPS = 12.0f;
        cursor.Resize();
        cursor.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        cursor.m_autoPlayType = ChangeType.PingPongCycled;
        obj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/system_cursors/RightDown.cur");
        s_cursors.Add(Cursor.Type.MoveRightDown, obj);


        obj = new GameObject("GlobalCursorHand");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(17.0f, 39.0f);
        cursor.Init(null, Resources.Load("gui/cursor/hand") as Texture2D);
        cursor.Hide();
        obj.transform.parent = s_instance.transform;
        s_cursors.Add(Cursor.Type.Hand, obj);

        obj = new GameObject("GlobalCursorHandAnimated");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(24.0f, 36.0f);
        cursor.Init(null, Resources.Load("gui/cursor/hand_anim") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 4;
        cursor.rowsCount = 4;
        cursor.framesCount = 16;
        cursor.FPS = 12.0f;
        cursor.Resize();
        cursor.m_autoPlayType = ChangeType.StartToEndCycled;
        obj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/system_cursors/Hand.cur");
        s_cursors.Add(Cursor.Type.HandAnimated, obj);

        // The punish cursors use ChangeType.None, so they do not auto-play; they hold 6 frames on
        // a 3 by 2 sheet at 32 FPS and share the default cursor's hot spot.
        obj = new GameObject("PunishIn");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(4.0f, 66.0f);
        cursor.Init(null, Resources.Load("gui/cursor/default_in") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 3;
        cursor.rowsCount = 2;
        cursor.framesCount = 6;
        cursor.FPS = 32.0f;
        cursor.Resize();
        cursor.m_autoPlayType = ChangeType.None;
        obj.transform.parent = s_instance.transform;
        s_cursors.Add(Cursor.Type.PunishIn, obj);

        obj = new GameObject("PunishOut");
        cursor = obj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(4.0f, 66.0f);
        cursor.Init(null, Resources.Load("gui/cursor/default_out") as Texture2D);
        cursor.Hide();
        cursor.colsCount = 3;
        cursor.rowsCount = 2;
        cursor.framesCount = 6;
        cursor.FPS = 32.0f;
        cursor.Resize();
        cursor.m_autoPlayType = ChangeType.None;
        obj.transform.parent = s_instance.transform;
        s_cursors.Add(Cursor.Type.PunishOut, obj);
    }

    /// <summary>
    /// Enters gameplay. It stops music and ambient noise, loads each panel scene only if that panel
    /// has no instance yet, so repeated calls do not duplicate panels, then loads the profile's
    /// last level. If there is no profile or its lastLevel is empty, it loads defaultLevelName.
    /// </summary>
    public static void StartPlaying(string defaultLevelName = "00_intro")
    {
        AudioSystem.StopMusic();
        AudioSystem.StopInternoise();

        if (IngamePanel.instance == null)
        {
            Application.LoadLevelAdditive("ingame_panel");
        }
        else
        {
            // An existing in-game panel is shown again and its hint cooldown is restored from
            // GameState. SetIfNot seeds the value with 0 the first time, so the cast below always
            // finds a float.
            IngamePanel.ShowDynamically();
            GameState.SetIfNot("hint_cooldown", 0f);
            IngamePanel.instance.hintCooldown = (float)GameState.Get("hint_cooldown");
        }

        if (InventoryPanel.instance == null)
        {
            Application.LoadLevelAdditive("inventory_panel");
        }

        if (HiddenObjectPanel.instance == null)
        {
            Application.LoadLevelAdditive("hidden_object_panel");
        }

        if (MinigamePanel.instance == null)
        {
            Application.LoadLevelAdditive("minigame_panel");
        }

        if (Profiles.current != null && Profiles.current.lastLevel.Length > 0)
        {
            LoadLevel(Profiles.current.lastLevel);
        }
        else
        {
            LoadLevel(defaultLevelName);
        }
    }

    /// <summary>
    /// Registers every inventory tool under its name. The number before the first underscore
    /// selects the resource folder. Tools registered with a count above one need that many pieces.
    /// </summary>
    static void _RegisterTools()
    {
        _RegisterToolEx("01_key");
        _RegisterToolEx("01_compass");
        _RegisterToolEx("01_stone");
        _RegisterToolEx("01_grapnel");

        _RegisterToolEx("02_powder_flask_full");
        _RegisterToolEx("02_oar");
        _RegisterToolEx("02_cork");
        _RegisterToolEx("03_laddle");
        _RegisterToolEx("03_matches");
        _RegisterToolEx("03_lock_part");
        _RegisterToolEx("03_balls");
        _RegisterToolEx("05_nails");
        _RegisterToolEx("05_ruler");
        _RegisterToolEx("05_bolt_cutters");
        _RegisterToolEx("06_chisel");
        _RegisterToolEx("06_dry_resin");
        _RegisterToolEx("06_lighthouse_sign");
        _RegisterToolEx("06_saw");
        _RegisterToolEx("07_binoculars");
        _RegisterToolEx("07_knife");
        _RegisterToolEx("07_rake");
        _RegisterToolEx("08_beam");
        _RegisterToolEx("08_hammer");
        _RegisterToolEx("09_capsule");
        _RegisterToolEx("09_pliers");
        _RegisterToolEx("09_powder_flask");

        _RegisterToolEx("09_ship_ladder");
        _RegisterToolEx("10_boat_hook");
        _RegisterToolEx("10_wick");
        _RegisterToolEx("10_dice");
        _RegisterToolEx("10_compass");
        _RegisterToolEx("11_boards");

        _RegisterToolEx("12_handle");
        _RegisterToolEx("12_oiler");
        _RegisterToolEx("12_pick_axe");
        _RegisterToolEx("13_window_lock");
        _RegisterToolEx("13_puzzle_part");
        _RegisterToolEx("14_compass");
        _RegisterToolEx("14_pages");
        _RegisterToolEx("14_empty_mug");
        _RegisterToolEx("14_mug_of_water");
        _RegisterToolEx("14_ring");
        _RegisterToolEx("05_shovel");
        _RegisterToolEx("15_magnets");
        _RegisterToolEx("15_secateurs");
        _RegisterToolEx("17_hatch_ring");
        _RegisterToolEx("17_coal");

        _RegisterToolEx("18_valve");
        _RegisterToolEx("18_ship");
        _RegisterToolEx("18_bolt");
        _RegisterToolEx("18_boil");
        _RegisterToolEx("18_lever");
        _RegisterToolEx("18_stone_eye");
        _RegisterToolEx("18_stove_handle");

        _RegisterToolEx("19_firewood");
        _RegisterToolEx("19_corkscrew");
        _RegisterToolEx("19_helmet");
        _RegisterToolEx("19_scoop");
        _RegisterToolEx("20_tape");
        _RegisterToolEx("20_rope");
        _RegisterToolEx("20_torch");
        _RegisterToolEx("20_brush");
        _RegisterToolEx("21_hook");

        // Registered with 5 pieces; AddToolCommand marks all of them found at once.
        _RegisterToolEx("23_puzzle_block", 5);
        _RegisterToolEx("23_sign_key_part");
        _RegisterToolEx("23_rope_ladder");
        _RegisterToolEx("23_rag");
        _RegisterToolEx("24_screwdriver");
        _RegisterToolEx("26_key");
        _RegisterToolEx("26_sign_key_part");
        _RegisterToolEx("27_sign_key_part");
        _RegisterToolEx("27_jewels_chain");
        _RegisterToolEx("28_resin");
        _RegisterToolEx("28_gas_jet_cap");
        _RegisterToolEx("28_gas_jet");
        _RegisterToolEx("28_chest_key");
        _RegisterToolEx("28_explosive");
        _RegisterToolEx("29_jewel");
        _RegisterToolEx("29_wet_rag");
        _RegisterToolEx("31_button");
        _RegisterToolEx("31_lamp");
        _RegisterToolEx("32_stone_eye");
        _RegisterToolEx("32_ring");
        _RegisterToolEx("100_ribbon");
        _RegisterToolEx("102_cannonball");
        _RegisterToolEx("102_cube", 4);
        _RegisterToolEx("102_hose");
        _RegisterToolEx("103_brick");
        _RegisterToolEx("103_burning_torch");
        _RegisterToolEx("103_skull_key");
        _RegisterToolEx("104_empty_canister");
        _RegisterToolEx("104_engine");
        _RegisterToolEx("104_match");
        _RegisterToolEx("104_tap");
        _RegisterToolEx("105_crowbar");
        _RegisterToolEx("105_fuel");
        _RegisterToolEx("105_heavy_sack");
        _RegisterToolEx("105_gong");
        _RegisterToolEx("106_burning_match");
        _RegisterToolEx("106_needle_thread");
        _RegisterToolEx("106_patch");
        _RegisterToolEx("106_screwdriver");
        _RegisterToolEx("107_empty_sack");
        _RegisterToolEx("108_funnel");
        _RegisterToolEx("108_mallet");
        _RegisterToolEx("109_stick");
        _RegisterToolEx("111_propeller_screw");
        _RegisterToolEx("111_anchor");
        _RegisterToolEx("113_cord");
        _RegisterToolEx("114_glass_knife");
    }

    /// <summary>
    /// Builds the resource path from the name's prefix. For example, "03_matches" gives
    /// "tools/03/03_matches" for the picture and "tools/03/03_matches_icon" for the icon. A name
    /// without an underscore makes IndexOf return -1, and Substring then throws. A missing icon or
    /// picture is replaced by the shared dummy textures, so registration still succeeds.
    /// </summary>
    static Tool _RegisterToolEx(string toolName, int pieces)
    {
        string path = "tools/" + toolName.Substring(0, toolName.IndexOf('_')) + "/" + toolName;

        Texture tex_icon = Resources.Load(path + "_icon") as Texture;

        if (tex_icon == null)
            tex_icon = Resources.Load("vexi_shared_res/tools/dummy_item_icon") as Texture;

        Texture tex = Resources.Load(path) as Texture;
        if (tex == null)
            tex = Resources.Load("vexi_shared_res/tools/dummy_item") as Texture;

        Tool tool = new Tool(toolName, tex_icon, tex);
        tool.localizedName = Localization.GetString(toolName, "tools");
        tool.pieces = pieces;

        Tools.RegisterTool(tool);

        return tool;
    }

    /// <summary>
    /// Single-piece tools, which are almost all of the list.
    /// </summary>
    static Tool _RegisterToolEx(string toolName)
    { return _RegisterToolEx(toolName, 1); }

    /// <summary>
    /// Each handler gets the split console input with the command word at index 0, so arguments
    /// start at index 1. The string it returns is the console's reply.
    /// </summary>
    static void _RegisterConsoleCommands()
    {
        Console.RegisterCommand("loadlevel", LoadLevelCommand);
        Console.RegisterCommand("addtool", AddToolCommand);
        Console.RegisterCommand("resetstates", ResetGameStatesCommand);
        Console.RegisterCommand("setstate", SetGameState);
        Console.RegisterCommand("loggamestates", LogGameStates);
        Console.RegisterCommand("win", WinLevelCommand);
        Console.RegisterCommand("openinventory", OpenInventoryCommand);
        Console.RegisterCommand("gettools", GetTools);
    }

    /// <summary>
    /// Collects the tool name of every ApplyToolTask in the top scene's active tasks and hands them
    /// to AddToolCommand. Slot 0 holds "addtool " so the names start at index 1, as that handler
    /// expects. A Count above 1 means at least one tool was found. A name listed twice is added
    /// once and then reported as already found.
    /// </summary>
    static string GetTools(string[] commandInput)
    {
        List<string> l = new List<string>();

        Scene scene = screenStack.Top() as Scene;

        if (scene != null)
        {
            l.Add("addtool ");

            foreach (KeyValuePair<string, List<Task>> kvp in scene.activeTasks)
            {
                foreach (Task t in kvp.Value)
                {
                    if (t is ApplyToolTask)
                        l.Add(((ApplyToolTask)t).toolName);
                }
            }

            if (l.Count > 1)
                return AddToolCommand(l.ToArray());
        }

        return "no active tools";
    }

    static string ResetGameStatesCommand(string[] commandInput)
    {
        GameState.Reset();
        return "resetting game states";
    }

    /// <summary>
    /// Parses the value as bool, then as float, then stores it as a string. For example, "setstate
    /// door true" stores a bool, "setstate door 1" fails bool.Parse and stores the float 1, and
    /// "setstate door open" stores the string.
    /// </summary>
    static string SetGameState(string[] commandInput)
    {
        if (commandInput.Length < 3) return "not enough arguments";
        string state_name = commandInput[1];
        try
        {
            bool val = bool.Parse(commandInput[2]);

            GameState.Set(state_name, val);

            return "setting state " + state_name + " to " + val + " as bool";
        }
        catch (System.Exception) { }

        try
        {
            float val = float.Parse(commandInput[2]);

            GameState.Set(state_name, val);

            return "setting state " + state_name + " to " + val + " as float";
        }
        catch (System.Exception) { }

        GameState.Set(state_name, commandInput[2]);

        return "setting state " + state_name + " to " + commandInput[2] + " as string";
    }

    static string LogGameStates(string[] commandInput)
    {
        foreach (KeyValuePair<string, object> it in GameState.GetAll())
        {
            Console.Instance.Log(it.Key + " is " + it.Value);
        }
        return string.Empty;
    }

    /// <summary>
    /// For each named tool already in the inventory, all its pieces are marked found. A registered
    /// tool not yet held is added with all pieces found. An unknown name is only logged. The
    /// inventory panel reloads after each change so it shows the new state.
    /// </summary>
    static string AddToolCommand(string[] commandInput)
    {
        if (commandInput.Length < 2) return "not enough arguments";

        for (int i = 1; i < commandInput.Length; ++i)
        {
            string toolName = commandInput[i];
            Tool existTool = Tools.Get(toolName);
            if (existTool != null)
            {
                existTool.piecesFound = existTool.pieces;
                Console.Instance.Log("tool " + toolName + " already found");
                InventoryPanel.Reload();
            }
            else if (Tools.Registered().ContainsKey(toolName))
            {
                existTool = Tools.Add(toolName);
                existTool.piecesFound = existTool.pieces;
                InventoryPanel.Reload();
                Console.Instance.Log("adding " + toolName + " to inventory");
            }
            else
            {
                Console.Instance.Log("tool " + toolName + " does not exist");
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Syntax: loadlevel &lt;number&gt; [postfix] [zoom index]. Level keys are matched by the
    /// integer before their first underscore, so "loadlevel 5" matches a key such as "05_..." and
    /// loads the first match in the order Levels.List() enumerates. Every key must have such a
    /// prefix, or int.Parse throws. A postfix is matched with Contains("_" + postfix).
    /// </summary>
    static string LoadLevelCommand(string[] commandInput)
    {
        if (commandInput.Length < 2) return "not enough arguments";
        int LevelNum = 1;
        try
        {
            LevelNum = int.Parse(commandInput[1]);
        }
        catch (FormatException)
        {
            return "first argument should be integer";
        }

        // Zero passes this check; only negative numbers are refused.
        if (LevelNum < 0)
        {
            return "level num should be positive.";
        }

        int subNum = 0;
        int subIt = 0;
        IEnumerator<string> it = Levels.List().Keys.GetEnumerator();
        while (it.MoveNext())
        {
            string currentElem = it.Current;
            int num = int.Parse(currentElem.Substring(0, currentElem.IndexOf('_')));
            if (num == LevelNum)
            {
                if (commandInput.Length > 2) //check posfix
                {
                    string Postfix = commandInput[2].ToLower();
                    if (currentElem.Contains("_" + Postfix))
                    {
                        if (Postfix == "zoom") //check subLevel
                        {
                            // subIt counts matching zoom levels of this number from 1. For
                            // example, "loadlevel 5 zoom 2" skips the first match and loads the
                            // second; without an index, the first match loads. An index of 0 never
                            // matches.
                            ++subIt;
                            if (commandInput.Length > 3)
                            {
                                try
                                {
                                    subNum = int.Parse(commandInput[3]);
                                }
                                catch (FormatException)
                                {
                                    return "sub level index should be integer";
                                }
                                if (subIt != subNum) continue; //skip level
                            }
                        }
                        if (Postfix == "ho") //check HO
                        {
                            int hoSuffixIndex = currentElem.LastIndexOf("_ho");
                            // Keeps only names that end in "_ho". For example, "07_ho" passes, but
                            // "07_ho_part" has its last "_ho" earlier and is skipped.
                            if (hoSuffixIndex != currentElem.Length - 3) continue; //skip non-ho levels
                        }
                        LoadLevel(currentElem);
                        return "loading level " + currentElem;
                    }
                }
                else
                {
                    LoadLevel(currentElem);
                    return "loading level " + currentElem;
                }
            }
        }

        return "level not found";
    }

    /// <summary>
    /// Completes the top screen when it is a minigame or hidden-object scene by calling its
    /// OnComplete; other screens get an error reply.
    /// </summary>
    static string WinLevelCommand(string[] commandInput)
    {
        Screen topScreen = screenStack.Top();
        if (topScreen != null)
        {
            MinigameScene mg = topScreen as MinigameScene;
            if (mg != null)
            {
                mg.OnComplete();
                return "trying to win mg " + mg.name;
            }
            else
            {
                HiddenObjectScene ho = topScreen as HiddenObjectScene;
                if (ho != null)
                {
                    ho.OnComplete();
                    return "trying to win ho " + ho.name;
                }

                return "Win command error: screen is neither minigame or hidden object scene";
            }
        }
        return "Win command error: no screen in screen stack";
    }

    static string OpenInventoryCommand(string[] commandInput)
    {
        InventoryPanel.DoOpen();
        return "opening inventory manually";
    }
    #endregion
    #region properties
    /// <summary>
    /// Build configuration switches. They fill a ref flag that the matching properties at the end
    /// of the class read. As shown, cheats, survey and demo are off and collectors edition is on.
    /// </summary>
    static void IS_REALLY_CHEATS_ENABLED(ref bool flag)
    { flag = false; }

    static void IS_REALLY_SURVEY(ref bool flag)
    { flag = false; }

    static void IS_REALLY_DEMO(ref bool flag)
    { flag = false; }

    static void IS_REALLY_COLLECTORS_EDITION(ref bool flag)
    { flag = true; }

    static void GET_REAL_PRODUCT_NAME(ref string name)
    { name = "SeaLegends_GeisterhaftesLicht"; }

    static void GET_REAL_PRODUCT_CODENAME(ref string name)
    { name = "lighthouse"; }

    public static bool RESELLER
    { get { return false; } }
    #endregion

    #region focus stuff
    /// <summary>
    /// Outside the editor, the first focus loss loads the pause screen above the current one;
    /// further losses before a gain are ignored.
    /// </summary>
    void OnFocusLost()
    {
        if (!Application.isEditor && m_haveFocus)
        {
            LoadScreen("pause_screen");
            m_haveFocus = false;
        }
    }

    /// <summary>
    /// Pops the pause screen only if one exists. If it was already closed in another way, only the
    /// focus flag is restored.
    /// </summary>
    void OnFocusGain()
    {
        if (!Application.isEditor && !m_haveFocus)
        {
            m_haveFocus = true;

            if (PauseScreen.instance != null)
            {
                s_screenStack.Pop(PauseScreen.instance);
            }
        }
    }
    #endregion
    #region fullscreen related

    /// <summary>
    /// Remembers the current cursor override, shows the default cursor while the message is up, and
    /// the close callback restores the remembered override and re-arms the guard.
    /// </summary>
    static void OnFullscreenChangeForbidden()
    {
        if (!s_fullscreenForbiddenShown)
        {
            s_fullscreenForbiddenShown = true;

            Cursor.Type? cursorOverride = App.overridenCursor;
            App.OverrideCursor(Cursor.Type.Default);
            MessageDialog.DoShow("message_dialog", Localization.GetString("CANNOT_SWITCH_WINDOWED", "common"), (MessageDialog dlg) => { s_fullscreenForbiddenShown = false; App.OverrideCursor(cursorOverride); }, 8.0f);
        }
    }

    public static void ShowFullscreenChangeForbidden()
    {
        OnFullscreenChangeForbidden();
    }

    /// <summary>
    /// Same dialog flow as above with the forcing-fullscreen text. Awake uses it when a saved
    /// windowed preference had to be overridden.
    /// </summary>
    static void OnForcingFullscreen()
    {
        if (!s_fullscreenForbiddenShown)
        {
            s_fullscreenForbiddenShown = true;

            Cursor.Type? cursorOverride = App.overridenCursor;

            App.OverrideCursor(Cursor.Type.Default);
            MessageDialog.DoShow("message_dialog", Localization.GetString("FORCING_FULLSCREEN", "common"), (MessageDialog dlg) => { s_fullscreenForbiddenShown = false; App.OverrideCursor(cursorOverride); }, 8.0f);
        }
    }

    /// <summary>
    /// Called from native code through fsCBKDel. It flips Unity's fullscreen state when windowed
    /// mode is allowed and shows the refusal message otherwise.
    /// </summary>
    public static void FullscreenModeChanged()
    {
        if (windowedModeAllowed)
        {
            UnityEngine.Screen.fullScreen = !UnityEngine.Screen.fullScreen;
        }
        else
        {
            OnFullscreenChangeForbidden();
        }
    }
    #endregion

    #region unity callbacks

    /// <summary>
    /// Order matters. The native hook is installed first, then a low resolution forces fullscreen,
    /// then the default OS cursor is captured. s_instance is set before InitEx because the cursor
    /// and timer code uses it, and the startup warning comes last because Init decides whether it
    /// is needed.
    /// </summary>
    void Awake()
    {
        try
        {
            win32_proc_intercept_init();
            win32_proc_set_fullscreen_callback(fsCBKDel);
        }
        catch (Exception e)
        {
            LOG.Log(e.ToString());
        }

        // For example, a 720-pixel-high screen is below ScreenHeight (768), so the game is forced
        // fullscreen and windowed mode stays disallowed for the session.
        if (UnityEngine.Screen.height < ScreenHeight)
        {
            s_WindowedModeAllowed = false;
            s_startedInLowRes = true;
            UnityEngine.Screen.fullScreen = true;
        }
        // The default OS cursor is captured before InitEx, because _SetCursor may need it as a
        // fallback. It comes from the same optional native hook, so a missing DLL is only logged.
        try
        {
            s_defaultSystemCursor = win32_proc_get_default_cursor();
        }
        catch (Exception e)
        {
            LOG.Log(e.ToString());
        }

        s_instance = this;
        InitEx();

        if (s_showFSWarningOnStartup)
        {
            OnForcingFullscreen();
        }
    }

    /// <summary>
    /// Releases the native hook, then Close saves the profile with the current fullscreen state.
    /// </summary>
    void OnDestroy()
    {
        try
        {
            win32_proc_intercept_release();
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }

        Close();
    }

    /// <summary>
    /// Outside the editor, a full garbage collection is forced on every 30th frame, which is twice
    /// a second at 60 frames per second. Mouse and keyboard handling follow.
    /// </summary>
    public override void DoUpdate(float timeDelta)
    {
        if (!Application.isEditor && Time.frameCount % 30 == 0)
        {
            GC.Collect();
        }
        StaticUpdate();
    }

    void OnRenderObject()
    {
        Render();
    }
    #endregion

    #region other stuff
    /// <summary>
    /// Mouse scale maps window pixels to the 1024x768 logical space. For example, a 1920x1080
    /// window gives about (0.533, 0.711). With a loaded profile, a low resolution overwrites the
    /// profile's fullscreen choice, and a saved windowed preference sets the startup warning.
    /// Without a profile, the game goes fullscreen and windowed mode is allowed only at 768 pixels
    /// or more when Awake did not flag low resolution.
    /// </summary>
    public static void Init()
    {
        if (s_screenStack == null)
            s_screenStack = new ScreenStack();

        s_mouseScale = new Vector3((float)ScreenWidth / UnityEngine.Screen.width, (float)ScreenHeight / UnityEngine.Screen.height, 1.0f);

        _InitCursors();

        if (Profiles.Load())
        {
            // setting fullscreen off while running at low resolution possible only in game, but not in editor
            if (UnityEngine.Screen.height < ScreenHeight ||
                s_startedInLowRes)
            {
                s_showFSWarningOnStartup = !Profiles.current.options.fullScreen;
                Profiles.current.options.fullScreen = true;
                s_WindowedModeAllowed = false;
            }
            Profiles.ApplyCurrent();
        }
        else
        {
            UnityEngine.Screen.fullScreen = true;
            s_WindowedModeAllowed = (UnityEngine.Screen.height >= ScreenHeight && !s_startedInLowRes);
        }

        // The editor never shows the startup fullscreen warning.
        if (Application.isEditor)
        { s_showFSWarningOnStartup = false; }
    }

    /// <summary>
    /// Copies the real fullscreen state into the profile before saving, so a mode toggled at run
    /// time is remembered.
    /// </summary>
    public static void Close()
    {
        if (Profiles.current != null)
            Profiles.current.options.fullScreen = UnityEngine.Screen.fullScreen;

        Profiles.Save();
    }

    static void StaticUpdate()
    {
        _UpdateMouse();
        _UpdateKeyboard();
    }

    /// <summary>
    /// Recomputed each frame in _UpdateMouse, so window size changes take effect on the next frame.
    /// </summary>
    static Vector3 s_mouseScale;
    /// <summary>
    /// Unity's mouse position in window pixels, scaled into 1024x768. For example, in a 2048x1536
    /// window the raw point (1024, 768) becomes (512, 384).
    /// </summary>
    public static Vector3 mousePosition
    {
        get {
            Vector3 result = Input.mousePosition;
            result.Scale(s_mouseScale);
            return result;
        }
    }

    /// <summary>
    /// Clears every screen, unloads unused assets and lifts any responder restriction before
    /// loading. The load is additive, so App and the panels stay loaded.
    /// </summary>
    public static void LoadLevel(string levelID)
    {
        s_screenStack.Clear();
        Resources.UnloadUnusedAssets();

        SetTargetResponder(null);

        Application.LoadLevelAdditive(levelID);
    }

    /// <summary>
    /// Runs the load after the delay through a timer on App, so it needs s_instance.
    /// </summary>
    public static void LoadLevel(string levelID, float delay)
    {
        s_instance.AddTimer(delay, (Timer timer) => { LoadLevel(levelID); });
    }

    public static void LoadLevelAsync(string levelID)
    {
        s_screenStack.Clear();
        Resources.UnloadUnusedAssets();

        SetTargetResponder(null);

        Application.LoadLevelAdditiveAsync(levelID);
    }

    /// <summary>
    /// Freezes the current top screen and loads the new screen additively above it. It does nothing
    /// if the screen stack does not exist yet.
    /// </summary>
    public static void LoadScreen(string levelID)
    {
        if (s_screenStack == null)
            return;

        Screen topScreen = s_screenStack.Top();
        if (topScreen != null)
            topScreen.Freeze();

        Application.LoadLevelAdditive(levelID);
    }

    public static void LoadScreen(string levelID, float delay)
    {
        s_instance.AddTimer(delay, (Timer timer) => { LoadScreen(levelID); });
    }

    /// <summary>
    /// Same as LoadScreen but asynchronous, and without the null check on the stack.
    /// </summary>
    public static void LoadScreenAsync(string levelID)
    {
        Screen topScreen = s_screenStack.Top();
        if (topScreen != null)
            topScreen.Freeze();

        Application.LoadLevelAdditiveAsync(levelID);
    }

    /// <summary>
    /// Sort comparison that orders hits by ascending transform z, not by hit distance. For example,
    /// hits at z 5 and z -2 sort as -2, 5, so the -2 object counts as under the mouse.
    /// </summary>
    static int HitCloser(RaycastHit r1, RaycastHit r2)
    {
        if (r1.transform.position.z == r2.transform.position.z)
            return 0;

        if (r1.transform.position.z > r2.transform.position.z)
            return 1;

        return -1;
    }

    /// <summary>
    /// Casts a ray from z -10000 along +z for 10000 units, so it reaches z 0 and no further; parts
    /// of the collider beyond z 0 are not found.
    /// </summary>
    public static bool HitTestItem(Collider collider)
    {
        if (collider == null)
            return false;

        Vector3 mp = mousePosition;
        mp.z = -10000.0f;

        RaycastHit outHit;
        return (collider.Raycast(new Ray(mp, new Vector3(0, 0, 1)), out outHit, 10000));
    }

    /// <summary>
    /// Per-frame mouse dispatch. It rescales, stops early while a track or drag coroutine owns the
    /// mouse, handles leaving the logical screen, finds the target, sends enter, leave or move,
    /// then button events, and finally updates the sprite and OS cursor visibility.
    /// </summary>
    static void _UpdateMouse()
    {
        s_mouseScale = new Vector3((float)ScreenWidth / UnityEngine.Screen.width, (float)ScreenHeight / UnityEngine.Screen.height, 1.0f);
        Vector3 mp = mousePosition;

        if (s_trackingMouse) return;

        Vector2 mousePos = new Vector2(mp.x, mp.y);

        mp.z = -10000.0f;

        // Outside the 1024x768 area, the hovered responder is told the mouse left, the sprite is
        // hidden and the OS cursor is shown, so no button events are sent that frame.
        if (mp.x < 0 || mp.x > ScreenWidth || mp.y < 0 || mp.y > ScreenHeight)
        {
            if (s_objUnderMouse)
            {
                s_objUnderMouse.MouseLeft(mousePos);
                s_objUnderMouse = null;
            }
            if (s_currentCursor != null)
                s_currentCursor.Hide();
            UnityEngine.Screen.showCursor = true;
            return;
        }

        MouseResponder obj = _GetObjUnderMouse();

        // With nothing hit, the top screen acts as the responder, so clicks on empty space reach
        // the current screen.
        if (obj == null)
            obj = s_screenStack.Top();

        if (s_objUnderMouse != obj)
        {
            if (s_objUnderMouse)
            {
                s_objUnderMouse.MouseLeft(mousePos);
            }

            if (obj)
            {
                obj.MouseEntered(mousePos);
            }

            s_objUnderMouse = obj;
        }
        else
        {
            if (s_objUnderMouse)
            {
                if (s_mousePosition != mousePos)
                {
                    s_objUnderMouse.MouseMoved(mousePos);
                }
            }
        }

        s_mousePosition = mousePos;

        if (s_objUnderMouse)
        {
            // Button events go only to allowed responders; hover events above are sent regardless
            // of this filter.
            if (s_targetResponders == null || s_targetResponders.Contains(s_objUnderMouse))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    s_objUnderMouse.LeftMouseDown(s_mousePosition);
                }
                if (Input.GetMouseButtonUp(0))
                {
                    // Cleared before LeftMouseUp so a responder can set it during that call to
                    // keep the active tool; otherwise the inventory drops it after every left
                    // release.
                    Scene.m_dontDropTool = false;
                    s_objUnderMouse.LeftMouseUp(s_mousePosition);
                    if (!Scene.m_dontDropTool && InventoryPanel.instance != null)
                        InventoryPanel.instance.DropActiveTool(true);
                }
                if (Input.GetMouseButtonDown(1))
                {
                    s_objUnderMouse.RightMouseDown(s_mousePosition);
                }
                if (Input.GetMouseButtonUp(1))
                {
                    s_objUnderMouse.RightMouseUp(s_mousePosition);
                }
            }
        }

        _ShowCurrentCursor();

        // The OS cursor shows in system-cursor mode, or when no sprite cursor is selected and the
        // type is not None. For example, type None has no entry in s_cursors, so s_currentCursor
        // is null and the result is false, which hides both cursors.
        UnityEngine.Screen.showCursor = ((s_useSystemCursor) || !((s_currentCursor != null) || s_currentCursorType == Cursor.Type.None));
    }

    /// <summary>
    /// RemoveAll predicate: drops hits without a MouseResponder, with ignoreMouse set, or whose own
    /// HitTest refuses the hit point.
    /// </summary>
    static bool hitRemove(RaycastHit hit)
    {
        MouseResponder mrcomp = hit.collider.GetComponent<MouseResponder>();
        return (mrcomp == null || mrcomp.ignoreMouse || !mrcomp.HitTest(hit));
    }

    /// <summary>
    /// Casts an unlimited ray along +z from z -10000 and keeps the lowest-z accepted responder.
    /// When cheats are enabled and a DebugInformer is attached, the filtered hit list is copied to
    /// it.
    /// </summary>
    static MouseResponder _GetObjUnderMouse()
    {
        Vector3 mp = mousePosition;
        mp.z = -10000.0f;

        List<RaycastHit> hits = new List<RaycastHit>(Physics.RaycastAll(mp, new Vector3(0, 0, 1)));

        hits.RemoveAll(hitRemove);
        hits.Sort(HitCloser);

        if (CHEATS_ENABLED && s_instance.gameObject.GetComponent<DebugInformer>())
        {
            s_instance.gameObject.GetComponent<DebugInformer>().rayHits = hits.ToArray();
        }

        if (hits.Count > 0)
        {
            return (hits[0].collider.GetComponent<MouseResponder>());
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Moves the sprite cursor to the mouse at z -9999 when sprite mode is active; in system-cursor
    /// mode it is hidden instead.
    /// </summary>
    static void _ShowCurrentCursor()
    {
        if (s_currentCursor)
        {
            if (!s_useSystemCursor)
            {
                s_currentCursor.Show();
                s_currentCursor.transform.position = new Vector3(mousePosition.x, mousePosition.y, -9999.0f);
            }
            else
            {
                s_currentCursor.Hide();
            }
        }
    }

    /// <summary>
    /// Shared by TrackMouse and DragItem, so only one of them can run at a time and a second start
    /// is ignored. While it is set, _UpdateMouse stops after rescaling.
    /// </summary>
    static bool s_trackingMouse = false;

    static Action<Vector2> s_onMouseTrackUpdate, s_onMouseTrackFinalize;

    /// <summary>
    /// Starts a coroutine that reports the mouse position every frame until the left button is
    /// released, then calls onTrackFinish if one was given.
    /// </summary>
    public static void TrackMouse(Action<Vector2> onTrackUpdate, Action<Vector2> onTrackFinish = null)
    {
        if (s_trackingMouse) return;

        s_trackingMouse = true;
        s_onMouseTrackUpdate = onTrackUpdate;
        s_onMouseTrackFinalize = onTrackFinish;
        s_instance.StartCoroutine(s_instance.DoTrackMouse());
    }

    /// <summary>
    /// GetMouseButtonUp is true only in the frame of release, so the loop ends exactly then. The
    /// cursor keeps following the mouse because _UpdateMouse no longer reaches that step.
    /// </summary>
    IEnumerator DoTrackMouse()
    {
        while (!Input.GetMouseButtonUp(0))
        {
            _ShowCurrentCursor();
            ContinueMouseTracking();

            yield return null;
        }
        _ShowCurrentCursor();
        FinishMouseTracking();
        yield return null;
    }

    /// <summary>
    /// Starts DoDragItem for the item. onDragFinish returns whether the drop was accepted;
    /// onDragAbort runs on a right click.
    /// </summary>
    public static void DragItem(GameElement item, Func<Vector2, bool> onDragFinish, Action<Vector2> onDragAbort)
    {
        if (s_trackingMouse) return;

        s_trackingMouse = true;
        s_onDragFinish = onDragFinish;
        s_onDragAbort = onDragAbort;
        s_draggedItem = item;
        s_instance.StartCoroutine(s_instance.DoDragItem());
    }

    /// <summary>
    /// The item follows the mouse at z -450 with the hand cursor forced. A right click aborts and
    /// returns the item to its start. A release less than 5 logical units from the press counts as
    /// a click, and the item then stays attached until the next left press. For example, a press at
    /// (100,100) and release at (103,102) is about 3.6 units apart, so it enters click mode. A
    /// rejected drop also returns the item. The saved z and the cursor override are restored at the
    /// end.
    /// </summary>
    IEnumerator DoDragItem()
    {
        Vector2 initialItemPos = s_draggedItem.globalPos;
        Vector2 initialMousePos = (Vector2)mousePosition;
        float originalZ = s_draggedItem.z;

        OverrideCursor(Cursor.Type.Hand);

        bool aborted = false;
        while (!Input.GetMouseButtonUp(0))
        {
            _ShowCurrentCursor();
            s_draggedItem.globalPos = (Vector2)mousePosition;
            s_draggedItem.z = -450.0f;
            if (Input.GetMouseButtonDown(1))
            {
                aborted = true;
                break;
            }
            yield return null;
        }
        if (!aborted)
        {
            Vector2 currentMousePos = (Vector2)mousePosition;

            if (Vector2.Distance(initialMousePos, currentMousePos) < 5 )
            {
                while (!Input.GetMouseButtonDown(0))
                {
                    _ShowCurrentCursor();
                    s_draggedItem.globalPos = (Vector2)mousePosition;
                    if (Input.GetMouseButtonDown(1))
                    {
                        aborted = true;
                        break;
                    }
                    yield return null;
                }
            }
        }

        if (aborted)
        {
            s_draggedItem.globalPos = initialItemPos;
            if (s_onDragAbort != null) s_onDragAbort((Vector2)mousePosition);
        }
        else
        {
            if (s_onDragFinish != null)
            {
                if (!s_onDragFinish((Vector2)mousePosition))
                    s_draggedItem.globalPos = initialItemPos;
            }
        }
        s_draggedItem.z = originalZ;
        s_draggedItem = null;
        s_onDragFinish = null;

        s_trackingMouse = false;
        // Clears any override, including one set before the drag, so the cursor falls back to the
        // stack top.
        OverrideCursor(null);
        yield return null;
    }

    static void ContinueMouseTracking()
    {
        if (s_onMouseTrackUpdate != null)
        {
            s_onMouseTrackUpdate((Vector2)mousePosition);
        }
    }

    static void FinishMouseTracking()
    {
        if (s_onMouseTrackFinalize != null)
        {
            s_onMouseTrackFinalize((Vector2)mousePosition);
        }
        s_trackingMouse = false;
    }

    /// <summary>
    /// During tracking or dragging s_objUnderMouse is not updated, so a fresh raycast is made
    /// instead.
    /// </summary>
    public static MouseResponder objectUnderMouse
    {
        get
        {
            if (s_trackingMouse)
                return _GetObjUnderMouse();
            else
                return s_objUnderMouse;
        }
    }

    /// <summary>
    /// F11 saves a screenshot to the Pictures folder as PRODUCT_CODENAME + "_screenshot" + N +
    /// ".png", where N is one more than the highest number already present. For example, with files
    /// numbered 3 and 10 the next is 11; with none it is 1.
    /// </summary>
    static void _UpdateKeyboard()
    {
        if (Input.GetKeyDown(KeyCode.F11))
        {
            string dir_path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            DirectoryInfo info = new DirectoryInfo(dir_path);
            FileInfo[] files = info.GetFiles(PRODUCT_CODENAME + "_screenshot*.png");
            int maxNum = 0;
            int num = 0;
            int indexOfFrom;
            int numberLength;
            foreach (FileInfo file_info in files)
            {
                indexOfFrom = file_info.Name.IndexOf("_screenshot") + "_screenshot".Length;
                numberLength = file_info.Name.IndexOf(".png") - indexOfFrom;
                // A matching file with a non-numeric part there is passed over.
                if (!int.TryParse(file_info.Name.Substring(indexOfFrom, numberLength), out num)) continue;
                if (num > maxNum) maxNum = num;
            }
            Application.CaptureScreenshot(dir_path + "/" + PRODUCT_CODENAME + "_screenshot" + (maxNum + 1) + ".png");
        }
    }

    public static void Render()
    {
    }

    /// <summary>
    /// Starts a fresh cursor stack on each Init but keeps the cursor objects built by
    /// PrepareCursors, then selects Default.
    /// </summary>
    static void _InitCursors()
    {
        s_cursorStack = new Stack<Cursor.Type>();

        if (s_cursors == null)
            s_cursors = new Dictionary<Cursor.Type, GameObject>();

        PushCursor(Cursor.Type.Default);
    }

    public static void PushCursor(Cursor.Type cursor)
    {
        s_cursorStack.Push(cursor);
        _SetCursor(cursor);
    }

    /// <summary>
    /// After popping, the cursor changes to the new top. If the stack is now empty, the shown
    /// cursor stays as it was. Popping the Default pushed by _InitCursors empties the stack.
    /// </summary>
    public static void PopCursor()
    {
        if (s_cursorStack.Count > 0)
        {
            s_cursorStack.Pop();
        }

        if (s_cursorStack.Count > 0)
        {
            _SetCursor(s_cursorStack.Peek());
        }
    }

    public static Cursor.Type? currentCursor
    {
        get
        {
            return s_currentCursorType;
        }
    }

    /// <summary>
    /// Applies the override if one is set, otherwise the given type, and only when that differs
    /// from the shown type. The old sprite is hidden. In system-cursor mode the OS cursor is set
    /// through both the native hook and SetCursor, using the type's own handle or the default one.
    /// A type with no entry leaves no sprite selected.
    /// </summary>
    static void _SetCursor(Cursor.Type cursor)
    {
        Cursor.Type c = (s_cursorOverride != null) ? s_cursorOverride.Value : cursor;

        if (s_currentCursorType != c || s_currentCursorType == null)
        {
            if (s_currentCursor != null)
                s_currentCursor.Hide();

            if (s_cursors.ContainsKey(c))
            {
                s_currentCursor = s_cursors[c].GetComponent<Cursor>();
                s_currentCursor.visible = !s_useSystemCursor;

                if (s_useSystemCursor)
                {
                    if (s_currentCursor.systemRepresentation != null)
                    {
                        win32_proc_set_cursor(s_currentCursor.systemRepresentation.Value);
                        SetCursor(s_currentCursor.systemRepresentation.Value);
                    }
                    else
                    {
                        win32_proc_set_cursor(s_defaultSystemCursor.Value);
                        SetCursor(s_defaultSystemCursor.Value);
                    }
                }
            }
            else
            {
                s_currentCursor = null;
            }

            s_currentCursorType = c;
            if (s_currentCursor)
                s_currentCursor.transform.position = new Vector3(mousePosition.x, mousePosition.y, -9999.0f);
        }
    }

    /// <summary>
    /// Setting an override applies it at once; clearing it with null reapplies the stack top.
    /// Passing the current value changes nothing.
    /// </summary>
    public static void OverrideCursor(Cursor.Type? cursorOverride = null)
    {
        if (s_cursorOverride != cursorOverride)
        {
            s_cursorOverride = cursorOverride;
            if (s_cursorOverride != null)
                _SetCursor(s_cursorOverride.Value);
            else if (s_cursorStack.Count > 0)
                _SetCursor(s_cursorStack.Peek());
        }
    }

    /// <summary>
    /// Logical resolution that mouse coordinates are scaled into and checked against; screens
    /// shorter than ScreenHeight force fullscreen.
    /// </summary>
    public static int ScreenWidth { get { return 1024; } }

    public static int ScreenHeight { get { return 768; } }

    public static ScreenStack screenStack
    {
        get { if (s_screenStack == null) s_screenStack = new ScreenStack(); return s_screenStack; }
    }

    /// <summary>
    /// Restricts button events to one responder; null lifts the restriction.
    /// </summary>
    public static void SetTargetResponder(MouseResponder responder)
    {
        if (responder == null)
            s_targetResponders = null;
        else
        {
            List<MouseResponder> l = new List<MouseResponder>();
            l.Add(responder);
            s_targetResponders = l;
       }
   }

    /// <summary>
    /// Stores the caller's list itself, not a copy, so later changes to that list change which
    /// responders get button events.
    /// </summary>
    public static void SetTargetResponders(List<MouseResponder> responders)
    {
        s_targetResponders = responders;
    }

    /// <summary>
    /// On focus loss, it mutes audio, loads the pause screen and freezes App and every
    /// MonoBehaviourEx that GetObjects returns. On focus gain, it does the reverse.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus == false)
        {
            AudioSystem.Mute();
            OnFocusLost();
            this.Freeze();

            List<MonoBehaviourEx> objects = this.GetObjects<MonoBehaviourEx>(true);
            foreach (MonoBehaviourEx obj in objects)
            {
                obj.Freeze();
            }
        }
        else
        {
            AudioSystem.UnMute();
            OnFocusGain();
            this.UnFreeze();

            List<MonoBehaviourEx> objects = this.GetObjects<MonoBehaviourEx>(true);
            foreach (MonoBehaviourEx obj in objects)
            {
                obj.UnFreeze();
            }
        }
    }

    public static App instance { get { return s_instance; } }

    public static Cursor CurrentCursor { get { return s_currentCursor; } }
    public static Cursor.Type? overridenCursor { get { return s_cursorOverride; } }

    public static bool useSystemCursor
    {
        get { return s_useSystemCursor; }
        set { s_useSystemCursor = value; }
    }

    /// <summary>
    /// Opens the survey link on quit only in survey or demo builds; both switches are off as shown.
    /// </summary>
    void OnApplicationQuit()
    {
        if (SURVEY || DEMO)
            OpenSurveyURL();
    }

    /// <summary>
    /// Reads the whole survey_link.txt next to the data folder as the URL. A missing file does
    /// nothing, and any read or open exception is swallowed.
    /// </summary>
    public static void OpenSurveyURL()
    {
        try
        {
            string path = Application.dataPath + "/../survey_link.txt";

            if (File.Exists(path))
            {
                StreamReader sr = new StreamReader(path);
                string uri = sr.ReadToEnd();
                sr.Close();

                Application.OpenURL(uri);
            }
        }
        catch (Exception) {  }
    }

    /// <summary>
    /// Passes a show command to ShowWindow for the foreground window; nothing happens in the
    /// editor.
    /// </summary>
    public static void MinimizeWindow()
    {
        if (!Application.isEditor)
        {
            ShowWindow(GetForegroundWindow(), 6);
        }
    }

    public static void MaximizeWindow()
    {
        if (!Application.isEditor)
        {
            ShowWindow(GetForegroundWindow(), 3);
        }
    }

    public static bool windowedModeAllowed
    { get { return s_WindowedModeAllowed; } }

    #endregion

    #region red built configuration switchers

    /// <summary>
    /// Cheats are never on in a survey build, even if the cheats switch is on.
    /// </summary>
    public static bool CHEATS_ENABLED
    {
        get
        {
            bool flag = false;
            IS_REALLY_CHEATS_ENABLED(ref flag);
            return flag && !SURVEY;
        }
    }

    public static bool SURVEY
    {
        get
        {
            bool flag = false;
            IS_REALLY_SURVEY(ref flag);
            return flag;
        }
    }

    public static bool COLLECTORS_EDITION
    {
        get
        {
            bool flag = false;
            IS_REALLY_COLLECTORS_EDITION(ref flag);
            return flag;
        }
    }

    public static bool DEMO
    {
        get
        {
            bool flag = false;
            IS_REALLY_DEMO(ref flag);
            return flag;
        }
    }

    public static string COMPANY_NAME
    {
        get
        {
            return "QuaraVio";
        }
    }

    /// <summary>
    /// Starts from a generic name and lets the build switch replace it. PRODUCT_CODENAME works the
    /// same way and supplies the screenshot file prefix.
    /// </summary>
    public static string PRODUCT_NAME
    {
        get
        {
            string name = "Application";
            GET_REAL_PRODUCT_NAME(ref name);
            return name;
        }
    }

    public static string PRODUCT_CODENAME
    {
        get
        {
            string name = "app";
            GET_REAL_PRODUCT_CODENAME(ref name);
            return name;
        }
    }
    #endregion
}

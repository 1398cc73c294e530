/*
 * A screen is a GameElement that a ScreenStack manages. Its Start posts ScreenStarted, and the
 * stack observes that notice, pushes the screen and then drives OnEnter, OnResignTop, OnBecameTop,
 * OnLeave and freezing. Freezing and unfreezing are passed on to every MonoBehaviourEx that
 * GetObjects finds under the screen. When a screen scene runs in the editor without an app_root,
 * Awake builds a minimal app root. Each screen also owns a full-screen input blocker, helpers that
 * render one layer into a texture, and a lazily created AudioHost for sounds, voices and one
 * looping background noise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Screen : GameElement {
  protected ScreenStack m_screenStack;
  protected ActiveZone m_inputBlocker;
  protected AudioHost  m_audioHost;
  
  protected AudioItem  m_internoise;
	  
  #region MonoBehaviour functions
  
  public Screen(): base() {}
  /// <summary>
  /// In the editor, a scene opened on its own has no app_root object, so the app objects and a
  /// default profile are created here; other builds skip this step.
  /// </summary>
  public override void Awake() {
    if(Application.isEditor) {
      if(GameObject.Find("app_root") == null) {
        InitApp();
        
        // if current profile is null - add default empty profile to allow get profile singleton
        if(Profiles.current == null) {
          Profiles.AddProfile("default", true);
        }
      }
    }
    
    // The blocker is a screen-sized box collider. Subtracting the screen's own localPosition
    // cancels the screen's offset, so for an unparented, unscaled screen it lands at the screen
    // centre with world z of -650. It is created hidden.
    GameObject zone = new GameObject("zone_input_blocker");
    m_inputBlocker = zone.AddComponent<ActiveZone>();
    zone.transform.parent = transform;
    zone.transform.localPosition = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, -650) - transform.localPosition;
    
    BoxCollider zoneCollider = zone.AddComponent<BoxCollider>();
    zoneCollider.size = new Vector3(App.ScreenWidth, App.ScreenHeight, 0);
    
    m_inputBlocker.Hide();
  }
  
  /// <summary>
  /// Sets App.SkipLevelLoading and adds Console, DebugInformer, AudioSystem and then App to the new
  /// root, followed by an orthographic camera and an audio listener.
  /// </summary>
  private void InitApp() {
    App.SkipLevelLoading = true;
    GameObject go = new GameObject("app_root");
    go.AddComponent<Console>();
    go.AddComponent<DebugInformer>();
    go.AddComponent<AudioSystem>();
    
    go.AddComponent<App>();
    
    Camera appCamera = go.AddComponent<Camera>();
    
    appCamera.orthographic = true;
    // An orthographic size of half the screen height makes the camera show exactly ScreenHeight
    // units vertically.
    appCamera.orthographicSize = App.ScreenHeight / 2;
    // Camera centred on the game area, far enough back to see z down to about -10000 and up to
    // 1000.
    appCamera.transform.position = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, -10000);
    appCamera.far = 11000;
    appCamera.clearFlags = CameraClearFlags.SolidColor;
    appCamera.cullingMask = 267386879;
    
    go.AddComponent<AudioListener>();
    
    if(go.GetComponent<PostEffectsSystem>() == null) {
      go.AddComponent<PostEffectsSystem>();
    }
  }
  
  /// <summary>
  /// Posting ScreenStarted is what puts this screen on the stack, so a screen is pushed at its
  /// first Start and not when it is created.
  /// </summary>
  public virtual void Start() {
    NotificationCenter.Post("ScreenStarted", this, null);
  }
  
  #endregion
    
  
  #region Callbacks
  
  public virtual void OnEnter() {
  }
  
  /// <summary>
  /// Any background noise is faded over one second and destroyed after that second. The field is
  /// cleared at once, so later calls do not touch the fading item. Each MonoBehaviourEx is then
  /// told WillDestroy. base.OnFreeze is called directly, so the override below, which freezes each
  /// component, is not run here.
  /// </summary>
  public virtual void OnLeave() {
	  
	if(m_internoise != null) {
	  m_internoise.Detach();
	  m_internoise.FadeOut(1);
	  m_internoise.Invoke("Destroy", 1);
	  
	  m_internoise = null;
	}
	
    List<MonoBehaviourEx> components = GetObjects<MonoBehaviourEx>(true);
    foreach(MonoBehaviourEx c in components) {
      c.WillDestroy();
    }
	
	base.OnFreeze();
  }

  public virtual void OnBecameTop() {
  }

  public virtual void OnResignTop() {
  }
  
  /// <summary>
  /// ScreenStack passes this value to Push when the screen starts. True freezes the screen below
  /// it, and false keeps that screen running.
  /// </summary>
  public virtual bool freezesStackOnPush {
    get { return true; }
  }
    
  /// <summary>
  /// The base freeze runs first, then each MonoBehaviourEx returned by GetObjects is frozen;
  /// OnUnFreeze mirrors this with UnFreeze.
  /// </summary>
  public override void OnFreeze() {
    base.OnFreeze();
    
    List<MonoBehaviourEx> components = GetObjects<MonoBehaviourEx>(true);
    foreach(MonoBehaviourEx c in components) {
      c.Freeze();
    }
  }
  
  public override void OnUnFreeze() {
    base.OnUnFreeze();
    
    List<MonoBehaviourEx> components = GetObjects<MonoBehaviourEx>(true);
    foreach(MonoBehaviourEx c in components) {
      c.UnFreeze();
    }
  }
  #endregion
  
  /// <summary>
  /// Each call adds another OpacityChanger component that drives opacity from 0 to 1 in StartToEnd
  /// mode; FadeOut does the reverse.
  /// </summary>
  public virtual void FadeIn() {
    gameObject.AddComponent<OpacityChanger>().Change(0, 1, 0, 0.5f, ChangeType.StartToEnd);
  }
  
  public virtual void FadeOut() {
    gameObject.AddComponent<OpacityChanger>().Change(1, 0, 0, 0.5f, ChangeType.StartToEnd);
  }
  
  public ScreenStack screenStack {
    set { m_screenStack = value; }
    get { return m_screenStack; }
  }
  
  /// <summary>
  /// Points the camera at a new ARGB32 render texture with a 16-bit depth buffer and limits culling
  /// to the named layer. It renders once, then restores the previous mask and target. The returned
  /// texture is held nowhere else, so releasing it is up to the caller. An unknown layer name makes
  /// NameToLayer return -1, and 1 &lt;&lt; -1 in C# equals 1 &lt;&lt; 31, so layer 31 is rendered.
  /// </summary>
  public RenderTexture MakeScreenShot(Camera camera, int width, int height, string layerNameForShot = "ScreenShot") {
    int previousCullingMask = camera.cullingMask;
    RenderTexture previousTarget = camera.targetTexture;
    
    camera.cullingMask = 1 << LayerMask.NameToLayer(layerNameForShot);
    
    RenderTexture tex = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32);
    camera.targetTexture = tex;
    camera.Render();
    
    camera.targetTexture = previousTarget;
    camera.cullingMask = previousCullingMask;
    
      return tex;
  }
  
  /// <summary>
  /// Uses the app camera at the requested size.
  /// </summary>
  public RenderTexture MakeScreenShot(int width, int height, string layerNameForShot = "ScreenShot") {
    return MakeScreenShot(App.instance.camera, width, height, layerNameForShot);
  }

  /// <summary>
  /// Uses the app camera at the full screen size.
  /// </summary>
  public RenderTexture MakeScreenShot(string layerNameForShot = "ScreenShot") {
    return MakeScreenShot(App.instance.camera, App.ScreenWidth, App.ScreenHeight, layerNameForShot);
  }

  /// <summary>
  /// Draws a magenta outline of the screen rectangle from (0,0) to (ScreenWidth, ScreenHeight) in
  /// world space at z 0.
  /// </summary>
  private void OnDrawGizmos() {
    Gizmos.color = Color.magenta;
    
    Gizmos.DrawLine(Vector2.zero, new Vector3(App.ScreenWidth, 0));
    Gizmos.DrawLine(new Vector3(App.ScreenWidth, 0), new Vector3(App.ScreenWidth, App.ScreenHeight));
    Gizmos.DrawLine(new Vector3(App.ScreenWidth, App.ScreenHeight), new Vector3(0, App.ScreenHeight));
    Gizmos.DrawLine(new Vector3(0, App.ScreenHeight), Vector2.zero);
  }

  
  /// <summary>
  /// Created on first use and bound to this screen's game object, so screens that play no sound
  /// never build one.
  /// </summary>
  protected AudioHost audioHost {
    get {
      if(m_audioHost == null) { m_audioHost = new AudioHost(gameObject); }
      return m_audioHost;
    }
  }
  
  public AudioItem PlaySound(string soundResourceName, bool cyclic = false) {
    return audioHost.PlaySound(soundResourceName, cyclic);
  }
  
  public AudioItem PlaySoundAt(string soundResourceName, float time) {
    return audioHost.PlaySoundAt(soundResourceName, time);
  }
  
  public AudioItem PlaySoundMultiShot(string soundResourceName){
	  return audioHost.PlaySoundMultiShot(soundResourceName);
  }
  
  public AudioItem ContinueSound(string soundResourceName) {
    return audioHost.ContinueSound(soundResourceName);
  }
  
  public void StopSound(string soundResourceName) {
    audioHost.StopSound(soundResourceName);
  }
  
  protected AudioItem PlayVoice(string voiceResourceName) {
    return audioHost.PlayVoice(voiceResourceName);
  }
  
  /// <summary>
  /// Only one background noise plays at a time. The previous item is faded over a second and
  /// dropped, but it is not destroyed as it is in OnLeave. The new item is looped and faded in. If
  /// GetInternoiseItem returns null, the field stays null and null is returned.
  /// </summary>
  protected AudioItem PlayInternoise(string soundResourceName) {
    if(m_internoise != null) {
      m_internoise.FadeOut(1f);
      m_internoise = null;
    }

    m_internoise = audioHost.GetInternoiseItem(soundResourceName);
    if(m_internoise != null) {
      m_internoise.cyclic = true;
      m_internoise.Play();
      m_internoise.FadeIn();
      return m_internoise;
    }
    return null;
  }
  
  /// <summary>
  /// The item is loaded with the "sounds/" prefix. Setting onFinish to RestartFxSound makes each
  /// finish schedule another play, and the first play is scheduled the same way.
  /// </summary>
  protected AudioItem PlayRandomFxSound(string soundResourceName) {
    AudioItem music = audioHost.GetMusicItem("sounds/" + soundResourceName);
    if(music != null) {
      music.onFinish = RestartFxSound;
	  RestartFxSound(music);
      return music;
    }
    return null;
  }

  /// <summary>
  /// The time passed to PlayAt comes from Randomizer.Float(4, 10), so the interval changes on each
  /// repeat.
  /// </summary>
  private void RestartFxSound(AudioItem sound) {
    sound.PlayAt(Randomizer.Float(4, 10));
  }
}

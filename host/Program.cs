// The start: does the Unity player's part. It builds the first scene's root object app_root (as
// Screen.InitApp does), then runs frames about 60 times a second until Application.Quit or the end
// of standard input; each input line is typed text (Input.inputString) for one frame.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program {
  const float FrameTime = 1f / 60;
  static volatile bool s_inputEnded;

  // The first scene's root object, as Screen.InitApp builds it; the tests start the game with it too.
  public static GameObject CreateAppRoot() {
    GameObject root = new GameObject("app_root");
    root.AddComponent<Console>();
    root.AddComponent<DebugInformer>();
    root.AddComponent<AudioSystem>();
    root.AddComponent<App>();
    Camera camera = root.AddComponent<Camera>();
    camera.orthographic = true;
    camera.orthographicSize = App.ScreenHeight / 2;
    camera.transform.position = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, -10000);
    camera.far = 11000;
    camera.clearFlags = CameraClearFlags.SolidColor;
    camera.cullingMask = 267386879;
    root.AddComponent<AudioListener>();
    root.AddComponent<PostEffectsSystem>();
    return root;
  }

  static int Main() {
    CreateAppRoot();
    ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
    Thread reader = new Thread(delegate() {
      string line;
      while ((line = System.Console.In.ReadLine()) != null) lines.Enqueue(line);
      s_inputEnded = true;
    });
    reader.IsBackground = true;
    reader.Start();

    // After the input ends, a few more frames let the last command take effect.
    int framesLeft = 10;
    Stopwatch clock = Stopwatch.StartNew();
    for (int frame = 1; !Application.quitRequested && framesLeft > 0; frame++) {
      string line;
      if (lines.TryDequeue(out line)) Input.inputString = line + "\n";
      else if (s_inputEnded && lines.IsEmpty) framesLeft--;
      Engine.Step(FrameTime);
      int ahead = (int)(frame * FrameTime * 1000 - clock.ElapsedMilliseconds);
      if (ahead > 0) Thread.Sleep(ahead);
    }

    // As the player quits: OnApplicationQuit to all, then every object is destroyed (OnDestroy).
    Engine.SendMessageToAll("OnApplicationQuit", null);
    Engine.Reset();
    return 0;
  }
}

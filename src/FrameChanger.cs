using System;

/// <summary>
/// Steps a sprite's frame at fps between startFrame and endFrame: StartToEnd stops on the end frame
/// and calls onFinish, StartToEndCycled wraps to the start, PingPongCycled turns at both ends.
/// </summary>
public class FrameChanger {
  public float fps;
  public ChangeType mode;
  public int startFrame;
  public int endFrame;
  public Action onFinish;

  private bool m_playing;
  private float m_time;
  private int m_direction = 1;

  public void Play() {
    m_playing = true;
    m_time = 0;
    m_direction = 1;
  }

  public void Stop() {
    m_playing = false;
  }

  public int DoUpdate(int frame, float timeDelta) {
    if(!m_playing || fps <= 0) { return frame; }

    m_time += timeDelta;
    while(m_playing && m_time >= 1 / fps) {
      m_time -= 1 / fps;
      frame = Step(frame);
    }
    return frame;
  }

  private int Step(int frame) {
    switch(mode) {
      case ChangeType.StartToEnd:
        if(frame < endFrame) { frame++; }
        if(frame >= endFrame) {
          m_playing = false;
          if(onFinish != null) { onFinish(); }
        }
        return frame;
      case ChangeType.StartToEndCycled:
        return frame >= endFrame ? startFrame : frame + 1;
      case ChangeType.PingPongCycled:
        if(endFrame <= startFrame) { return startFrame; }
        if(frame + m_direction > endFrame || frame + m_direction < startFrame) {
          m_direction = -m_direction;
        }
        return frame + m_direction;
      default:
        m_playing = false;
        return frame;
    }
  }
}

// Stand-in of the Unity engine (Unity 4.x API): MonoBehaviour with Invoke and coroutines. The
// messages (Awake, Start, Update, OnDestroy...) are sent by name by Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class MonoBehaviour : Behaviour {
    internal bool m_started;
    internal bool m_awoken;

    // Calls the parameterless method of that name once `time` seconds have passed.
    public void Invoke(string methodName, float time) {
      Engine.s_invokes.Add(new Engine.Invocation(this, methodName, Time.s_time + time));
    }

    // Drops the calls of that method that Invoke still holds.
    public void CancelInvoke(string methodName) {
      Engine.s_invokes.RemoveAll(delegate(Engine.Invocation i) { return (object)i.m_target == this && i.m_method == methodName; });
    }

    // Runs the routine up to its first yield now, then resumes it once per frame after Update.
    public Coroutine StartCoroutine(IEnumerator routine) {
      Coroutine c = new Coroutine(this, routine);
      if (c.Advance()) Engine.s_coroutines.Add(c);
      return c;
    }
  }

  public sealed class Coroutine {
    internal MonoBehaviour m_owner;
    Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
    internal float m_resumeAt;
    internal int m_lastFrame;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
      m_owner = owner;
      m_stack.Push(routine);
    }

    // One step: false once the routine has ended. A yielded IEnumerator runs nested.
    internal bool Advance() {
      m_lastFrame = Time.frameCount;
      while (m_stack.Count > 0) {
        IEnumerator top = m_stack.Peek();
        bool more;
        try {
          more = top.MoveNext();
        } catch (Exception e) {
          // As in Unity, the exception is reported and ends the coroutine.
          System.Console.Error.WriteLine(e);
          return false;
        }
        if (!more) {
          m_stack.Pop();
          continue;
        }
        IEnumerator nested = top.Current as IEnumerator;
        if (nested != null) {
          m_stack.Push(nested);
          continue;
        }
        WaitForSeconds wait = top.Current as WaitForSeconds;
        m_resumeAt = wait != null ? Time.s_time + wait.m_seconds : 0;
        return true;
      }
      return false;
    }
  }

  public sealed class WaitForSeconds {
    internal float m_seconds;

    public WaitForSeconds(float seconds) {
      m_seconds = seconds;
    }
  }
}

/*
 * Keeps screens in a list whose last entry is the top of the stack, and drives their lifecycle
 * calls. A screen is pushed when it posts ScreenStarted. Each pushed screen is placed 1000 z units
 * below the current top. Pop leaves, fades and later destroys the top screen, then unfreezes the
 * screen beneath it and tells it that it is now on top.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenStack {
  List<Screen> m_screens;

  // Creation
  public ScreenStack() {
    m_screens = new List<Screen>();
    NotificationCenter.AddObserver("ScreenStarted", ScreenStarted);
  }
  
  // Screen Stack functions
  public void Push(Screen screen) {
    Push(screen, true);
  }
  
  public void Push(Screen screen, bool freezePrevious) {
    int prevDepth = 0;

    Screen prevScreen = Top();
    
    if(prevScreen != null) {
      // The z value is truncated to an int before 1000 is subtracted. A top screen at z -1000 puts
      // the new screen at -2000, and the first screen goes to z 0.
      prevDepth = (int)prevScreen.transform.position.z - 1000;
    }    
    
    Vector3 sp = screen.transform.position;
    sp.z = prevDepth;
    screen.transform.position = sp;
    
    if(prevScreen != null) {
      // App.LoadScreen froze it while this screen loaded; a screen that does not freeze the stack
      // leaves it running.
      if(freezePrevious) { prevScreen.Freeze(); } else { prevScreen.UnFreeze(); }
      prevScreen.OnResignTop();
    }
    
    m_screens.Add(screen);
    screen.screenStack = this;
    
    screen.FadeIn();
    
    screen.OnEnter();
  }
  
  public void Pop() {
    
    Screen scr = Top();
    
    if(scr) {
      Pop(scr);
    }
  }
  
  /// <summary>
  /// The screen is removed from the list before Top is read, so the next screen down becomes the
  /// new top. Destroy runs 0.5 seconds later, after the fade has had time to run.
  /// </summary>
  public void Pop(Screen screen) {
    screen.OnLeave();
    Remove(screen);
    screen.FadeOut();
    screen.Invoke("Destroy", 0.5f);
    screen.screenStack = null;
	
    Screen prevScreen = Top();
    
    if(prevScreen) {
      prevScreen.UnFreeze();
      prevScreen.OnBecameTop();
    }
  }
  
  public void Remove(Screen screen) {
    m_screens.Remove(screen);
  }
  
  public Screen Top() {
    if(m_screens.Count > 0) return m_screens[m_screens.Count - 1];
    else return null;
  }
  
  /// <summary>
  /// Unlike Pop, no screen is unfrozen or told it became top. The list is emptied only after the
  /// loop, because removing items inside the foreach would throw.
  /// </summary>
  public void Clear() {
    foreach(Screen scr in m_screens) {
      scr.OnLeave();
      scr.FadeOut(scr.opacity);
      scr.Invoke("Destroy", 0.5f);
      scr.screenStack = null;
    }
    
    m_screens.Clear();
  }
  
  #region Notification callbacks
  
  /// <summary>
  /// The sender is pushed with its own freezesStackOnPush flag, which chooses whether the screen
  /// below is frozen.
  /// </summary>
  private void ScreenStarted(Notification notify) {
    Screen scr = notify.sender as Screen;
    
    Push(scr, scr.freezesStackOnPush);
  }
  
  #endregion
}

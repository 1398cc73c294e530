using System;
using System.Collections.Generic;

/// <summary>
/// Observers by notification name; Post calls every observer of that name.
/// </summary>
public static class NotificationCenter {
  private static Dictionary<string, List<Action<Notification>>> s_observers = new Dictionary<string, List<Action<Notification>>>();

  public static void AddObserver(string name, Action<Notification> observer) {
    List<Action<Notification>> observers;
    if(!s_observers.TryGetValue(name, out observers)) {
      observers = new List<Action<Notification>>();
      s_observers.Add(name, observers);
    }
    observers.Add(observer);
  }

  public static void Post(string name, object sender, object userInfo) {
    List<Action<Notification>> observers;
    if(!s_observers.TryGetValue(name, out observers)) { return; }

    Notification notification = new Notification(name, sender, userInfo);
    // A copy, since an observer may add or remove observers while it runs.
    foreach(Action<Notification> observer in observers.ToArray()) {
      observer(notification);
    }
  }

  public static void RemoveAllObserversByNotifiName(string name) {
    s_observers.Remove(name);
  }
}

/// <summary>
/// What NotificationCenter.Post hands to the observers.
/// </summary>
public class Notification {
  /// <summary>
  /// Set once in the constructor and read-only afterwards, so every observer of one post sees the
  /// same values.
  /// </summary>
  private string m_name;
  private object m_sender;
  private object m_userInfo;

  public Notification(string name, object sender, object userInfo) {
    m_name = name;
    m_sender = sender;
    m_userInfo = userInfo;
  }

  public string name {
    get { return m_name; }
  }

  public object sender {
    get { return m_sender; }
  }

  public object userInfo {
    get { return m_userInfo; }
  }
}

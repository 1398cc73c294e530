using System;

/// <summary>
/// A dialog that hands a result of type T to the callback given to DoShow. The callback and
/// mandatory flag wait in statics until the dialog's level is loaded and started.
/// </summary>
public class RequestDialog<T> : Dialog {
  public T result;

  static Action<RequestDialog<T>> s_callback;
  static bool s_mandatory;

  Action<RequestDialog<T>> m_callback;
  // Set by DoShow's mandatory argument: the dialog cannot be dismissed without an answer.
  protected bool m_mandatory;

  public RequestDialog() : base() {}

  public static void DoShow(string screenID, Action<RequestDialog<T>> callback, string message = null, bool mandatory = false) {
    m_message = message;
    s_callback = callback;
    s_mandatory = mandatory;
    App.LoadScreen(screenID);
  }

  public override void Start() {
    base.Start();
    m_callback = s_callback;
    m_mandatory = s_mandatory;
    s_callback = null;
    s_mandatory = false;
  }

  /// <summary>
  /// Subclasses set result first. As in MessageDialog the callback runs before the dialog leaves
  /// the stack, so the screen below becomes top again (OnBecameTop) with the answer already applied.
  /// </summary>
  protected override void Close() {
    if (m_callback != null) {
      Action<RequestDialog<T>> callback = m_callback;
      m_callback = null;
      callback(this);
    }
    base.Close();
  }
}

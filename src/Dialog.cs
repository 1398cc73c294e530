using UnityEngine;

/// <summary>
/// A screen loaded over the others to ask or tell the player something. The message is static
/// because it is set before the dialog's level is loaded and read when the dialog starts.
/// </summary>
public class Dialog : Screen {
  protected static string m_message;

  [SerializeField]
  protected TextMesh m_textMesh;

  protected virtual void Close() {
    App.screenStack.Pop(this);
  }
}

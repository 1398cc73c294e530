using UnityEngine;

/// <summary>
/// The "newProfile" dialog: the player types a name into its text; Enter confirms it as the
/// result, Backspace erases, Escape cancels with an empty name unless the dialog is mandatory.
/// </summary>
public class NewProfileDialog : RequestDialog<string> {
  string m_name = string.Empty;
  bool m_closed;

  public override void Start() {
    base.Start();
    result = string.Empty;
    ShowName();
  }

  public override void DoUpdate(float timeDelta) {
    base.DoUpdate(timeDelta);
    if (m_closed) return;

    foreach (char c in Input.inputString) {
      if (c == '\b') {
        if (m_name.Length > 0) m_name = m_name.Substring(0, m_name.Length - 1);
      } else if (c == '\n' || c == '\r') {
        if (m_name.Trim().Length > 0) {
          result = m_name.Trim();
          Finish();
          return;
        }
      } else if (!char.IsControl(c)) {
        m_name += c;
      }
    }
    ShowName();

    if (!m_mandatory && Input.GetKeyDown(KeyCode.Escape)) {
      result = string.Empty;
      Finish();
    }
  }

  void ShowName() {
    m_textMesh.text = string.IsNullOrEmpty(m_message) ? m_name : m_message + "\n" + m_name;
  }

  // Input keeps arriving during the fade-out, so the dialog stops reading it once closed.
  void Finish() {
    m_closed = true;
    Close();
  }
}

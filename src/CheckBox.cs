using System;
using UnityEngine;

/// <summary>
/// A box the player ticks by clicking it. Its child "check" is shown while Value is true;
/// onChange is raised only when Value really changes, so two boxes that set each other stop.
/// </summary>
public class CheckBox : GameElement {
  public Action<CheckBox> onChange;

  bool m_value;

  public bool Value {
    get { return m_value; }
    set {
      if (value == m_value) return;
      m_value = value;
      ShowValue();
      if (onChange != null) onChange(this);
    }
  }

  void Start() {
    onMouseClick += (box) => { Value = !m_value; };
    ShowValue();
  }

  void ShowValue() {
    GameElement check = GetObject<GameElement>("check");
    if (m_value) check.Show();
    else check.Hide();
  }
}

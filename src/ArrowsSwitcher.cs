/*
 * Keeps a current index over a count of items, stepped by two child arrow buttons wired in Start.
 * Each setter and each step re-runs UpdateView, which enables the arrows and writes the index; a
 * step then reports the old and new index through onToggle.
 */
using System;
using UnityEngine;

/// <summary>
/// Steps an index over itemsCount items with its child buttons "left_button" and "right_button".
/// Its TextMesh shows the 1-based index. Without cycledScroll the arrow at an end is disabled.
/// </summary>
public class ArrowsSwitcher : GameElement {
  public Action<int, int> onToggle;

  int m_currIndex;
  int m_itemsCount;
  bool m_cycledScroll;

  public int currIndex {
    get { return m_currIndex; }
    set {
      m_currIndex = value;
      UpdateView();
    }
  }

  public int itemsCount {
    get { return m_itemsCount; }
    set {
      m_itemsCount = value;
      UpdateView();
    }
  }

  public bool cycledScroll {
    get { return m_cycledScroll; }
    set {
      m_cycledScroll = value;
      UpdateView();
    }
  }

  void Start() {
    GetObject<Button>("left_button").onMouseClick += (b) => { Step(-1); };
    GetObject<Button>("right_button").onMouseClick += (b) => { Step(1); };
    UpdateView();
  }

  void Step(int direction) {
    int newIndex = m_currIndex + direction;
    if (newIndex < 0 || newIndex >= m_itemsCount) {
      // Without cycling, a step past an end is ignored; the zero-count check keeps the modulo
      // below from dividing by zero.
      if (!m_cycledScroll || m_itemsCount == 0) return;
      // With 5 items, stepping left from 0 gives (-1 + 5) % 5 = 4, and right from 4 gives 10 % 5 =
      // 0.
      newIndex = (newIndex + m_itemsCount) % m_itemsCount;
    }
    int oldIndex = m_currIndex;
    // Going through the property refreshes the view before onToggle runs.
    currIndex = newIndex;
    if (onToggle != null) onToggle(oldIndex, newIndex);
  }

  void UpdateView() {
    Button left = GetObject<Button>("left_button");
    Button right = GetObject<Button>("right_button");
    // When cycling, both arrows are enabled only if there is more than one item to move between.
    left.enabled = m_cycledScroll ? m_itemsCount > 1 : m_currIndex > 0;
    right.enabled = m_cycledScroll ? m_itemsCount > 1 : m_currIndex < m_itemsCount - 1;

    TextMesh text = GetObject<TextMesh>(string.Empty);
    if (text != null) text.text = (m_currIndex + 1).ToString();
  }
}

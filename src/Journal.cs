/*
 * Keeps the story pages added so far and the open goals as string keys, along with a current page
 * index and tab, and draws them as localized text from the "journal" table under a given parent.
 * AddPage and GoalsAdd ignore keys already present. ShowPage destroys the text objects from its
 * previous call before building new ones. Write and Read store the whole state in one XML element
 * of the profile file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// A player's journal: story pages added as the game goes on (each once) and the open goals, both
/// shown as localized text from the "journal" table.
/// </summary>
public class Journal {
  public enum TabType { Goals, Story }

  public static event Action OnGoalsPage;

  const string Table = "journal";
  // Where the text starts on the journal screen, and the step between goal lines.
  static readonly Vector3 TextPos = new Vector3(512, 620, -10);
  const float GoalStep = 40;
  const float TextWidth = 700;
  const float TextScale = 10;

  List<string> m_pages = new List<string>();
  List<string> m_goals = new List<string>();
  /// <summary>
  /// -1 means no page yet; the first AddPage sets it to 0.
  /// </summary>
  int m_currentPage = -1;
  TabType m_currentTab = TabType.Story;
  /// <summary>
  /// Set by each new page; only the NowNews setter clears it.
  /// </summary>
  bool m_nowNews = false;
  List<GameObject> m_shown = new List<GameObject>();

  public void AddPage(string pageID) {
    if(m_pages.Contains(pageID)) {
      return;
    }
    m_pages.Add(pageID);
    if(m_currentPage < 0) {
      m_currentPage = 0;
    }
    m_nowNews = true;
  }

  public int PagesCount {
    get { return m_pages.Count; }
  }

  public int CurrentPage {
    get { return m_currentPage; }
  }

  public void GoToPage(int index) {
    if(index >= 0 && index < m_pages.Count) {
      m_currentPage = index;
    }
  }

  /// <summary>
  /// With no pages, -1 &gt;= -1 holds, so this returns false.
  /// </summary>
  public bool Next() {
    if(m_currentPage >= m_pages.Count - 1) {
      return false;
    }
    m_currentPage++;
    return true;
  }

  public bool Prev() {
    if(m_currentPage <= 0) {
      return false;
    }
    m_currentPage--;
    return true;
  }

  public bool NowNews {
    get { return m_nowNews; }
    set { m_nowNews = value; }
  }

  public void GoalsAdd(string goalID) {
    if(!m_goals.Contains(goalID)) {
      m_goals.Add(goalID);
    }
  }

  public void GoalsRemove(string goalID) {
    m_goals.Remove(goalID);
  }

  public int GoalsCount {
    get { return m_goals.Count; }
  }

  public TabType CurrentTab {
    get { return m_currentTab; }
    set { m_currentTab = value; }
  }

  /// <summary>
  /// Replaces the text shown before under parent with the current story page, or with the goals
  /// list one line per goal.
  /// </summary>
  public void ShowPage(TabType tab, GameObject parent) {
    // Unity makes a destroyed object compare equal to null, so objects already gone with their
    // parent are skipped.
    foreach(GameObject obj in m_shown) {
      if(obj != null) {
        UnityEngine.Object.Destroy(obj);
      }
    }
    m_shown.Clear();

    if(tab == TabType.Story) {
      if(m_currentPage >= 0) {
        Show(m_pages[m_currentPage], parent, TextPos);
      }
      return;
    }

    for(int i = 0; i < m_goals.Count; ++i) {
      // Goal i sits i * 40 below the start, so the third goal (i = 2) is drawn at y 540.
      Show(m_goals[i], parent, TextPos - new Vector3(0, i * GoalStep, 0));
    }
    // Raised only for the goals tab, after its lines exist.
    if(OnGoalsPage != null) {
      OnGoalsPage();
    }
  }

  void Show(string key, GameObject parent, Vector3 pos) {
    LocalizedText text = LocalizedText.Create(key, Table);
    text.AttachTo(parent);
    text.transform.localPosition = pos;
    text.transform.localScale = new Vector3(TextScale, TextScale, 1);
    TextMesh mesh = text.GetComponent<TextMesh>();
    mesh.anchor = TextAnchor.UpperCenter;
    mesh.alignment = TextAlignment.Center;
    mesh.AlignWords(TextWidth);
    m_shown.Add(text.gameObject);
  }

  internal void Write(XmlElement e) {
    e.SetAttribute("page", m_currentPage.ToString());
    e.SetAttribute("tab", m_currentTab.ToString());
    e.SetAttribute("news", m_nowNews.ToString());
    foreach(string page in m_pages) {
      Profile.Add(e, "page", "id", page);
    }
    foreach(string goal in m_goals) {
      Profile.Add(e, "goal", "id", goal);
    }
  }

  /// <summary>
  /// Appends without clearing or checking for duplicates, so it expects a fresh Journal.
  /// </summary>
  internal void Read(XmlElement e) {
    foreach(XmlElement page in e.SelectNodes("page")) {
      m_pages.Add(page.GetAttribute("id"));
    }
    foreach(XmlElement goal in e.SelectNodes("goal")) {
      m_goals.Add(goal.GetAttribute("id"));
    }
    // A missing or malformed attribute makes these Parse calls throw.
    m_currentPage = int.Parse(e.GetAttribute("page"));
    m_currentTab = (TabType)Enum.Parse(typeof(TabType), e.GetAttribute("tab"));
    m_nowNews = bool.Parse(e.GetAttribute("news"));
  }
}

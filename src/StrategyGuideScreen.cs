/*
 * Builds the strategy guide screen. Awake parses chapters and pages from the external localization
 * XML when it exists, otherwise from the bundled resource, and sets PAGE_COUNT. Start wires the
 * arrow switcher and the home and close buttons, then either restores a saved page from GameState
 * or shows the chapter list. Page views are created lazily for the current page and its neighbours
 * and cached in m_pages by index. Nothing shown here removes them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.Xml.XPath;

/// <summary>
/// Холдер для всех объектов под ним.
/// </summary>

public class StrategyGuideScreen : Screen
{
	/// <summary>
	/// Аркоу свитчер для страниц
	/// </summary>
	[SerializeField]
	ArrowsSwitcher m_arrowsSwitcher;
	[SerializeField]
	TextMesh m_pageIndexText;
	#region Глобальные ссылки
	[SerializeField]
	ColorPlane m_fade;
	[SerializeField]
	Button m_btnHome;
	[SerializeField]
	Button m_btnClose;
	[SerializeField]
	SGChapters m_chapters;
	#endregion

	//Остальное
	/// <summary> Данные парсера.</summary>
	SGXmlParser m_parser;
	/// <summary> Информация о страницах.</summary>
	List<SGPageInfo> m_pagesInfo = new List<SGPageInfo>();
	/// <summary> Информация о главах. Имя главы - соотв. страница.</summary>
	Dictionary<string, int> m_chaptersInfo = new Dictionary<string, int>();



	/// <summary> Количество страниц гайда. В дэмо-версии 11 (при нумерации с 0 - объяснение на поле, при нумерации с 1 - логическое число страниц Ж:Т).</summary>
	public static int PAGE_COUNT;

	/// <summary> Позиция страниц на сцене</summary>
	readonly Vector3 PAGE_POS = new Vector3(490, 400, -200);

	/// <summary>
	/// Ассоциации <Индекс страницы, объект SGPageView>.
	/// </summary>
	Dictionary<int, SGPageView> m_pages = new Dictionary<int, SGPageView>();
	/// <summary>
	/// Creates a child object at PAGE_POS and fills it with text and images. It leaves the page
	/// hidden, so ShowPage or SwitchPages decide when it appears.
	/// </summary>
	void LoadPage(string text, string[] imageNames, TextMesh pageIndexText, out SGPageView page)
	{
		GameObject obj = new GameObject("page");
		page = obj.AddComponent<SGPageView>();
		page.transform.parent = this.transform;
		page.transform.localPosition = PAGE_POS;

		page.LoadResources(text, imageNames);
		page.Init();
		page.Hide();
	}

	/// <summary>
	/// Ensures views exist from index-1 to index+1, clamped at 0 and stopping at the end of
	/// m_pagesInfo. With 5 pages, index 0 loads 0 and 1, and index 4 loads 3 and 4. Indices already
	/// in m_pages are skipped.
	/// </summary>
	void LoadPages(int index)
	{
		int next = index + 1;
		int prev = index - 1;

		if (prev < 0)
			prev = 0;

		for (int i = prev; i <= next; ++i)
		{
			if (i < m_pagesInfo.Count)
			{
				if (!m_pages.ContainsKey(i))
				{
					SGPageView page;
					LoadPage(m_pagesInfo[i].text, m_pagesInfo[i].imageNames.ToArray(), m_pageIndexText, out page);
					m_pages.Add(i, page);
				}
			}
			else break;
		}
		m_arrowsSwitcher.currIndex = index;
	}


	void SwitchPages(SGPageView toShow, SGPageView toHide)
	{
		// Moves the incoming page 10 lower in z and the outgoing page 10 higher, so the two stay
		// apart in depth while they crossfade.
		toShow.z -= 10;
		toHide.z += 10;

		toShow.Show();
		toShow.FadeIn();

		AddTimer(toHide.FadeOut(), (Timer t) =>
		{
			// The outgoing page is hidden only if no OpacityChanger is still attached and it is
			// not the current page. A quick switch back to it therefore leaves it visible.
			if (toHide.GetComponent<OpacityChanger>() == null && m_pages.ContainsKey(m_arrowsSwitcher.currIndex))
				if(m_pages[m_arrowsSwitcher.currIndex] != toHide)
				{
					toHide.Hide();
				}
		});
	}

	#region Обработка событий от объектов вектора

	/// <summary>
	/// Показать определенную страницу.
	/// </summary>
	/// <param name="index">Индекс страницы, с которой начать.</param>
	public void ShowPage(int index)
	{
		LoadPages(index);

		// LoadPages has just run, so the key is present for any index within the parsed pages.
		// Lowering z by one here is undone by the raise in HideCurrentPage.
		SGPageView page = m_pages[index];
		page.opacity = 1;
		page.Show();
		--page.z;

		m_pageIndexText.renderer.enabled = true;
		// Shows the page number one-based, so index 2 displays "3".
		m_pageIndexText.text = (index+ 1).ToString();

		m_arrowsSwitcher.Show();
	}

	/// <summary>
	/// Скрыть текущую страницу.
	/// </summary>
	private void HideCurrentPage()
	{
		SGPageView page;
		// TryGetValue is used because the current index may have no loaded view, for example at
		// Start when no page was saved.
		if(m_pages.TryGetValue(m_arrowsSwitcher.currIndex, out page))
		{
			page.Hide();
			++page.z;
		}

		m_arrowsSwitcher.Hide();
		m_pageIndexText.renderer.enabled = false;
	}

	#endregion //Обработка событий от объектов вектора

	public override void Awake()
	{
		base.Awake();

		if (Localization.extLocKit != null)
		{//Внешний парсер
			// The external document nests the guide under Localization/strategy_guide, unlike the
			// bundled file's xml/guide path.
			XmlNodeList chaptersList = Localization.extLocKit.SelectNodes("Localization/strategy_guide/guide/chapter");
			SGXmlParser.Parse(chaptersList, m_chaptersInfo, m_pagesInfo);
		}
		else
		{//Внутренний парсер, поодинке.
			m_parser = new SGXmlParser();
			m_parser.Parse(m_chaptersInfo, m_pagesInfo);
		}

		// A static field shared by all instances. In demo mode it is fixed at 11 whatever the
		// parsed count is.
		PAGE_COUNT = App.DEMO ? 11 : m_pagesInfo.Count;
	}

	public override void Start()
	{
		base.Start();

		m_arrowsSwitcher.cycledScroll = true;
		m_chapters.Init(m_chaptersInfo);

		z = -6000.0f;

		m_arrowsSwitcher.itemsCount = PAGE_COUNT;
		// Loads the neighbourhood of the new index if needed. The old index is expected to already
		// be in m_pages from an earlier load.
		m_arrowsSwitcher.onToggle += (int oldIndex, int newIndex)=>
		{
			if (!m_pages.ContainsKey(newIndex))
			{
				LoadPages(newIndex);
			}

			SwitchPages(m_pages[newIndex], m_pages[oldIndex]);

			m_pageIndexText.text = (newIndex + 1).ToString();
		};

		m_btnHome.onMouseClick += (MouseResponder a) =>
		{
			// Clearing the saved index makes the next Start open on the chapter list.
			GameState.Remove("sg_page_index");
			m_chapters.Show();
			HideCurrentPage();
		};

		m_btnClose.onMouseClick += (MouseResponder a) =>
		{
			// ignoreMouse is set at the end of this handler, so any later click does nothing.
			if (m_fade.ignoreMouse)
				return;

			if (!m_chapters.isShown)
			{
				//Сохранить страницу
				GameState.Set("sg_page_index", (float)m_arrowsSwitcher.currIndex);
			}

			if (m_screenStack != null)
				m_screenStack.Pop(this);
			m_fade.ignoreMouse = true;
		};

		// The index is stored as a float and cast back. -1 means nothing was saved.
		int index = (int)(float)GameState.Get("sg_page_index", -1f);
		if (index != -1)
		{
			LoadPages(index);
			// ShowPage calls LoadPages again, and that second call finds the views already
			// present.
			ShowPage(index);
			m_chapters.Hide();
		}
		else
		{
			HideCurrentPage();
		}
	}

	#region Реализация функциональности скрина
	public override void FadeIn()
	{
		base.FadeIn();
		// Screen fades are passed on to every loaded page view.
		foreach (var v in m_pages.Values)
			v.FadeIn();
	}

	public override void FadeOut()
	{
		base.FadeOut();
		foreach (var v in m_pages.Values)
			v.FadeOut();

		TextMesh text = m_arrowsSwitcher.GetObject<TextMesh>(string.Empty);
		if (text != null)
			text.FadeOutOldWay(0.25f);
	}

	/// <summary>
	/// Same as the parameterless FadeOut, except that from is passed to the base class.
	/// </summary>
	public override void FadeOut(float from = 1)
	{
		base.FadeOut(from);
		foreach (var v in m_pages.Values)
			v.FadeOut();

		TextMesh text = m_arrowsSwitcher.GetObject<TextMesh>(string.Empty);
		if (text != null)
			text.FadeOutOldWay(0.25f);
	}
	#endregion
}

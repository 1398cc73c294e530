using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of the extras level: each tab button shows its page and leaves the one shown before; back
/// returns to the main menu.
/// </summary>
public class ExtrasScreen : Screen
{
	[SerializeField]
	private List<ExtraPage> m_pages = new List<ExtraPage>();

	[SerializeField]
	private List<Button> m_tabs = new List<Button>();

	[SerializeField]
	private Button m_btnBack = null;

	private ExtraPage m_shownPage;

	public override void Start()
	{
		base.Start();

		for (int i = 0; i < m_tabs.Count; i++)
		{
			ExtraPage page = m_pages[i];
			m_tabs[i].onMouseClick += delegate(MouseResponder a) { ShowPage(page); };
		}

		m_btnBack.onMouseClick += delegate(MouseResponder a) { App.LoadLevel("main_menu"); };

		foreach (ExtraPage page in m_pages)
		{
			page.gameObject.active = false;
		}

		if (m_pages.Count > 0)
		{
			ShowPage(m_pages[0]);
		}
	}

	private void ShowPage(ExtraPage page)
	{
		// A page's hooks reach the pages it holds too, such as the concept art page's viewer.
		if (m_shownPage != null)
		{
			foreach (ExtraPage p in m_shownPage.GetObjects<ExtraPage>(true))
			{
				p.Close();
				SetActive(p, false);
			}
			m_shownPage.gameObject.active = false;
		}

		m_shownPage = page;
		page.gameObject.active = true;
		foreach (ExtraPage p in page.GetObjects<ExtraPage>(true))
		{
			p.Open();
			SetActive(p, true);
			p.Activate();
		}
	}

	private static void SetActive(ExtraPage page, bool active)
	{
		ExtraImageViewer viewer = page as ExtraImageViewer;
		if (viewer != null)
		{
			viewer.IsActive = active;
		}

		ExtraMusicPage music = page as ExtraMusicPage;
		if (music != null)
		{
			if (active)
			{
				music.Enable();
			}
			else
			{
				music.Disable();
			}
		}
	}
}

/*
 * Reads the strategy guide XML into two outputs: a map from chapter title to that chapter's first
 * page index, and a flat list of page records. The static Parse walks whatever chapter nodes it is
 * given, so callers can pass nodes from any document. The instance form loads a bundled text
 * resource in its constructor, selects xml/guide/chapter and delegates to it. Page indices are
 * zero-based and run on across chapters.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;

public class SGXmlParser
{
	private XmlDocument m_document;

	/// <summary> Конструктор по умолчанию.</summary>
	public SGXmlParser()
	{
		m_document = new XmlDocument();
		TextAsset asset = Resources.Load("strategy_guide/guide") as TextAsset;
		m_document.Load(new MemoryStream(asset.bytes));
	}

	/// <summary> Распарсить XML, используя SelectNodes</summary>
	public static void Parse(XmlNodeList chaptersList, Dictionary<string, int> chapters, List<SGPageInfo> pages)
	{
		int currentPage = 0;
		foreach (XmlNode chapter in chaptersList)
		{
			//Заголовки глав
			string title = chapter.SelectSingleNode("h2").InnerText;
			// currentPage still holds the pages counted so far, so a first chapter with 3 pages
			// maps to 0 and the next chapter maps to 3. A repeated title makes Dictionary.Add
			// throw.
			chapters.Add(title, currentPage);

			XmlNodeList pagesList = chapter.SelectNodes("page");
			currentPage += pagesList.Count;
			//Страницы
			foreach (XmlNode page in pagesList)
			{
				SGPageInfo pageInfo = new SGPageInfo();
				//Имена картинок
				XmlNodeList images = page.SelectNodes("img");
				foreach (XmlNode imgPlace in images)
				{
					string imageFile = imgPlace.Attributes.GetNamedItem("src").Value;
					// Cuts the src value at its last dot, so "map.v2.png" becomes "map.v2". A src
					// with no dot gives LastIndexOf -1, and Substring throws.
					pageInfo.imageNames.Add(imageFile.Substring(0, imageFile.LastIndexOf('.')));
				}//foreach imgPlace

				//Контент
				XmlNode ul = page.SelectSingleNode("ul");
				if (ul != null)
				{
					XmlNodeList contentLines = ul.SelectNodes("li");
					foreach (XmlNode line in contentLines)
					{
						// Each li becomes a bullet, a tab, its text and a newline. A page with no
						// ul keeps an empty text.
						pageInfo.text += "•\t" + line.InnerText + "\n";
					}
				}
				pages.Add(pageInfo);
			}//foreach page
		}//foreach chapter
	}

	public void Parse(Dictionary<string, int> chapters, List<SGPageInfo> pages)
	{
		XmlNodeList chaptersList = m_document.SelectNodes("xml/guide/chapter");
		Parse(chaptersList, chapters, pages);
	}
}//SGXmlParser

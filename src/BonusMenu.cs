/*
 * Builds a bonus dialog that, outside the editor, reads a links table from links.txt and turns two
 * of its entries into clickable text labels parented to the background sprite. Each label's object
 * name is its text id, and that name is also the key into m_links, so the click handler finds the
 * URL from the clicked object alone. Hovering turns a label green and leaving restores its resting
 * teal. The close button closes the dialog.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BonusMenu : Dialog
{
	[SerializeField]
	private Button m_btnClose = null;

	[SerializeField]
	private Sprite m_background = null;

	/// <summary>
	/// Maps a label's object name (its text id) to its URL. CreateHyperLink fills it and
	/// OnTextMouseClick reads it.
	/// </summary>
	Dictionary<string, string> m_links = new Dictionary<string, string>();

	public override void Start()
	{
		base.Start();

		StringTable linksTable = new StringTable();

		// When running in the editor, no links file is read and no labels are created.
		if (!Application.isEditor)
		{
			try
			{
				// "/../" points one folder above the data folder.
				string fileName = Application.dataPath + "/../links.txt";
				if (File.Exists(fileName))
				{
					linksTable.Load(fileName);

					// Any exception while loading or creating the labels is logged by the catch
					// below, and the close handler is still attached afterwards.
					CreateHyperLink("STRATEGY_GUIDE", linksTable["STRATEGY_GUIDE"], new Vector2(0f, 50f));
					CreateHyperLink("FORUM", linksTable["FORUM"], new Vector2(0f, -10f));
				}
				else
				{
					MessageDialog.DoShow("message_dialog", "can't find file 'links.txt'");
				}
			}
			catch (System.Exception e)
			{
				LOG.Log(e.ToString());
			}
		}

		m_btnClose.onMouseClick += delegate(MouseResponder responder) { Close(); };
	}

	private void CreateHyperLink(string textId, string link, Vector2 pos)
	{
		TextMesh textMesh = TextMeshExtensions.CreateTextMesh(
			Localization.GetString(textId, "bonus_menu"), "himalaya", 14f);
		textMesh.name = textId;
		textMesh.transform.parent = m_background.transform;
		textMesh.transform.localPosition = new Vector3(pos.x, pos.y, -10f);
		textMesh.anchor = TextAnchor.MiddleCenter;
		// The box collider gives the label a hit area for the mouse events wired below.
		textMesh.gameObject.AddComponent<BoxCollider>();
		// This resting color must match the one OnTextMouseLeave restores.
		textMesh.renderer.material.color = new Color(0.5f, 0.75f, 0.67f);
		GameElement gameElement = textMesh.gameObject.AddComponent<GameElement>();

		// Dictionary.Add throws on a repeated name, so each text id can be turned into a link only
		// once per menu.
		m_links.Add(textMesh.name, link);
		gameElement.onMouseEnter += OnTextMouseEnter;
		gameElement.onMouseLeave += OnTextMouseLeave;
		gameElement.onMouseClick += OnTextMouseClick;
	}

	private void OnTextMouseEnter(MouseResponder text)
	{
		TextMesh textMesh = text.GetComponent<TextMesh>();
		textMesh.renderer.material.color = new Color(0.0f, 0.8f, 0.0f);
	}

	private void OnTextMouseLeave(MouseResponder text)
	{
		TextMesh textMesh = text.GetComponent<TextMesh>();
		textMesh.renderer.material.color = new Color(0.5f, 0.75f, 0.67f);
	}

	private void OnTextMouseClick(MouseResponder text)
	{
		Application.OpenURL(m_links[text.name]);
	}
}

/*
 * Shows the credits screen: it plays music and a background video, then stacks optional logos and
 * one localized text per key of the "credits" table inside a container that scrolls upward every
 * frame. Start places items top-down by lowering m_MaxPositionY by each item's height plus a gap,
 * so it finishes as the negative height of the whole content. DoUpdate uses that value to decide
 * when to snap the container back to y = 0 and loop. The close button goes to extras if the
 * collectors-game-complete flag is set, and to the main menu otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class Credits : Screen
{
	[SerializeField]
	private float ScrollSpeed = 30.0f;

	[SerializeField]
	private Vector2 Size = new Vector2(1024f, 768f);

	[SerializeField]
	private Font MainFont = null;

	[SerializeField]
	private Texture Logo2 = null;

	[SerializeField]
	private Texture m_gameLogoTextureCE = null;

	[SerializeField]
	private Texture m_gameLogoTexture = null;

	[SerializeField]
	private Button m_btnClose = null;

	[SerializeField]
	private Sprite m_creditVideo = null;

	private GameObject m_ScrolledObject = null;

	/// <summary>
	/// Local Y of the next item. It starts at 0 and only decreases.
	/// </summary>
	private float m_MaxPositionY;

	public override void Start()
	{
		base.Start();

		AudioSystem.PlayMusic("mayak-killer_4");

		m_creditVideo.PlayVideo(true);

		m_btnClose.onMouseClick += delegate(MouseResponder a)
		{
			if (GameState.Has("COLLECTORS_GAME_HAS_COMPLETE"))
				App.LoadLevel("extras");
			else
				App.LoadLevel("main_menu");
		};

		m_ScrolledObject = new GameObject("ScrolledArea");
		m_ScrolledObject.transform.parent = gameObject.transform;
		m_ScrolledObject.transform.position = new Vector3(840f, 100f, -200);
		m_ScrolledObject.AddComponent<GameElement>(); 
		m_MaxPositionY = 0f;

		if (Logo2 != null)
		{
			Sprite logoTile = Sprite.Create("Logo2", null, Logo2);
			logoTile.HotSpotToCenter();
			logoTile.AttachTo(m_ScrolledObject);
			logoTile.transform.localPosition = new Vector3(0f, m_MaxPositionY, 0f);
			// The logo is centered on its position, and the next item starts one full logo height
			// plus 10 units lower.
			m_MaxPositionY -= logoTile.renderer.bounds.size.y + 10f;
		}

		// The collectors-edition logo replaces the standard one only in that edition, and only
		// when it is assigned.
		if (App.COLLECTORS_EDITION && m_gameLogoTextureCE != null)
		{
			m_gameLogoTexture = m_gameLogoTextureCE;
		}

		if (m_gameLogoTexture != null)
		{
			Sprite logoTile = Sprite.Create("Logo3", null, m_gameLogoTexture);
			logoTile.HotSpotToCenter();
			logoTile.AttachTo(m_ScrolledObject);
			logoTile.transform.localPosition = new Vector3(0f, m_MaxPositionY, 0f);
			logoTile.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			// Renderer bounds are in world space, so this height already reflects the 0.7 scale.
			// Only half of it plus 10 is subtracted.
			m_MaxPositionY -= logoTile.renderer.bounds.size.y / 2f + 10f;
		}

		m_MaxPositionY -= 25f;

		Dictionary<string, string>.KeyCollection keys = Localization.TableKeys("credits");
		foreach (string key in keys)
		{
			LocalizedText t = LocalizedText.Create(key, "credits");
			t.AttachTo(m_ScrolledObject);
			t.transform.localScale = new Vector3(10f, 10f, 1f);

			TextMesh tm = t.GetComponent<TextMesh>();
			tm.font = MainFont;
			tm.lineSpacing = 1f;
			tm.renderer.sharedMaterial = MainFont.material;
			tm.AlignWords(367f);
			tm.alignment = TextAlignment.Center;
			tm.anchor = TextAnchor.UpperCenter;

			// Keys containing "title" are drawn yellow and get an extra 20-unit gap above them.
			if (key.Contains("title"))
			{
				tm.renderer.material.color = Color.yellow;
				m_MaxPositionY -= 20f;
			}

			tm.transform.localPosition = new Vector3(0f, m_MaxPositionY, 0f);
			// The text is anchored upper-center and hangs down from its position, so subtracting
			// its height plus 10 puts the next entry just below it.
			m_MaxPositionY -= tm.renderer.bounds.size.y + 10.0f;
		}
	}

	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);

		if (m_ScrolledObject != null)
		{
			// The container rises ScrollSpeed units per second, for example 30 units per second by
			// default.
			m_ScrolledObject.transform.position += new Vector3(0f, timeDelta * ScrollSpeed, 0f);
		}

		// Example: content height 2000 gives m_MaxPositionY = -2000. With Size.y 768, the limit is
		// |-2000 - 998.4| = 2998.4, and past that the container jumps back to y = 0.
		if (m_ScrolledObject.transform.position.y > Mathf.Abs(m_MaxPositionY - Size.y * 1.3f))
		{
			Vector3 pos = m_ScrolledObject.transform.position;
			pos.y = 0f;
			m_ScrolledObject.transform.position = pos;
		}
	}
}

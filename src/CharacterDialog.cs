/*
 * Plays a sequence of dialog frames, each pairing an optional background element with a
 * localization tag for its text. Create finds or makes a "dialogs" holder centred on screen, then
 * Prepare builds or reuses the panel, text and skip-hint children, and Init parses the data. Play
 * hides the in-game panel and shows frame 0. A click on a full-screen ActiveZone advances, as does
 * a positive displayTime counted down in DoUpdate. After the last frame, Finish calls onFinish and
 * restores the panel. m_currentFrame holds the shown index, or -1 before the first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Neither the constructor nor Init sets voice or displayTime. Callers set them through frames
/// after Create.
/// </summary>
public class DialogFrame
{
	public GameElement background = null;
	public AudioItem voice = null;
	public string tag = string.Empty;
	/// <summary>
	/// Only a value above zero starts an automatic advance; -1 waits for a click.
	/// </summary>
	public float displayTime = -1;
	
	public DialogFrame(GameElement bg, string t)
	{
		background = bg; tag = t;
	}
}


public class CharacterDialog:MonoBehaviourEx
{
	List<DialogFrame> m_frames = null;
	public List<DialogFrame> frames {get {return m_frames;}}
	Sprite m_frameSprite = null;
	TextMesh m_dialogText = null;
	TextMesh m_dialogClickText = null;
	/// <summary>
	/// Init resets this to null, so assign it after Create.
	/// </summary>
	public Action onFinish = null;
	
	private void Init(params object[] dialogData)
	{
		onFinish = null;
		
		m_frames = new List<DialogFrame>();
		// Data is read in pairs: a background, which may be null, then a tag string. The count
		// must be even. For example, (bgA, "t1", null, "t2") gives two frames, the second without
		// a background.
		for (int i = 0; i < dialogData.Length; i += 2)
		{
			GameElement background = dialogData[i] as GameElement;
			string text = dialogData[i + 1] as string;
			m_frames.Add(new DialogFrame(background, text));
		}
		
		m_currentFrame = -1;
	}
	
	int m_currentFrame = -1;
	
	private bool ShowNextFrame()
	{
		// With 3 frames, indices 1 and 2 are shown from here. When the index is 2 it returns
		// false, and Continue calls Finish.
		if (m_currentFrame < m_frames.Count - 1)
		{
			ShowFrame(m_currentFrame + 1);
			return true;
		}
		
		return false;
	}
	
	public void Play()
	{
		IngamePanel.HideDynamically();
		ShowNextFrame();
	}
	
	
	/// <summary>
	/// Shows the frame.
	/// </summary>
	/// <param name='frameNum'>
	/// Frame number.
	/// </param>
	private void ShowFrame(int frameNum)
	{
		DialogFrame nextFrame = m_frames[frameNum];
		GameElement background = nextFrame.background;
			
		// Only the first frame fades in the panel. Later frames compare backgrounds by reference,
		// so consecutive frames sharing one background keep it shown without a new fade.
		if (frameNum == 0) // first frame
		{
			m_frameSprite.Show();
			m_frameSprite.FadeIn(1.0f);
			if (background != null)
			{
				// A non-null background must be a Sprite for PlayVideo.
				Sprite sprite = background as Sprite;
				sprite.PlayVideo(false);
				background.Show();
				background.FadeIn(1.0f);
				background.ignoreMouse = true;
			}
		}
		else // not first frame
		{
			// m_currentFrame still holds the previous index here; it is updated only at the end of
			// this method.
			DialogFrame currentFrame = m_frames[m_currentFrame];
			GameElement currentBackground = currentFrame.background;
			
			if (background != currentBackground)
			{
				if (background != null)
				{
					Sprite sprite = background as Sprite;
					sprite.PlayVideo(false);
					background.Show();
					background.FadeIn(1.0f);
					background.ignoreMouse = true;
				}
				
				if (currentBackground != null)
				{
					currentBackground.FadeOut(1.0f);
					
					Sprite sprite = currentBackground as Sprite;
					sprite.PlayVideo(false);
				}
			}
			
			// The previous voice stops whether or not the background changed.
			if (currentFrame.voice != null)
				currentFrame.voice.Stop();
		}
		
		if (nextFrame.voice != null)
			nextFrame.voice.Play();
		
		m_dialogText.text = Localization.GetString(nextFrame.tag, "dialogs");
		m_dialogText.renderer.enabled = true;
		m_dialogClickText.renderer.enabled = true;
		m_dialogText.AlignWords(910);
		
		m_dialogText.FadeInOldWay(1, 0.25f);

		
		// The ActiveZone and a screen-sized BoxCollider are added on the first frame only and
		// reused afterwards, so a click anywhere on the dialog advances it.
		ActiveZone activeZone = gameObject.GetComponent<ActiveZone>();
		if(activeZone == null)
		{
			activeZone = gameObject.AddComponent<ActiveZone>();
			BoxCollider col = gameObject.AddComponent<BoxCollider>();
			col.size = new Vector3(App.ScreenWidth,App.ScreenHeight,0.0f);
		}
		else
		{
			// Re-arms the zone, because Continue set it to ignore the mouse.
			activeZone.ignoreMouse = false;
		}
			
		
		// Assigned rather than added, so repeated frames do not stack handlers.
		activeZone.onMouseClick = Continue;
		
		m_currentFrame = frameNum;
		
		// A displayTime of zero or less leaves the countdown off.
		m_skipFrameTime = nextFrame.displayTime;
	}
	
	private float m_skipFrameTime = -1;
	
	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		
		// For example, with displayTime 3 and timeDelta 0.02, Continue runs on the 150th update,
		// with no responder passed.
		if (m_skipFrameTime > 0)
		{
			m_skipFrameTime -= timeDelta;
			
			if ( m_skipFrameTime <= 0)
			{
				Continue();
			}
		}
	}
	
	private void Continue(MouseResponder mrsp=null)
	{
		// Clearing the timer here keeps a click and an expiring timer from both advancing the same
		// frame.
		m_skipFrameTime = -1;
		
		// Mouse input stays ignored until ShowFrame re-arms it, and after the last frame it
		// remains off.
		if( mrsp != null )
		{
			mrsp.ignoreMouse = true;
		}
		else
		{
			ActiveZone activeZone = gameObject.GetComponent<ActiveZone>();
			if(activeZone != null) 
				activeZone.ignoreMouse = true;
		}
		
		
		if( !ShowNextFrame() )
		{
			Finish();
		}
	}
	
	private void Finish()
	{
		m_skipFrameTime = -1;
		
		m_frameSprite.Hide();
		m_dialogText.renderer.enabled = false;
		m_dialogClickText.renderer.enabled = false;
		
		if (onFinish != null)
			onFinish();
		
		// Runs after onFinish has been invoked, so the callback sees the last background and voice
		// still active.
		DialogFrame currentFrame = m_frames[m_currentFrame];
		
		GameElement currentBackground = currentFrame.background;
		// Relies on GameElement's implicit conversion to bool, which skips a missing background.
		if (currentBackground == true)
			currentBackground.Hide();
		
		if (currentFrame.voice != null)
			currentFrame.voice.Stop();
		
		IngamePanel.ShowDynamically();
	}
	
	
	void Prepare()
	{
		// Each of the three children is looked up by name and built only when absent, so a later
		// Create on the same holder reuses them.
		Transform frameTransform = transform.FindChild("frame");
		m_frameSprite = null;
		GameObject frameGameObject = null;
		if (frameTransform != null)
			frameGameObject = frameTransform.gameObject;
		
		if (frameGameObject == null)
		{
			frameGameObject = new GameObject();
			frameGameObject.name = "frame";
			frameGameObject.transform.parent = transform;
			frameGameObject.transform.localPosition = new Vector3(0, -278, -50);
			
			m_frameSprite = frameGameObject.AddComponent<Sprite>();
			// Loaded once and cached in a static field shared by every dialog.
			if (s_dialogFrameTexture == null)
				s_dialogFrameTexture = Resources.Load("gui/character_dialog/panel") as Texture;
			
			m_frameSprite.hotSpot = new Vector2(512, 124);
			m_frameSprite.omitColliderAutoCreation = true;
			
			m_frameSprite.Init(null, s_dialogFrameTexture);
		}
		else
		{
			m_frameSprite = frameGameObject.GetComponent<Sprite>();
		}
		
		Transform textTransform = transform.FindChild("text");
		GameObject textGameObject= null;
		if (textTransform != null)
			textGameObject = textTransform.gameObject;
		
		m_dialogText = null;
		if (textGameObject == null)
		{
			textGameObject = new GameObject();
			textGameObject.name = "text";
			textGameObject.transform.parent = transform;
			textGameObject.transform.localPosition = new Vector3(-455, -215, -55);
			
			m_dialogText = textGameObject.AddComponent<TextMesh>();
			m_dialogText.font = (Font)Resources.Load("gui/font/maiandra");
			m_dialogText.anchor = TextAnchor.UpperLeft;
			m_dialogText.characterSize= 8;
			MeshRenderer renderer = textGameObject.AddComponent<MeshRenderer>();
			renderer.castShadows = false;
			renderer.receiveShadows = false;
			renderer.material = m_dialogText.font.material;
			renderer.material.color = new Color(0.92941177f, 0.74901962f, 0.44313726f, 1);
		}
		else
		{
			m_dialogText = textGameObject.GetComponent<TextMesh>();
		}
		
		Transform clickTextTransform = transform.FindChild("clicktext");
		GameObject clickTextGameObject= null;
		if (clickTextTransform != null)
			clickTextGameObject = clickTextTransform.gameObject;
		
		m_dialogClickText = null;
		if (clickTextGameObject == null)
		{
			clickTextGameObject = new GameObject();
			clickTextGameObject.name = "clicktext";
			clickTextGameObject.transform.parent = transform;
			clickTextGameObject.transform.localPosition = new Vector3(460, -350, -55);
			m_dialogClickText = clickTextGameObject.AddComponent<TextMesh>();
			m_dialogClickText.font = (Font)Resources.Load("gui/font/maiandra");
			m_dialogClickText.anchor = TextAnchor.LowerRight;
			m_dialogClickText.alignment = TextAlignment.Right;
			m_dialogClickText.characterSize= 7;
			// The hint text is set only when this child is built; a reused child keeps its
			// existing text.
			m_dialogClickText.text = Localization.GetString("dialog_skip_phrase");
			MeshRenderer renderer = clickTextGameObject.AddComponent<MeshRenderer>();
			renderer.castShadows = false;
			renderer.receiveShadows = false;
			renderer.material = m_dialogClickText.font.material;
			renderer.material.color = new Color32(11, 94, 112, 255);
		}
		else
		{
			m_dialogClickText = clickTextGameObject.GetComponent<TextMesh>();
		}
	}
	
	static Texture s_dialogFrameTexture = null;
	
	public static CharacterDialog Create(Component parent, params object[] data)
	{
		GameObject dialogHolder = parent.GetChild("dialogs", false);
		if (dialogHolder == null)
		{
			dialogHolder = new GameObject();
			dialogHolder.name = "dialogs";
			dialogHolder.transform.parent = parent.transform;
			dialogHolder.transform.localPosition = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, -700);
		}
		
		
		CharacterDialog dialog = dialogHolder.GetComponent<CharacterDialog>();
		if (dialog == null)
		{
			dialog = dialogHolder.AddComponent<CharacterDialog>();
		}
		
		// Prepare must set the child references before Init and Play use them.
		dialog.Prepare();
		dialog.Init(data);
		
		return dialog;
	}
}

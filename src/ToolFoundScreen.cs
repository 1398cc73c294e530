/*
 * A popup announcing a found tool. The static Show stores the tool and callback in static pending
 * fields and asks App to load the screen, optionally after a delay. When the instance's Start
 * runs, it takes those fields, builds the icon and texts, and subscribes the callback to onFinish.
 * Because the pending fields are static, a second Show before Start overwrites the first tool and
 * callback. Close pops the screen, calls onFinish, then animates the icon away and destroys it.
 */
using UnityEngine;
using System;

public class ToolFoundScreen : Screen
{
	public Action<ToolFoundScreen> onFinish;
	private Sprite m_toolImage;

	#region Components
	public ColorPlane m_fade;
	public TextMesh m_title;
	public TextMesh m_yhvf;
	public TextMesh m_toolNameTitle;
	public Button m_closeButton;
	#endregion


	public override void Start()
	{
		base.Start();

		// Clicking either the fade plane or the close button closes the screen.
		m_fade.onMouseClick += Close;
		m_closeButton.onMouseClick += Close;

		if (m_pendingTool != null)
		{
			Init(m_pendingTool);
			m_pendingTool = null;
		}
		if (m_pendingCallback != null)
		{
			onFinish += m_pendingCallback;
			m_pendingCallback = null;
		}

		PlaySound("common/tool_found");
	}

	#region Показ
	private static Tool m_pendingTool = null;
	private static Action<ToolFoundScreen> m_pendingCallback = null;

	/// <summary>
	/// -1 means no delay. DoShow uses a positive value once and then resets it, and a value of zero
	/// or below loads without delay.
	/// </summary>
	private static float m_showDelay = -1;

	private static void DoShow(Tool tool, Action<ToolFoundScreen> onFinishCallback)
	{
		m_pendingTool = tool;
		m_pendingCallback = onFinishCallback;
		if (m_showDelay > 0)
		{
			App.LoadScreen("tool_found_screen", m_showDelay);
			m_showDelay = -1;
		}
		else
		{
			App.LoadScreen("tool_found_screen");
		}
	}

	private void Init(Tool tool)
	{
		m_toolNameTitle.text = tool.localizedName;

		GameObject obj = new GameObject("toolIcon");
		obj.transform.parent = this.transform;
		m_toolImage = obj.AddComponent<Sprite>();

		Texture texture = tool.image;
		// Integer division puts the hot spot at the centre, so a 101x50 texture gives (50, 25).
		m_toolImage.hotSpot = new Vector2(texture.width / 2, texture.height / 2);
		m_toolImage.Init(null, texture);
		m_toolImage.transform.localPosition = new Vector3(512, 425, -150);
		// Shrinks tall icons to a height of 160, so a 320-high texture gets scale 0.5. Shorter
		// textures keep their size.
		if (texture != null && texture.height > 160)
			m_toolImage.transform.localScale = new Vector3(160.0f / texture.height, 160.0f / texture.height, 1);

		TextMesh titleMesh = GetObject<TextMesh>("title");
		titleMesh.text = Localization.GetString("well_done");

		TextMesh foundToolMesh = GetObject<TextMesh>("yhvf");
		foundToolMesh.text = Localization.GetString("found_tool");
	}
	#endregion

	#region Закрытие
	/// <summary>
	/// Закрыть этот скрин
	/// </summary>
	public void Close(MouseResponder closeZone)
	{
		// Mouse input on the fade plane and the close button is shut off before anything else.
		// onFinish runs after the pop. The icon then moves to (512, 0, -5000) and scales to 0.2
		// over 0.5 s, and a 1 s timer destroys it.
		m_toolImage.Detach();
		m_fade.ignoreMouse = true;
		m_closeButton.Disable();

		if (m_screenStack != null)
			m_screenStack.Pop(this);

		var handle = onFinish;
		if (handle != null)
			handle(this);

		float changeTime = 0.5f;
		m_toolImage.gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(512, 0, -5000), 0, changeTime, ChangeType.StartToEnd);
		m_toolImage.gameObject.AddComponent<ScaleChanger>().Change(new Vector3(0.2f, 0.2f, 1), 0, changeTime, ChangeType.StartToEnd);
		m_toolImage.gameObject.AddComponent<Timer>().Init(1, (Timer timer) =>
		{
			UnityEngine.Object.Destroy(m_toolImage.gameObject);
		}, false);
	}
	#endregion

	#region Изменение свойств POS
	public override bool freezesStackOnPush { get { return false; } }
	#endregion

	#region Плавное появление - плавное исчезновение

	public override void FadeIn()
	{
		base.FadeIn();

		m_title.FadeInOldWay(1, 0.25f);
		m_yhvf.FadeInOldWay(1, 0.25f);
		m_toolNameTitle.FadeInOldWay(1, 0.25f);
	}

	public override void FadeOut()
	{
		base.FadeOut();

		m_title.FadeOutOldWay(0.25f);
		m_yhvf.FadeOutOldWay(0.25f);
		m_toolNameTitle.FadeOutOldWay(0.25f);
	}

	public override void FadeOut(float from = 1)
	{
		base.FadeOut(from);

		m_title.FadeOutOldWay(0.25f);
		m_yhvf.FadeOutOldWay(0.25f);
		m_toolNameTitle.FadeOutOldWay(0.25f);
	}
	#endregion

	/// <summary>
	/// Fades out when another screen covers this one, and fades back in when it becomes top again.
	/// </summary>
	public override void OnResignTop()
	{
		FadeOut();
		base.OnResignTop();
	}
	public override void OnBecameTop()
	{
		FadeIn();
		base.OnBecameTop();
	}
	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);

		// Escape opens the in-game menu only while this screen is the top of its stack.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			var stack = m_screenStack;
			if (stack != null && stack.Top() == this)
			{
				IngameMenuScreen.DoShow();
			}
		}
	}

	/// <summary>
	/// Показать окно получения инструментов
	/// </summary>
	public static void Show(Tool tool, Action<ToolFoundScreen> onFinishCallback = null)
	{
		DoShow(tool, onFinishCallback);
	}

	/// <summary>
	/// Показать окно получения инструментов
	/// </summary>
	public static void Show(Tool tool, Action<ToolFoundScreen> onFinishCallback, float delay)
	{
		// The delay is stored in the static field and used by DoShow.
		m_showDelay = delay;
		DoShow(tool, onFinishCallback);
	}
}

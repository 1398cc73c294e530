/*
 * A sprite-based button picks its displayed frame from its state: frame 3 when disabled, 2 while
 * pressed, 1 while hovered and 0 otherwise. Its texture therefore holds four rows, which Create
 * sets up. Clicks reach the base handler only while the button's own flag is on. Create builds a
 * new button on a fresh GameObject, and Clone copies an existing one's transform and sprite
 * settings.
 */
using UnityEngine;

public class Button:Sprite
{
	private bool m_enabled = true;
	
	public override void Awake()
    {	
		// The test is against string.Empty, so a null sound name is not replaced with the default.
		if( MouseEnterSound == string.Empty )
		{
			MouseEnterSound = "common/button_enter";
		}
		
		if( MouseClickSound == string.Empty )
		{
			MouseClickSound = "common/button_click";
		}
		
		base.Awake();
	}
	
	public override void Start ()
	{
		_CheckTextureReadable();
	}
	
	public override void DoUpdate(float timeDelta)
	{
		// Рисуем кнопку
		if( !m_enabled)
		{
			// The order of checks sets priority: disabled beats pressed, and pressed beats
			// hovered. A pressed and hovered button shows frame 2.
			frame = 3;
			return;
		}

		if(m_mouseDown)
		{
			frame = 2;
			return;
		}
		else if(m_mouseOver)
		{
			frame = 1;
			return;
		}
		
		frame = 0;
	}
	
	public void Enable()
	{
		m_enabled = true;
	}
	
	public void Disable()
	{
		m_enabled = false;
	}
	
	/// <summary>
	/// Reads and writes the same flag that Enable and Disable set.
	/// </summary>
	public bool enabled
	{
		get
		{
			return m_enabled;
		}
		set
		{
			m_enabled = value;
		}
	}
	
	public override void LeftMouseClick(Vector2 mp)
	{
		if( m_enabled)
		{
			base.LeftMouseClick(mp);
		}
		// The pressed flag is cleared even when disabled, so a button re-enabled later does not
		// come back showing frame 2.
		m_mouseDown = false;
	}
	
	public static Button Create(string name, Shader shader, Texture texture, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		Button button = go.AddComponent<Button>();
		button.Init(shader, texture);
		
		// Four rows, one per state frame chosen in DoUpdate.
		button.rowsCount = 4;
		button.HotSpotToCenter();
		button.Resize();
		
		MeshCollider col = go.GetComponent<MeshCollider>();
		col.enabled = false;
		col.enabled = true;
		return button;
	}

    public override GameElement CloneElement()
    {
        return Clone();
    }
	
		public Button Clone()
		{
			// The clone gets the same parent and local transform, so it appears in the same place.
			// The button flag is copied, but the mouse state is not.
			GameObject go = new GameObject(name + "(clone)");
			go.transform.parent = transform.parent;
			go.transform.localPosition = transform.localPosition;
			go.transform.localScale = transform.localScale;
			go.transform.localRotation = transform.localRotation;
			Button sprite = go.AddComponent<Button>();
			sprite.Init(material.shader, texture);
			sprite.material.color = material.color;
			
			sprite.width = width;
			sprite.height = height;
			sprite.hotSpot = hotSpot;
			sprite.framesCount = framesCount;
			sprite.frame = frame;
			sprite.FPS = FPS;
			sprite.gameObject.layer = gameObject.layer;
			sprite.autoPlaytype = autoPlaytype;
			sprite.enabled = enabled;
			sprite.Resize();
			
			return sprite;
		}
}

/*
 * Pages through a list of sprites with left and right buttons, fading the outgoing image out and
 * the incoming one in. Images come from every Texture under m_resourcesPath in Resources, or from
 * child Sprite objects when that path is empty. When m_dynamicInitialized is false, loading
 * happens in Start. Otherwise it waits until Open, and resourcesLoaded blocks the buttons until
 * then. CastVisibleCondition, called from Start and Activate, sets the button states from m_index
 * and shows only the current image. Subclasses change this behavior through the virtual show and
 * hide hooks and m_onInitializeDone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExtraImageViewer : ExtraPage
{
	[SerializeField]
	private string m_resourcesPath = string.Empty;

	[SerializeField]
	private Button m_btnLeft = null;

	[SerializeField]
	private Button m_btnRight = null;

	[SerializeField]
	private bool m_dynamicInitialized = false;

	private bool m_resourcesInitialized = false;

	/// <summary>
	/// True when loading is not deferred, or when deferred loading has already run.
	/// </summary>
	private bool resourcesLoaded
	{
		get
		{
			return !m_dynamicInitialized || m_resourcesInitialized;
		}
	}

	private bool m_isActive;

	/// <summary>
	/// Invoked with (hidden, shown), which is the reverse of SwitchSprites' parameter order.
	/// </summary>
	private Action<Sprite, Sprite> m_onSwitchFrame;

	protected List<Sprite> m_images;

	/// <summary>
	/// The buttons only step when a neighbour exists, so this stays within [0, Count - 1] for a
	/// non-empty list.
	/// </summary>
	private int m_index;

	protected Action m_onInitializeDone;

	public Sprite CurrentImage
	{
		get
		{
			// Throws if images are not loaded yet or the list is empty.
			return m_images[m_index];
		}
	}

	public bool IsActive
	{
		get
		{
			return m_isActive;
		}
		set
		{
			m_isActive = value;
		}
	}

	public Action<Sprite, Sprite> OnSwitchFrame
	{
		get
		{
			return m_onSwitchFrame;
		}
		set
		{
			m_onSwitchFrame = value;
		}
	}

	protected virtual void Start()
	{
		if (!m_dynamicInitialized)
		{
			Initialize();
		}

		CastVisibleCondition();

		m_btnLeft.onMouseClick += delegate(MouseResponder a)
		{
			// Clicks are ignored while the page is inactive or while deferred images have not
			// loaded.
			if (!m_isActive || !resourcesLoaded)
			{
				return;
			}

			if (m_index > 0)
			{
				m_btnRight.Enable();
				m_index--;
				// After the decrement, the image being hidden is the one at m_index + 1.
				SwitchSprites(m_images[m_index], m_images[m_index + 1]);

				if (m_index == 0)
				{
					m_btnLeft.Disable();
				}
			}
		};

		m_btnRight.onMouseClick += delegate(MouseResponder a)
		{
			if (!m_isActive || !resourcesLoaded)
			{
				return;
			}

			if (m_index < m_images.Count - 1)
			{
				m_btnLeft.Enable();
				m_index++;
				SwitchSprites(m_images[m_index], m_images[m_index - 1]);

				if (m_index == m_images.Count - 1)
				{
					m_btnRight.Disable();
				}

			}
		};

	}

	private void SwitchSprites(Sprite forShow, Sprite forHide)
	{
		if (m_onSwitchFrame != null)
		{
			m_onSwitchFrame.Invoke(forHide, forShow);
		}

		CustomSwitchSprites(forShow, forHide);
	}

	protected virtual void CustomSwitchSprites(Sprite forShow, Sprite forHide)
	{
		forShow.FadeIn(1f);
		forHide.FadeOut(1f);
	}

	protected virtual void ActivateImage(Sprite image)
	{
		image.opacity = 1f;
	}

	protected virtual void DeactivateImage(Sprite image)
	{
		image.opacity = 0f;
	}

	private void CastVisibleCondition()
	{
		if (m_images == null || !resourcesLoaded)
		{
			return;
		}

		m_btnLeft.Enable();

		m_btnRight.Enable();

		// With one image, both this check and the next disable their buttons. With zero images,
		// both buttons are also disabled and the loop below is skipped.
		if (m_index >= m_images.Count - 1)
		{
			m_btnRight.Disable();
		}

		if (m_index <= 0)
		{
			m_btnLeft.Disable();
		}

		if (m_images.Count > 0)
		{
			for (int i = 0; i < m_images.Count; i++)
			{
				DeactivateImage(m_images[i]);
			}
			ActivateImage(m_images[m_index]);
		}

	}

	private void Initialize()
	{
		if (!m_resourcesInitialized)
		{
			// An empty path means the viewer uses its existing child Sprite objects instead of
			// loading from Resources.
			if (m_resourcesPath != string.Empty)
			{
				m_images = new List<Sprite>();

				UnityEngine.Object[] objects = Resources.LoadAll(m_resourcesPath);
				foreach (UnityEngine.Object x in objects)
				{
					// Assets that are not textures are skipped. Each texture becomes a sprite
					// centered on the viewer at z = -1.
					if (x as Texture != null)
					{
						Sprite image = Sprite.Create((x as Texture).name, ShaderHelper.Find("Sprites/Normal"), (x as Texture));
						image.AttachTo(gameObject);
						image.transform.localScale = Vector3.one;
						image.hotSpot = new Vector2(image.width / 2f, image.height / 2f);
						image.transform.localPosition = new Vector3(0, 0, -1);
						image.Resize();

						m_images.Add(image);
					}
				}
			}
			else
			{
				m_images = this.GetObjects<Sprite>(true);
			}

			// This is set even when no textures were found, so loading runs at most once per
			// object.
			m_resourcesInitialized = true;

			// The hook runs after the list is complete, so a subclass can adjust every image.
			if (m_onInitializeDone != null)
			{
				m_onInitializeDone.Invoke();
			}
		}
	}

	public override void Open()
	{
		if (m_dynamicInitialized)
		{
			Initialize();
		}
	}

	public override void Activate()
	{
		CastVisibleCondition();
	}
}

/*
 * Segmented progress bar: Awake clones one template sprite into m_requiredFieldCount segments
 * spaced horizontally by the segment width. Setting Value clamps it to [0, 1], shows the first
 * floor(Value × count) segments and hides the rest.
 */
using UnityEngine;

public class ExtraProgressBar : MonoBehaviourEx
{
	[SerializeField]
	private Sprite m_fieldPart = null;

	private Sprite[] m_fieldParts;

	private float m_value;

	[SerializeField]
	private int m_requiredFieldCount = 10;

	/// <summary>
	/// -1 means the width is taken from the template sprite in Awake.
	/// </summary>
	[SerializeField]
	private float m_fielPartdWidth = -1;

	public float Value
	{
		get
		{
			return m_value;
		}
		set
		{
			m_value = Mathf.Clamp01(value);

			UpdateTimeLine();
		}
	}

	private void Awake()
	{
		if (m_fielPartdWidth == -1)
		{
			m_fielPartdWidth = m_fieldPart.width;
		}

		GenerateFieldParts();
	}

	private void UpdateTimeLine()
	{
		foreach (Sprite fp in m_fieldParts)
		{
			fp.opacity = 0f;
		}

		// Example: Value 0.37 with 10 segments shows 3, and Value 1 shows all 10. The clamp keeps
		// the count within the array.
		int openedFieldsCount = (int)(m_value * m_requiredFieldCount);
		for (int i = 0; i < openedFieldsCount; i++)
		{
			m_fieldParts[i].opacity = 1f;
		}
	}

	private void GenerateFieldParts()
	{
		m_fieldParts = new Sprite[m_requiredFieldCount];

		// The template itself is segment 0, and each clone i sits i segment widths to the right of
		// it.
		m_fieldParts[0] = m_fieldPart;
		m_fieldPart.scale = new Vector2(1f, 1f);

		for (int i = 1; i < m_requiredFieldCount; i++)
		{
			Sprite newFieldPart = m_fieldPart.Clone();
			newFieldPart.transform.SetLocalX(m_fieldPart.pos.x + i * m_fielPartdWidth);
			m_fieldParts[i] = newFieldPart;
		}
	}
}

/*
 * Builds a row of 30 segment sprites as children in Awake: 15 green, then 9 yellow, then 6 red.
 * ProgressTo lights the first segments in proportion to a 0..1 value and hides the rest. Show and
 * Hide act on the child sprites without changing which segments ProgressTo last chose.
 */
using UnityEngine;
using System.Collections.Generic;

public class MGPowerIndicator : MonoBehaviourEx
{

    [SerializeField]
    Texture m_fillRed;
    [SerializeField]
    Texture m_fillGreen;
    [SerializeField]
    Texture m_fillYellow;

    List<Sprite> m_items = new List<Sprite>();

    const float width = 512f;
    /// <summary>
    /// Segment i sits at (i + 1) * 16.4 - 256, which runs from -239.6 for i = 0 to 236 for i = 29,
    /// centred on the parent.
    /// </summary>
    const float step = 16.4f;
    public const int greenCount = 15;
    public const int yellowCount = 9;
    public const int redCount = 6;
    public const int count = greenCount + yellowCount + redCount;

    public void Awake()
    {
        for (int i = 0; i < count; ++i)
        {
            GameObject go = new GameObject("item_" + i);
            Sprite segment = go.AddComponent<Sprite>();
            Texture tex = m_fillRed;
            // The order of checks sets the colour by index: 0-14 green, 15-23 yellow and 24-29
            // red.
            if (i < greenCount)
            {
                tex = m_fillGreen;
            }
            else if (i < greenCount + yellowCount)
            {
                tex = m_fillYellow;
            }
            segment.Init(ShaderHelper.Find("Sprites/Normal"), tex);
            segment.HotSpotToCenter();
            segment.transform.parent = transform;
            segment.transform.localPosition = new Vector3((i + 1) * step - width / 2, 0, -5f);
            m_items.Add(segment);
        }
    }

    public void ProgressTo(float pwr)
    {
        // The cast truncates: 0.5 lights 15 segments, 0.99 lights 29 and 1.0 lights all 30. The
        // value is expected in 0..1, as ClickProgressMinigame clamps it.
        int litCount = (int)(pwr * count);

        for (int i = 0; i < litCount; ++i)
        {
            m_items[i].Show();
        }
        for (int i = litCount; i < count; ++i)
        {
            m_items[i].Hide();
        }
    }

    public void Show()
    {
        // Acts on every sprite that GetObjects returns, not only on m_items.
        var sprites = this.GetObjects<Sprite>();
        foreach (var sprite in sprites)
        {
            sprite.Show();
        }
    }

    public void Hide()
    {
        var sprites = this.GetObjects<Sprite>();
        foreach (var sprite in sprites)
        {
            sprite.Hide();
        }
    }
}

/*
 * A zone is a group of sprites that opens when its in-trigger is clicked and closes from its
 * out-trigger. Opening shows the sprites and hides the in-trigger, and closing does the reverse.
 * On each toggle the zone tells HiddenObjectPanel which item names to highlight: a closed zone's
 * items are highlighted, and its inversed objects the other way round. The panel keeps one text
 * entry per listed item, rebuilds only the places whose item changed, and repaints an entry when
 * its highlight changes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The zone constructor sets this for each of its sprites that carries an HOItem component.
/// </summary>
public class HOItem : Sprite
{
    public HiddenObjectActiveZone zone;
}

public class HiddenObjectActiveZone
{
    public Action onOpen;
    public Action onClose;
    public System.Action<bool> onToggle;
    
    public string SoundOpen = string.Empty;
    public string SoundClose = string.Empty;

    private bool m_enabled = true;
    private bool m_activated = true;
    /// <summary>
    /// A new zone counts as open without its sprites being touched, so Open does nothing until
    /// Close has run once.
    /// </summary>
    private bool m_open = true;

    private List<Sprite>  m_objects;
    private List<Sprite>  m_inversedObjects;
	private GameElement   m_triggerIn;
    private GameElement   m_inTipHolder;
    private GameElement   m_triggerOut;

    public HiddenObjectActiveZone(GameElement triggerIn, GameElement triggerOut, List<Sprite> objects)
    {
        m_triggerIn     = triggerIn;
        m_triggerOut    = triggerOut;
        // The tip holder is a copy of the in-trigger one unit lower in z, with a zoom cursor. It
        // is shown while the zone is deactivated. The in-trigger is used here before any null
        // check, so it must be given.
        m_inTipHolder   = m_triggerIn.CloneElement();

        Vector3 pos = m_inTipHolder.transform.localPosition;
        pos.z--;
        m_inTipHolder.transform.localPosition = pos;
        m_inTipHolder.cursor = Cursor.Type.Zoom;
        m_inTipHolder.name = m_triggerIn.name + "_tip";

        // Copied, so RemoveObjFromList leaves the caller's list as it was.
        m_objects = new List<Sprite>(objects);

        if (m_triggerIn != null)
        {
            m_triggerIn.cursor = Cursor.Type.HandAnimated;
			m_triggerIn.onMouseClick += Open;
        }
        if (m_triggerOut != null)
        {
            m_triggerOut.cursor = Cursor.Type.HandAnimated;
			m_triggerOut.onMouseClick += Close;
        }

        foreach (var obj in m_objects)
        {
            var hoObj = obj.gameObject.GetComponent<HOItem>();
            if (hoObj != null)
                hoObj.zone = this;

        }
    }

    private void EnableSparkle()
    {
        // The sparkle, if the in-trigger's userInfo holds one, is shown only while the zone is
        // closed.
        if (m_triggerIn != null && m_triggerIn.userInfo.ContainsKey("sparkle"))
        {
            var sparkle = m_triggerIn.userInfo["sparkle"] as GameObject;
            sparkle.active = !m_open;
        }
    }

    private void DisableSparkle()
    {
        if (m_triggerIn != null && m_triggerIn.userInfo.ContainsKey("sparkle"))
        {
            var sparkle = m_triggerIn.userInfo["sparkle"] as GameObject;
            sparkle.active = false;
        }
    }

    public void Open(MouseResponder trigger = null)
    {
        // Does nothing unless the zone is enabled, activated and closed, so repeated clicks are
        // ignored.
        if (!enabled || !activated || open) return;

        this.m_open = true;

        foreach(var obj in m_objects)
        {
            obj.Show();
            obj.ignoreMouse = false;
        }
        if(m_triggerOut != null)
        {
            m_triggerOut.ignoreMouse = false;

            if (m_triggerOut.renderer != null)
                m_triggerOut.renderer.enabled = true;
        }
        if(m_triggerIn != null)
        {
            m_triggerIn.Hide();
        }

        // The sound plays only for a click, since calls from code pass no trigger. It goes through
        // the Screen on the trigger's root object.
        if(SoundOpen != string.Empty && trigger != null)
            trigger.transform.root.GetComponent<Screen>().PlaySound(SoundOpen, false);

        // Opening takes the highlight off this zone's items and puts it on the inversed ones.
        foreach (var obj in m_objects)
            HiddenObjectPanel.HighlightAZEnclosedItem(obj.name, false);

        if (m_inversedObjects != null)
        {
            foreach (var obj in m_inversedObjects)
                HiddenObjectPanel.HighlightAZEnclosedItem(obj.name, true);
        }

        if (onOpen != null)
            onOpen();

        if (onToggle != null)
            onToggle(true);
    }

    public void Close(MouseResponder trigger = null)
    {
        if (!enabled || !activated || !open) return;

        this.m_open = false;

        foreach (var obj in m_objects)
        {
            obj.Hide();
            obj.ignoreMouse = true;
        }
        if (m_triggerOut != null)
        {
            m_triggerOut.ignoreMouse = true;

            if (m_triggerOut.renderer != null)
                m_triggerOut.renderer.enabled = false;
        }
        if (m_triggerIn != null)
        {
            m_triggerIn.Show();
        }

        if (SoundClose != string.Empty && trigger != null)
            trigger.transform.root.GetComponent<Screen>().PlaySound(SoundClose, false);

        foreach (var obj in m_objects)
            HiddenObjectPanel.HighlightAZEnclosedItem(obj.name, true);

        if (m_inversedObjects != null)
        {
            foreach (var obj in m_inversedObjects)
                HiddenObjectPanel.HighlightAZEnclosedItem(obj.name, false);
        }
        
        if (onClose != null)
            onClose();

        if (onToggle != null)
            onToggle(false);
    }

    public void RemoveObjFromList(Task task)
    {
        // A found item leaves the zone, so later toggles no longer show, hide or highlight it.
        var objTask = task as FindObjectTask;
        if (objTask != null && objTask.reference != null)
        {
            var sprite = objTask.reference.GetComponent<Sprite>();
            if (sprite != null)
            {
                m_objects.Remove(sprite);
            }
        }
    }

	public bool activated 
    {
		get { return m_activated; }
		// When deactivated, both triggers ignore clicks and the tip holder shows. When activated,
		// only the trigger that fits the state takes clicks: the in-trigger while closed, the
		// out-trigger while open.
		set 
        { 
            m_activated = value;
			if (!m_activated)
			{
				m_triggerIn.ignoreMouse = true;
				if (m_triggerOut != null)
					m_triggerOut.ignoreMouse = true;
                m_inTipHolder.Show();
			}
			else
			{
				m_triggerIn.ignoreMouse = m_open;
				if (m_triggerOut != null)
					m_triggerOut.ignoreMouse = !m_open;
                m_inTipHolder.Hide();
			}
		}
	}
	public void Activate()
	{
		activated = true;
	}
	public void Deactivate()
	{
		activated = false;
	}

	public bool enabled 
    {
		get { return m_enabled; }
		set 
        { 
            // Close must run while m_enabled is still true, or its guard would return before
            // closing. Disabling also deactivates the zone. Enabling shows the in-trigger and tip
            // holder but leaves activated as it was.
            if (!value)
            {
                Close();
                activated = false;
            }

            m_enabled = value;
            if (!m_enabled)
            {
                m_triggerIn.Hide();
                if (m_triggerOut != null)
                    m_triggerOut.ignoreMouse = true;
                m_inTipHolder.Hide();
            }
            else
            {
                m_triggerIn.Show();
                m_triggerIn.ignoreMouse = m_open;
                if (m_triggerOut != null)
                    m_triggerOut.ignoreMouse = !m_open;

                m_inTipHolder.Show();
            }
		}
	}
	public void Enable()
	{
		enabled = true;
	}
	public void Disable()
	{
		enabled = false;
	}

    public bool open
    {
		get { return m_open; }
	}
    public GameElement triggerIn
    {
		get { return m_triggerIn; }
	}
    public GameElement tipInHolder
    {
		get { return m_inTipHolder; }
	}

    public void SetInversedObjects(List<Sprite> objs)
    {
        // Kept as given, not copied, so removals change the caller's list. Each sprite's userInfo
        // must hold a FindObjectTask under "fo_task", and completing that task drops the sprite.
        m_inversedObjects = objs;

        foreach (var obj in m_inversedObjects)
        {
            var findTask = obj.userInfo["fo_task"] as FindObjectTask;
            findTask.onComplete += RemoveObjFromInversedList;
        }
    }

    public void RemoveObjFromInversedList(Task task)
    {
        if (m_inversedObjects == null)
            return;

        FindObjectTask objTask = task as FindObjectTask;
        if (objTask != null && objTask.reference != null)
        {
            Sprite sprite = objTask.reference.GetComponent<Sprite>();
            if (sprite != null)
            {
                m_inversedObjects.Remove(sprite);
            }
        }
    }
}

/// <summary>
/// Lists the localized names of the items the current hidden-object scene shows to find, a few
/// columns of text from m_firstItemPos. A found item is struck off: its entry fades out, and the
/// item that takes its place in the list fades in. Items inside a closed zone are highlighted.
/// </summary>
public class HiddenObjectPanel : GenericPanel<HiddenObjectPanel>
{
    [SerializeField]
    Vector3 m_firstItemPos = new Vector3(220, 70, -10);
    [SerializeField]
    Vector2 m_itemStep = new Vector2(200, -25);
    [SerializeField]
    int m_columns = 3;

    static readonly Color s_normalColor = Color.white;
    static readonly Color s_highlightColor = new Color(1f, 0.8f, 0.3f);
    /// <summary>
    /// Used when the current scene is not a hidden-object scene, so every listed entry is struck
    /// off.
    /// </summary>
    static readonly List<string> s_noItems = new List<string>();

    // Per place in the list: the item listed there and its entry, null while the place is empty.
    List<string> m_items = new List<string>();
    List<TextMesh> m_entries = new List<TextMesh>();
    HashSet<string> m_highlighted = new HashSet<string>();

    public static void HighlightAZEnclosedItem(string itemName, bool highlight)
    {
        // The set keeps the highlight for entries created later, since CreateEntry paints from it.
        // Only a listed item is repainted now.
        if (instance == null) return;

        if (highlight) instance.m_highlighted.Add(itemName);
        else instance.m_highlighted.Remove(itemName);

        int index = instance.m_items.IndexOf(itemName);
        if (index >= 0) instance.Paint(instance.m_entries[index], itemName);
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        HiddenObjectScene scene = Scene.CurrentScene as HiddenObjectScene;
        List<string> items = scene != null ? scene.shownItems : s_noItems;

        // Runs to the longer of the two lists, adding one empty place at a time, and never shrinks
        // them. For example, shown [a, b, c] against [a, x]: place 0 is unchanged, x is struck off
        // for b, and a place is added for c. A shorter shown list strikes off the trailing entries
        // and leaves their places null.
        for (int i = 0; i < items.Count || i < m_items.Count; i++)
        {
            if (i == m_items.Count)
            {
                m_items.Add(null);
                m_entries.Add(null);
            }

            string item = i < items.Count ? items[i] : null;
            if (item == m_items[i]) continue;

            if (m_entries[i] != null) StrikeOff(m_entries[i]);
            m_items[i] = item;
            m_entries[i] = item == null ? null : CreateEntry(i, item);
        }
    }

    TextMesh CreateEntry(int index, string item)
    {
        TextMesh entry = TextMeshExtensions.CreateTextMesh(Localization.GetString(item, "ho_items"), "himalaya", 10f);
        entry.name = item;
        entry.anchor = TextAnchor.MiddleCenter;
        entry.transform.parent = transform;
        // Integer division lays out the rows. With 3 columns, index 4 is column 1, row 1, at (420,
        // 45, -10).
        entry.transform.localPosition = m_firstItemPos + new Vector3((index % m_columns) * m_itemStep.x, (index / m_columns) * m_itemStep.y, 0);
        entry.gameObject.AddComponent<GameElement>().FadeIn(1);
        // Drawn only while the panel is shown, like the rest of it.
        entry.renderer.enabled = ((GameElement)this).visible;
        Paint(entry, item);
        return entry;
    }

    void StrikeOff(TextMesh entry)
    {
        GameElement element = entry.GetComponent<GameElement>();
        // Fades from the current opacity, so an entry still fading in does not jump.
        element.FadeOut(element.opacity);
        // The struck-off entry goes once its fade is over.
        AddTimer(FadeTime + 0.1f, (t) => { Destroy(entry.gameObject); });
    }

    // The colour changes but not the alpha, which a running fade owns.
    void Paint(TextMesh entry, string item)
    {
        // renderer.material gives this entry its own material copy, so colouring one entry leaves
        // the others alone.
        Material material = entry.renderer.material;
        Color color = m_highlighted.Contains(item) ? s_highlightColor : s_normalColor;
        color.a = material.color.a;
        material.color = color;
    }
}

/*
 * Sets up the shared panels for two scene types. A minigame shows the minigame panel and hides the
 * inventory and hidden-object panels, while a quest scene reloads and shows the inventory. Both
 * record themselves as the profile's last level and save the profile. A minigame can build a
 * clickable strip at the bottom of the screen that loads its return location. It keeps its
 * completion and skip cooldown in GameState under keys built from the scene name.
 */
using UnityEngine;

public class MinigameScene : Scene
{
    protected ActiveZone    m_returnPortal;
    protected string        m_returnLocationID = string.Empty;
    
    private const string notReadyToPlayName = "_notReadyToPlay";

    private bool m_returnPortalEnlarged;

    public bool readyToPlay
    {
        // The setter stores the negation, so a scene with no key reads as ready. Once the
        // completion key exists, the scene is never ready again. GetReadyToPlayState reads the
        // same two keys for a minigame given by name.
        get { return !(bool)GameState.Get(name + notReadyToPlayName, false) && !GameState.Has(name + "_complete"); }
        protected set { GameState.Set(name + notReadyToPlayName, !value); }
    }

    public static bool GetReadyToPlayState(string mgName)
    {
        return !(bool)GameState.Get(mgName + notReadyToPlayName, false) && !GameState.Has(mgName + "_complete");
    }

    public override void Awake()
    {
        base.Awake();

        AudioSystem.StopInternoise();
    }

    public override void Start()
    {
        base.Start();

        if (Profiles.current != null)
        {
            Profiles.current.lastLevel = name;
        }

        // Built only when a return location is set. The box collider makes the strip take clicks
        // over 725 by 100 around (512, 50).
        if (m_returnLocationID.Length > 0)
        {
            var portalObj = new GameObject("portal_back");
            this.m_returnPortal = portalObj.AddComponent<ActiveZone>();
		    this.m_returnPortal.transform.parent = this.transform;
		    this.m_returnPortal.transform.position = new Vector3(512, 50, -990);
		    this.m_returnPortal.cursor = Cursor.Type.MoveDown;
            
		    var boxCollider = portalObj.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(725, 100, 0);
            
		    this.m_returnPortal.onMouseClick = OnReturnPortal;
        }

        GenericPanel<InventoryPanel>.Hide();
        GenericPanel<HiddenObjectPanel>.Hide();
        GenericPanel<MinigamePanel>.Show();

        // The cooldown starts at 60 seconds on the first visit and is then restored from what
        // OnDestroy saved, so it carries across visits.
        GameState.SetIfNot(name + "skp_time", 60f);
        MinigamePanel.skipCooldown = (float)GameState.Get(name + "skp_time");

        AudioSystem.PlayRandomMusic();

        Profiles.current.Save();
    }

    public override void DoUpdate(float timeDelta)
    {
        if(m_returnPortal != null)
        {
            // While the inventory panel is shown and open, the strip doubles to 200 high, centred
            // at y 100. The flag limits the resize to once per change.
            if (InventoryPanel.instance != null && GenericPanel<InventoryPanel>.visible && InventoryPanel.instance.open)
            {
                if(!m_returnPortalEnlarged)
                {
                    m_returnPortal.transform.position = new Vector3(512, 100, -990);
                    m_returnPortal.GetComponent<BoxCollider>().size = new Vector3(725, 200, 0);
                    m_returnPortalEnlarged = true;
                }
            }
            else
            {
                if(m_returnPortalEnlarged)
                {
                    m_returnPortal.transform.position = new Vector3(512, 50, -990);
                    m_returnPortal.GetComponent<BoxCollider>().size = new Vector3(725, 100, 0);
                    m_returnPortalEnlarged = false;
                }
            }
        }

        base.DoUpdate(timeDelta);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        GameState.Set(name + "skp_time", MinigamePanel.skipCooldown);
    }

    void OnReturnPortal(MouseResponder portal)
    {
        ReturnToParentLocation();

        // Further clicks are ignored, so the level is not loaded again while it changes.
        portal.ignoreMouse = true;
    }

    protected virtual void ReturnToParentLocation()
    {
        App.LoadLevel(m_returnLocationID);
    }

    public virtual void OnComplete()
    {
        // SetIfNot keeps the first completion, after which readyToPlay reads false.
        GameState.SetIfNot(name + "_complete", true);

        ReturnToParentLocation();
    }

    public override void OnSkip()
    {
        base.OnSkip();
        OnComplete();
    }

    public void Win()
    {
        OnComplete();
    }
}

public class QuestScene : Scene
{
    public override void Awake()
    {
        base.Awake();

        AudioSystem.StopInternoise();
    }

    public override void Start()
    {
        base.Start();

        if (Profiles.current != null)
        {
            Profiles.current.lastLevel = name;
        }


        InventoryPanel.Reload();
        GenericPanel<InventoryPanel>.Show();
        GenericPanel<HiddenObjectPanel>.Hide();
        GenericPanel<MinigamePanel>.Hide();
        Profiles.current.Save();
    }
}

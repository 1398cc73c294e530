/*
 * Drives a table close-up where tools are used in set orders: dry resin, then matches to melt it,
 * taking the resin, fitting the gas jet cap and taking the gas jet; separately capsule, saw,
 * scroll, powder, cork and wick lead to taking the explosive. Awake hides and stops the zones and
 * animations of later steps, and each task callback in Start reveals or activates the zone of the
 * next step. When a callback runs for a task already marked complete, it skips sounds and tips and
 * rewinds animations to their end. GameState flags record each step and feed the hints.
 */
using UnityEngine;

public class Scene_28_zoom_table : ZoomScene
{
  #region VARS
  
  [SerializeField]
  private CompositionSequence m_animBurner;
  
  [SerializeField]
  private CompositionSequence m_animBurnerFire;
  
  [SerializeField]
  private CompositionSequence m_animSaw;

  [SerializeField]
  private CompositionSequence m_animClasp;
  [SerializeField]
  private CompositionElement m_dryResin;
  [SerializeField]
  private CompositionElement m_resin;

  [SerializeField]
  private ActiveZone m_zoneApplyDryResin;
  [SerializeField]
  private ActiveZone m_zoneApplyMatches;
  [SerializeField]
  private ActiveZone m_zoneTakeResin;
  [SerializeField]
  private ActiveZone m_zoneApplySaw;
  [SerializeField]
  private ActiveZone m_zoneApplyCapsula;
  [SerializeField]
  private ActiveZone m_zoneTakeScroll;
  [SerializeField]
  private ActiveZone m_zoneZoomScroll;

  [SerializeField]
  private Sprite m_scroll;
  [SerializeField]
  private Sprite m_captainKey;
  [SerializeField]
  private CompositionElement m_svitok9;
  [SerializeField]
  private ActiveZone m_zoneTipFire;

  [SerializeField]
  private ActiveZone m_zoneTipFuel;

  [SerializeField]
  private Sprite m_layerBurner;
  [SerializeField]
  private Sprite m_layerBurnerRing;
  [SerializeField]
  private Sprite m_layerGasJetCap;
  [SerializeField]
  private CompositionSequence m_GasJetFireAnim;
  [SerializeField]
  private ActiveZone m_zoneTakeGasJet;

  [SerializeField]
  private ActiveZone m_zoneApplyPowder;

  [SerializeField]
  private ActiveZone m_zoneApplyCork;

  [SerializeField]
  private ActiveZone m_zoneApplyWick;

  [SerializeField]
  private ActiveZone m_zoneTakeExplosive;

  [SerializeField]
  private CompositionSequence m_animApplyPowder;

  [SerializeField] 
  private CompositionSequence m_animApplyCork;

  [SerializeField] 
  private CompositionSequence m_animApplyWick;

  [SerializeField] 
  private CompositionElement m_derbisFrameAnimation;
  #endregion
  
  #region FUNCS



  public override void Awake()
  {
    base.Awake();
    CreateZoomLink(m_zoneZoomScroll, "28_zoom_scroll");

    // Zones for later steps start hidden and are revealed by the task callbacks in Start.
    m_zoneTipFire.Hide();

    m_animBurner.Stop();
    m_animBurner.Rewind(false);
    m_animBurnerFire.Stop();
    m_animBurnerFire.Hide();

    m_dryResin.Hide();

    m_zoneApplyMatches.Hide();
    m_zoneTakeResin.Hide();

    m_animSaw.Stop();
    m_animSaw.Hide();
    m_zoneApplySaw.Hide();

    m_zoneZoomScroll.Hide();
    m_zoneTakeScroll.Hide();
    m_animClasp.Stop();
    m_scroll.Hide();
    m_captainKey.Hide();

    m_zoneTakeGasJet.Hide();
    m_layerGasJetCap.Hide();
    m_GasJetFireAnim.Stop();
    m_GasJetFireAnim.Hide();

    m_zoneApplyPowder.Hide();
    m_zoneApplyCork.Hide();
    m_zoneApplyWick.Hide ();
    m_zoneTakeExplosive.Hide();

    m_animApplyPowder.Stop(); 
    m_animApplyCork.Stop(); 
    m_animApplyWick.Stop();


  }

  public override void Start()
  {
    base.Start();
    // Clicking the fuel bowl while holding the matches shows a tip; this zone is hidden once dry
    // resin is placed.
    m_zoneTipFuel.onMouseClick += zone => {
		if(InventoryPanel.instance.activeTool != null && InventoryPanel.instance.activeTool.name == "03_matches")
		{
			ShowTip("28_matches_to_empty_bowl");
		}
    };
    
    ShowTipOnClick("zone_apply_dry_resin", "28_empty_bowl_zoom");
    ShowTipOnClick("zone_apply_capsula", "28_vice_zoom");
    ShowTipOnClick("zone_apply_saw", "28_inserted_capsule_zoom");
    ShowTipOnClick(m_zoneTipFire, "28_flame_thinner");
    ShowTipOnClick("zone_apply_matches", "28_after_resin_zoom");
    
    // The powder zone's tip depends on whether the saw scheme flag was already set when Start ran.
    if(GameState.Has("28_saw_scheme"))
    {
    	ShowTipOnClick(m_zoneApplyPowder, "28_capsule_with_scheme");
    }else{
    	ShowTipOnClick(m_zoneApplyPowder, "28_empty_capsule");
    }
    ShowTipOnClick(m_zoneApplyCork, "28_apply_cork");
    ShowTipOnClick(m_zoneApplyWick, "28_apply_wick");

    AddApplyToolTask("06_dry_resin", m_zoneApplyDryResin, task => 
	     {
		     GameState.SetIfNot("28_resin_placed", true);
		     m_dryResin.Show();
		     // Fade, tip and sound only on a fresh application; a restored task just shows the
		     // resin.
		     if (!task.complete)
		     {
			     m_dryResin.FadeIn(1.0f);
			     ShowTip("28_after_resin_zoom");
			     PlaySound("28/drop_gum");
		     }

		     // Placing resin swaps the fuel tip zone for the matches zone.
		     m_zoneApplyMatches.Show();
		     m_zoneApplyDryResin.Hide();
		     m_zoneTipFuel.Hide();
	     }, false);

    AddApplyToolTask("03_matches", m_zoneApplyMatches, task =>
	     {
		     GameState.SetIfNot("28_resin_melt", true);
		     m_animBurnerFire.Show();
		     m_animBurnerFire.Play();
		     m_zoneApplyMatches.Hide();
		     m_zoneTakeResin.Activate();
		      
		     // A restored task jumps the burner animation to its end; a fresh one plays it, shows
		     // the melted tip after 1 s and drops the matches from the hand.
		     if (task.complete)
		     {
			     m_animBurner.Rewind(true);
		     }
		     else
		     {
			     m_animBurner.Play();
			     AddTimer(1.0f, timer => { ShowTip("28_resin_melted_zoom"); });
			     PlaySound("28/gum_metels");
				 InventoryPanel.instance.DropActiveTool();
		     }

		     // The burner loop starts only while the gas jet is not yet in the inventory, so it
		     // stays silent once that later step is done.
		     if (!Tools.Have("28_gas_jet"))
		     {
			     PlaySound("28/burner_loop", true);
		     }
	     }, true);

    AddFindToolTask("28_resin", m_zoneTakeResin, task =>
    {
      	m_zoneTakeResin.Hide();
		// Taking the resin destroys the resin object and two plate layers inside the burner
		// animation, then opens the fire zone for the gas jet cap.
		Destroy(m_resin.gameObject);
    	Destroy(m_animBurner.GetChild("Layer_Plate_4"));
		Destroy(m_animBurner.GetChild("Layer_Plate_mask_1"));


      	m_zoneTipFire.Activate();
      	GameState.SetIfNot("28_can_use_gas_jet", true);
    });
    #region GAS_JET
    AddApplyToolTask("28_gas_jet_cap", m_zoneTipFire, task => 
    {
		if (!task.complete)
        {
			PlaySound("28/apply_autogen");
        }

        StopSound("28/burner_loop");
        PlaySound("28/gas_jet_loop", true);

        GameState.SetIfNot("28_gas_jet_cap_inplace", true);

        m_zoneTipFire.Hide();
        m_zoneTakeGasJet.Activate();    
        ShowItemForTask(m_layerGasJetCap, task);
        m_GasJetFireAnim.Show();
        m_GasJetFireAnim.Play();
        HideItemForTask(m_layerBurnerRing,task);
        // The burner animation is destroyed and its field nulled, so code running after this
        // cannot use m_animBurner; the jet's own flame replaces the burner fire.
        Destroy(m_animBurner.gameObject);
        m_animBurner = null;
        m_animBurnerFire.Stop();
        m_animBurnerFire.Hide();
    }, false);

    // Taking the gas jet removes the burner, cap and jet flame layers and stops both loop sounds.
    AddFindToolTask("28_gas_jet", m_zoneTakeGasJet, task => {
        m_zoneTakeGasJet.Hide();    
        HideItemForTask(m_layerBurner, task);
        HideItemForTask(m_layerGasJetCap, task);
        m_GasJetFireAnim.Stop();
        m_GasJetFireAnim.Hide();
        
        StopSound("28/burner_loop");
        StopSound("28/gas_jet_loop");
    });
    #endregion

    #region VALVE
    // The valve fields used here are declared in the VALVE region at the end of the class.
    AddFindToolTask("18_valve", m_zoneTakeValve, task => {
        m_zoneTakeValve.Hide();
        HideItemForTask(m_layerValve, task);
    });
    #endregion

    AddApplyToolTask("09_capsule", m_zoneApplyCapsula, task => 
    {
		GameState.SetIfNot("28_capsule_placed", true);
		// A fresh application plays the clasp and shows a tip 1 s later; a restored one destroys
		// the clasp and shows the saw object with the debris hidden.
		if (!task.complete)
		{
			PlaySound("28/apply_capsule");
			m_animClasp.Play();
			Scene.CurrentScene.gameObject.AddComponent<TimeBomb>().Initialize(1.0f).OnTime += () => 
			{
			  ShowTip("28_insert_capsule_zoom");
			};
			GameState.SetIfNot("09_capsule_insert", true);
		}
		else
		{
			Destroy(m_animClasp.gameObject);
			m_animClasp = null;
			m_animSaw.Show();
			m_derbisFrameAnimation.Hide();
		}

		m_zoneApplyCapsula.Hide();
		m_zoneApplySaw.Show();
    }, false);

    AddApplyToolTask("06_saw", m_zoneApplySaw, task => {
    	GameState.SetIfNot("28_capsule_cut", true);
    	// After a fresh capsule application the clasp still exists and is destroyed here; after
    	// the restore path it is already null.
    	if (m_animClasp != null) 
	  	{ 
		  	Destroy(m_animClasp.gameObject);
		  	m_animClasp = null;
	  	}
	  	m_animSaw.Show();
	    if (!task.complete)
      	{
      		PlaySound("28/apply_saw");
      		Profiles.current.journal.GoalsRemove("goals_page_9_1");
	      	m_animSaw.Play();
	      	m_derbisFrameAnimation.Hide();
	      	// The debris animation appears 40/60 s (about 0.67 s) into the sawing and plays once;
	      	// the scroll becomes takeable 2 s after the saw starts.
	      	m_derbisFrameAnimation.gameObject.AddComponent<Timer>().Init(40.0f/60.0f, timer =>
	        {
	          m_derbisFrameAnimation.Show();
	          m_derbisFrameAnimation.PlayAnimation(ChangeType.StartToEnd);
	        }, false);
	      	PlaySound("28/sawing");

	      	AddTimer(2, timer => m_zoneTakeScroll.Activate());
      	}
      	else
	  	{
		  	// Restored: the saw animation jumps to its end and the scroll zone is shown at once.
		  	m_animSaw.Rewind(true);
		  	m_zoneTakeScroll.Show();
      	}

      	m_zoneApplySaw.Hide();
    }, false);

    AddTriggerTask(m_zoneTakeScroll, task =>
      {
	      if (!task.complete)
	      {
		      PlaySound("28/take_paper");
	      }
	      
	      GameState.SetIfNot("28_scroll_taken", true);
	      m_zoneTakeScroll.Hide();
	      m_zoneZoomScroll.Show();
	      ShowItemForTask(m_scroll, task);
	      ShowItemForTask(m_captainKey, task);
	      // Taking the scroll destroys m_svitok9, shows the key next to the scroll and opens the
	      // powder step.
	      Destroy(m_svitok9.gameObject);
	      m_svitok9 = null;
	      m_zoneApplyPowder.Show();
      });

    // Hides the key if it is already in the inventory; OnZoomClose repeats this check.
    if(Tools.Have("28_chest_key")) 
        m_captainKey.Hide();

    AddApplyToolTask("02_powder_flask_full", m_zoneApplyPowder, task => 
	  {
		  m_zoneApplyPowder.Hide();
		  // Powder, cork and wick each hide their own zone and reveal the next, so they can be
		  // applied only in that order.
		  m_zoneApplyCork.Show();
		  if (!task.complete)
		  {
			  PlaySound("28/apply_powder");
			  GameState.SetIfNot("28_capsule_full", true);
      	  	  m_animApplyPowder.Play();
		  }
		  else
		  {
			  m_animApplyPowder.Rewind(true);
		  }
	  }, false);

    AddApplyToolTask("02_cork", m_zoneApplyCork, task => 
	  {
		GameState.SetIfNot("28_cork_placed", true);
		m_zoneApplyCork.Hide();
		m_zoneApplyWick.Show();
		if (!task.complete)
		{
			PlaySound("28/apply_corck");
			m_animApplyCork.Play();
		}
		else
		{
			m_animApplyCork.Rewind(true);
		}

	  }, false);

    AddApplyToolTask("10_wick", m_zoneApplyWick, task =>
      {
        m_zoneApplyWick.Hide();
        // The wick completes the sequence and makes the explosive takeable.
        m_zoneTakeExplosive.Activate();
        if (!task.complete)
        {
	       PlaySound("28/apply_wick");
        	m_animApplyWick.Play();
        }
        else
        {
        	m_animApplyWick.Rewind(true);
        }

      }, false);

    AddFindToolTask("28_explosive", m_zoneTakeExplosive, task => 
    {
    	// Taking the explosive destroys the children kapsula_8 and nadpil_6 and hides the cork and
    	// wick animations.
    	Destroy(this.GetChild("kapsula_8", true));
    	Destroy(this.GetChild("nadpil_6", true));

    	m_animApplyCork.Stop();
    	m_animApplyCork.Hide();
    	m_animApplyWick.Stop();
    	m_animApplyWick.Hide();

    });

    RecalcTasksFlag();
  }

  public override void OnBecameTop()
  {
    base.OnBecameTop();
  }

  public override void OnResignTop()
  {
    base.OnResignTop();
  }

  public override void OnDestroy()
  {
    base.OnDestroy();
  }

	public override void OnWrongTool (ApplyToolTask task)
	{
		Debug.Log ("name: " + task.trigger.name);
		// Three order mistakes drop the tool from the hand and get their own tip: matches on the
		// empty bowl, cork before powder, and the wick on the powder or cork zone; the powder zone
		// is matched by name, the cork zone by reference. Anything else goes to the base handling.
		if (task.trigger.name == "zone_apply_dry_resin" && InventoryPanel.instance.activeTool.name == "03_matches"){
			InventoryPanel.instance.DropActiveTool();
			ShowTip("28_matches_to_empty_bowl");
		}else if (task.trigger.name == "zone_apply_powder" && InventoryPanel.instance.activeTool.name == "02_cork") {
			InventoryPanel.instance.DropActiveTool();
			ShowTip("28_cork_before_powder");
		}else if ((task.trigger.name == "zone_apply_powder" || task.trigger == m_zoneApplyCork) && InventoryPanel.instance.activeTool.name == "10_wick") {
			InventoryPanel.instance.DropActiveTool();
			ShowTip("28_fuse_before_corck");
		}else
			base.OnWrongTool (task);
	}

  public override void OnZoomClose (ZoomScene zoom)
  {
    base.OnZoomClose (zoom); 
    // Checked on every zoom close, so a key collected while a child zoom was open is hidden on
    // return.
    if(Tools.Have("28_chest_key")) 
	            m_captainKey.Hide();
  }
	
	/*
	  Подсвечивает ключ, если его еще не нашли.
	*/  
    public override Vector2? HintCandidate()
    {
      // Base hints come first; otherwise this scene points at the scroll while the capsule is cut
      // but the scroll untaken, then at the scroll zoom zone until the take-key flag is set.
      Vector2? result = base.HintCandidate();

      if (!result.HasValue)
      {
        if (GameState.Has("28_capsule_cut") && !GameState.Has("28_scroll_taken"))
        {
          result = m_zoneTakeScroll.transform.position;
        }
        else if (!GameState.Has("28_take_key") && GameState.Has("28_scroll_taken")){
        	result = (Vector2)m_zoneZoomScroll.transform.position;
        }
      }
      return result;
    }
    #region VALVE
    [SerializeField]
    private Sprite m_layerValve;

    [SerializeField] 
    private ActiveZone m_zoneTakeValve;
    #endregion
  #endregion
}

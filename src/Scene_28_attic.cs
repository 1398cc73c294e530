/*
 * Drives the attic room. It links to the house, two zooms and a barrel mini-game, loops three
 * ambient animations, and keeps the table and chest artwork in step with game-state flags. Awake
 * hides every optional layer. Start then opens the chest once after the mini-game is won. Start
 * and every zoom close call ValidateTableZoomLayers to re-show what the flags allow, and each zoom
 * close also reruns RegisterTableClosesTool so that tools unlocked by newly set flags get
 * registered.
 */
using System;
using UnityEngine;

public class Scene_28_attic : QuestScene {
  [SerializeField] ActiveZone m_portalMG;
  [SerializeField] ActiveZone m_zoneZoomChest;

  [SerializeField] Sprite m_capClosed;
  [SerializeField] Sprite m_capOpen;

  [SerializeField] Sprite m_layerGasJet;
  [SerializeField] Sprite m_layerBurnerFire;

  [SerializeField] Sprite m_layerGasJetCap;
  [SerializeField] Sprite m_layerGasJetCapFire;
  [SerializeField] Sprite m_layerResin;
  [SerializeField] Sprite m_layerResinPlate;
  [SerializeField] Sprite m_layerPlateLegs;

  [SerializeField] CompositionSequence m_ratAnim1;
  [SerializeField] CompositionSequence m_ratAnim2;
  [SerializeField] CompositionSequence m_spiderAnim;

  [SerializeField] Sprite m_layerCapsule;
  [SerializeField] Sprite m_layerCapsuleScroll;
  [SerializeField] Sprite m_layerCapsuleCut;
  [SerializeField] Sprite m_layerCapsuleCork;

  public override void Awake() {
    base.Awake();

    RegisterTableClosesTool();
    
    RegisterTableClosesTool();

    RegisterClosesApplyTool("03_balls", "zone_zoom_chest");
    
    AudioSystem.ContinueMusic();
    AudioSystem.PlayInternoise("28/interNoise");

    CreateLevelLink("portal_back", "05_house_inside", Cursor.Type.MoveDown);
    CreateZoomLink("zone_zoom_chest", "28_zoom_chest");
    CreateZoomLink("zone_zoom_table", "28_zoom_table");
    CreateMGLink("portal_mg", "28_mg_barrel", Cursor.Type.Zoom);

    // Stopped here; Start schedules their first play.
    m_ratAnim1.Stop();
    m_ratAnim2.Stop();
    m_spiderAnim.Stop();

    m_layerGasJetCap.Hide();
    m_layerGasJetCapFire.Hide();
    m_layerResin.Hide();

    m_layerBurnerFire.Hide();

    m_layerCapsule.Hide();
    m_layerCapsuleScroll.Hide();
    m_layerCapsuleCut.Hide();
    m_layerCapsuleCork.Hide();

    // Hidden until Start sees 28_mg_barrel_complete.
    m_zoneZoomChest.Hide();
  }

  public override void Start() {
    base.Start();

    // Subscribing to onFinish makes each sequence reschedule itself after every play, so the three
    // loop independently.
    m_ratAnim1.onFinish += RestartManualCycledAnim;
    m_ratAnim2.onFinish += RestartManualCycledAnim;
    m_spiderAnim.onFinish += RestartManualCycledAnim;
    RestartManualCycledAnim(m_ratAnim1);
    RestartManualCycledAnim(m_ratAnim2);
    RestartManualCycledAnim(m_spiderAnim);

    // Winning the barrel mini-game replaces its portal with the chest zoom zone.
    if (GameState.Has("28_mg_barrel_complete")) {
      m_portalMG.Hide();
      m_zoneZoomChest.Show();

      if (!GameState.Has("28_chest_open")) {
        // On the first visit after the win, the open lid starts transparent. After one second the
        // two lids cross-fade over one second, while the sound plays at once. Setting
        // 28_chest_open keeps this from repeating.
        m_capOpen.opacity = 0.0f;

        gameObject.AddComponent<Timer>().Init(1.0f, a => {
                                                      m_capClosed.FadeOut(1.0f);
                                                      m_capOpen  .FadeIn (1.0f);
                                                    });

        PlaySound("28/chest_open");
        GameState.SetIfNot("28_chest_open", true);
      }
      else
        m_capClosed.Hide();
    }
    else
      m_capOpen.Hide();

    ValidateTableZoomLayers();
  }

  /// <summary>
  /// Registers table tools by progress, each later tool only once its prerequisite flag is set. For
  /// example, with 28_resin_placed and 28_resin_melt both set, 03_matches is registered and then
  /// removed again in the same pass.
  /// </summary>
  void RegisterTableClosesTool() {
    RegisterClosesApplyTool("06_dry_resin", this.GetObject<ActiveZone>("zone_zoom_table"));

    if (GameState.Has("28_resin_placed")) {
      RegisterClosesApplyTool("03_matches", "zone_zoom_table");
      
      if (GameState.Has("28_can_use_gas_jet"))
        RegisterClosesApplyTool("28_gas_jet_cap", "zone_zoom_table");

      if (GameState.Has("28_resin_melt"))
        RemoveClosesApplyTool("03_matches", "zone_zoom_table");
    }

    RegisterClosesApplyTool("09_capsule", this.GetObject<ActiveZone>("zone_zoom_table"));

    if (GameState.Has("09_capsule_insert"))
      RegisterClosesApplyTool("06_saw", this.GetObject<ActiveZone>("zone_zoom_table"));

    if (GameState.Has("28_scroll_taken")) {
      RegisterClosesApplyTool("02_powder_flask_full", "zone_zoom_table");

      if (GameState.Has("28_capsule_full")) {
        RegisterClosesApplyTool("02_cork", "zone_zoom_table");

        if (GameState.Has("28_cork_placed"))
          RegisterClosesApplyTool("10_wick", "zone_zoom_table");
      }
    }
  }

  void RestartManualCycledAnim(CompositionSequence seq) {
    // Randomizer.Float(10, 19) varies the value passed to PlayAt, so the three loops do not stay
    // in sync.
    seq.PlayAt(Randomizer.Float(10, 19));
  }

  public override void OnZoomClose(ZoomScene zoom) {
    base.OnZoomClose(zoom);

    RegisterTableClosesTool();
    ValidateTableZoomLayers();
  }

  /// <summary>
  /// Recomputes the table layers from the tools held and the flags set. Each group checks its most
  /// advanced state first and stops at the first match.
  /// </summary>
  void ValidateTableZoomLayers() {
    if (Tools.Have("28_resin")) {
      m_layerResin     .Hide();
      m_layerResinPlate.Hide();
    }
    else if (GameState.Has("28_resin_placed"))
      m_layerResin.visible = !GameState.Has("28_resin_melt");

    // Holding 28_gas_jet hides the whole burner set. A placed cap shows the cap and its flame
    // instead of the legs and burner fire. Otherwise, melted resin leaves the burner fire lit.
    if (Tools.Have("28_gas_jet")) {
      m_layerGasJet.Hide();

      m_layerGasJetCap    .Hide();
      m_layerGasJetCapFire.Hide();

      m_layerPlateLegs.Hide();

      m_layerBurnerFire.Hide();
    }
    else if (GameState.Has("28_gas_jet_cap_inplace")) {
      m_layerGasJetCap    .Show();
      m_layerGasJetCapFire.Show();

      m_layerPlateLegs.Hide();

      m_layerBurnerFire.Hide();
    }
    else if (GameState.Has("28_resin_melt"))
      m_layerBurnerFire.Show();

    // All capsule layers are hidden first, so at most one of them is shown below, and holding
    // 28_explosive leaves all four hidden. Example: with 28_capsule_cut set but 28_scroll_taken
    // not set, only the scroll layer shows.
    m_layerCapsule     .Hide();
    m_layerCapsuleScroll.Hide();
    m_layerCapsuleCut  .Hide();
    m_layerCapsuleCork .Hide();

    if (Tools.Have("28_explosive")) {}
    else if (GameState.Has("28_cork_placed"))
      m_layerCapsuleCork.Show();
    else if (GameState.Has("28_scroll_taken"))
      m_layerCapsuleCut.Show();
    else if (GameState.Has("28_capsule_cut"))
      m_layerCapsuleScroll.Show();
    else if (GameState.Has("28_capsule_placed"))
      m_layerCapsule.Show();
  }

  /// <summary>
  /// Uses its own hints only when the base returns none, and the table zone takes priority over the
  /// chest zone. Example: a cut capsule whose scroll is not yet taken points at the table even if
  /// 03_balls is held.
  /// </summary>
  public override Vector2? HintCandidate() {
    Vector2? pos = base.HintCandidate();

    if (!pos.HasValue) {
      if ((GameState.Has("28_capsule_cut") && !GameState.Has("28_scroll_taken")) ||
          (!GameState.Has("28_take_key") && GameState.Has("28_scroll_taken")))
        pos = (Vector2)this.GetObject<ActiveZone>("zone_zoom_table").transform.position;
      else if ((!GameState.Has("28_zoom_notebook_visited") && GameState.Has("28_mg_barrel_complete")) ||
               Tools.HaveAlive("03_balls"))
        pos = (Vector2)m_zoneZoomChest.transform.position;
    }

    return pos;
  }
}

using UnityEngine;

/// <summary>
/// Runs the torch bracket zoom. The torch is placed first, which sets 22_torch_inplace and enables
/// the matches zone. The matches then light it, which sets 22_torch_burns and moves the lower
/// hidden-object scene to State2Enabled. The door scene reads both flags to show the torch. Tips
/// and the background cursor depend on whether the torch already burns.
/// </summary>
public class Scene_22_zoom_torch : ZoomScene
{
  [SerializeField] CompositionSequence m_animTorch;

  [SerializeField] ActiveZone m_zoneApplyTorch;
  [SerializeField] ActiveZone m_zoneApplyMatches;
  [SerializeField] ActiveZone m_tipScheme;

	public override void Awake()
  {
    base.Awake();

    m_animTorch.Stop();
    m_animTorch.Hide();
    // When the sequence finishes, it plays again and calls Rewind(2f), so the flame keeps looping.
    m_animTorch.onFinish = (animTorch) => { 
      animTorch.Play();
      animTorch.Rewind(2f);
    };

    m_zoneApplyMatches.Hide();
    m_zoneApplyTorch.Activate();
    ShowTipOnClick(m_tipScheme, "20_scheme");
    ShowTipOnClick(m_zoneApplyMatches, "20_torch");
    ShowTipOnClick("tip_bracket", "20_bracket_1", "20_bracket_2");

    if (!GameState.Has("22_torch_inplace"))
      ShowTipOnClick(m_zoneApplyTorch, "20_wall_without_torch");

    // Until the torch burns, the background shows the zoom cursor and the empty-wall tip. Once it
    // burns, the scheme tip is shown instead.
    if (!GameState.Has("22_torch_burns"))
    {
      GetObject<Sprite>(this, "background").cursor = Cursor.Type.Zoom;
      ShowTipOnClick("background", "20_wall_without_torch");
    }
    else
    {
      m_tipScheme.Show();
      m_tipScheme.ignoreMouse = false;
    }
  }

	public override void Start()
  {
    base.Start();

    AddApplyToolTask("20_torch", m_zoneApplyTorch, (Task task) => {
      if (!task.complete)
        PlaySound("22/insert_torch");
      m_zoneApplyTorch.Hide();
      // The matches zone is only activated here, so the matches can be used only once the torch is
      // in place.
      m_zoneApplyMatches.Activate();
      m_animTorch.Show();
      // The torch is shown at the start of its sequence, but it does not play until the matches
      // are applied.
      m_animTorch.Rewind(false);
      GameState.SetIfNot("22_torch_inplace", true);
    }, false);

    AddApplyToolTask("03_matches", m_zoneApplyMatches, (Task task) => {
      m_zoneApplyMatches.Hide();
      m_animTorch.Play();
      GameState.SetIfNot("22_torch_burns", true);
      // The first lighting adds the story page, clears the background cursor and tip, and reveals
      // the scheme tip. When the task is already complete, only Rewind(2f) is called.
      if (!task.complete)
      {
        Profiles.current.journal.AddPage("story_page_27");
        var bg = GetObject<Sprite>(this, "background");
        bg.cursor = Cursor.Type.Default;
        RemoveTip(bg);
        m_tipScheme.Show();
        m_tipScheme.ignoreMouse = false;
      }
      else
        m_animTorch.Rewind(2f);

      PlaySound("22/torch_burn_loop", true);
      // Lighting the torch moves the lower hidden-object scene to its second round, which adds
      // more items and the coins.
      HOState.ProgressTo("20_tower_downstairs_ho", HOState.State2Enabled);
    }, false);
  }

  public override void OnDestroy()
  {
    base.OnDestroy();
  }
}

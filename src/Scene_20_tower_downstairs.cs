/*
 * Sets up the tower's lower floor: it creates links to the neighbouring levels, the zooms and the
 * hidden-object scene, and keeps decorative animations cycling. Bug, glow and dust sequences all
 * restart themselves through the onFinish handler RestartRandomlyCycledAnim, each after a random
 * delay. Dust sequences also get a dust sound timed to the start of their animation. On the first
 * visit the dust plays at once with sounds. On later visits it is stopped and put on the random
 * cycle instead.
 */
using UnityEngine;

public class Scene_20_tower_downstairs : QuestScene
{
  [SerializeField] CompositionSequence m_animGlow;
  [SerializeField] CompositionSequence m_animBug;
  [SerializeField] CompositionSequence m_animDust1;
  [SerializeField] CompositionSequence m_animDust2;
  [SerializeField] CompositionSequence m_animDust3;
  [SerializeField] CompositionSequence m_animDust4;
  [SerializeField] CompositionSequence m_animDust5;
  [SerializeField] CompositionSequence m_animDust6;
  [SerializeField] HOPortal m_portalHO;

	public override void Awake()
  {
    base.Awake();

    ShowTipOnClick("tip_ladder", "20_ladder");
    CreateLevelLink("portal_back", "24_house_exit", Cursor.Type.MoveDown);
    CreateLevelLink("portal_forward", "21_tower_upstairs", Cursor.Type.MoveUp);
    CreateHOLink(m_portalHO, "20_tower_downstairs_ho");
    CreateZoomLink("zone_zoom_barrel", "20_zoom_barrel");
    CreateZoomLink("zone_zoom_rope", "20_zoom_rope");
    // The bug is stopped here and restarted with a random delay in Start.
    m_animBug.Stop();
    AudioSystem.ContinueMusic();
  }

	public override void Start()
  {
    // This is read before base.Start() runs, so it reflects the visited flag as it was before that
    // call.
    var visited = GameState.Has(name + "_visited");

    base.Start();

    m_animBug.onFinish += RestartRandomlyCycledAnim;
    RestartRandomlyCycledAnim(m_animBug);
    // Glow is only subscribed here, not restarted, so it joins the cycle after it first finishes
    // on its own.
    m_animGlow.onFinish += RestartRandomlyCycledAnim;

    m_animDust1.onFinish += RestartRandomlyCycledAnim;
    m_animDust2.onFinish += RestartRandomlyCycledAnim;
    m_animDust3.onFinish += RestartRandomlyCycledAnim;
    m_animDust4.onFinish += RestartRandomlyCycledAnim;
    m_animDust5.onFinish += RestartRandomlyCycledAnim;
    m_animDust6.onFinish += RestartRandomlyCycledAnim;

    if (visited)
    {
      // Each dust sequence is stopped first, so the random delay replaces its current playback
      // instead of running on top of it.
      m_animDust1.Stop();
      RestartRandomlyCycledAnim(m_animDust1);
      m_animDust2.Stop();
      RestartRandomlyCycledAnim(m_animDust2);
      m_animDust3.Stop();
      RestartRandomlyCycledAnim(m_animDust3);
      m_animDust4.Stop();
      RestartRandomlyCycledAnim(m_animDust4);
      m_animDust5.Stop();
      RestartRandomlyCycledAnim(m_animDust5);
      m_animDust6.Stop();
      RestartRandomlyCycledAnim(m_animDust6);
    }
    else
    {
      PlayDustSound(m_animDust1);
      PlayDustSound(m_animDust2);
      PlayDustSound(m_animDust3);
      PlayDustSound(m_animDust4);
      PlayDustSound(m_animDust5);
      PlayDustSound(m_animDust6);
    }

    // This moves the hidden-object scene to at least its first enabled state, and then the portal
    // is shown according to that state.
    HOState.ProgressTo("20_tower_downstairs_ho", HOState.State1Enabled);
    m_portalHO.ShowIfNeeded();
  }

  void RestartRandomlyCycledAnim(CompositionSequence seq)
  {
    // Each call picks a fresh delay between 5 and 13 seconds, so repeated cycles and different
    // sequences drift apart.
    float delay = Randomizer.Float(5.0f, 13.0f);

    seq.PlayAt(delay);

    // The choice goes by the object's name: only sequences whose name contains "dust" get a sound.
    if (seq.name.Contains("dust"))
    {
      float startTime;
      float endTime;

      seq.animator.GetLifeTime(out startTime, out endTime);
      // The sound waits for the delay plus the animation's start time, e.g. delay 7 and start 1.5
      // give a sound at 8.5.
      AddTimer(startTime + delay, (Timer t) =>
      {
        PlaySound("20/dust" + Randomizer.Int(1, 4));
      });
    }
  }

  void PlayDustSound(CompositionSequence seq)
  {
    float startTime;
    float endTime;

    seq.animator.GetLifeTime(out startTime, out endTime);
    // First-visit dust plays with no extra delay, so the sound follows the animation's start time
    // only.
    AddTimer(startTime, (Timer t) =>
    {
      PlaySound("20/dust" + Randomizer.Int(1, 4));
    });
  }
}

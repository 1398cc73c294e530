/*
 * Shows the door to the light room. The GameState flags set in its two zooms decide whether the
 * torch shows as placed or burning and whether the door is open. ActivateTorch and OpenDoor apply
 * these flags in Start and again whenever a zoom closes. An open door reveals the forward portal
 * and full-opacity dust, and it hides the note.
 */
using UnityEngine;

public class Scene_22_light_room_door : QuestScene
{
  [SerializeField] ActiveZone m_portalForward;

  [SerializeField] CompositionSequence m_animTorch;
  [SerializeField] Sprite m_layerTorch;

  [SerializeField] CompositionSequence m_animDoorOpen;
  [SerializeField] CompositionSequence m_animDust;

  [SerializeField] Sprite m_layerNote;
  [SerializeField] Sprite m_layerNoteBig;
  [SerializeField] ActiveZone m_zoneTakeNote;

	public override void Awake()
  {
    base.Awake();

    RegisterClosesApplyTool("26_key", "zone_zoom_lock");

    CreateLevelLink("portal_back", "21_tower_upstairs", Cursor.Type.MoveDown);
    // The forward portal is hidden at first. OpenDoor shows it once the door-open flag is set.
    CreateLevelLink(m_portalForward, "23_light_room", Cursor.Type.MoveUp);
    CreateZoomLink("zone_zoom_lock", "22_zoom_lock");
    CreateZoomLink("zone_zoom_torch", "22_zoom_torch");

    m_portalForward.Hide();

    m_animTorch.Stop();
    m_animTorch.Hide();

    m_layerTorch.Hide();

    m_animDoorOpen.Stop();
    m_animDoorOpen.Hide();

    // The dust stays at half opacity until the door opens, and then OpenDoor raises it to full.
    m_animDust.opacity = 0.5f;

    AudioSystem.ContinueMusic();

    ShowTipOnClick("tip_stone", "22_stone");
  }

  public override void Start()
  {
    base.Start();

    ActivateTorch();
    OpenDoor();

    AddTriggerTask(m_zoneTakeNote, (Task task) => {
      m_zoneTakeNote.Hide();
      // The note sprite is destroyed and set to null, so the null check in OpenDoor skips it
      // later.
      Destroy(m_layerNote.gameObject);
      m_layerNote = null;

      // On first pickup the large note is shown and flies to the diary. When the task is already
      // complete, the page is only added to the journal.
      if (!task.complete)
        ShowPostCard(m_layerNoteBig, () =>
        {
          FlyToDiary(m_layerNoteBig, "story_page_22");
        });
      else
        Profiles.current.journal.AddPage("story_page_22");
    });
  }

  public override void OnZoomClose(ZoomScene zoom)
  {
    base.OnZoomClose(zoom);

    if (zoom.name == "22_zoom_torch")
    {
      ActivateTorch();
    }
    else if ((zoom.name == "22_zoom_lock") && OpenDoor())
    {
      PlaySound("22/open_door");
    }
  }

  void ActivateTorch()
  {
    // A burning torch takes precedence over a placed torch. The placed-torch layer is shown only
    // when the burn flag is missing.
    if (GameState.Has("22_torch_burns"))
    {
      PlaySound("22/interNoise_torch_burn", true);
      m_animTorch.Show();
      m_animTorch.Play();
    }
    else if (GameState.Has("22_torch_inplace"))
    {
      m_layerTorch.Show();
    }
  }

  /// <summary>
  /// Returns true when the door-open flag is set, after showing the open door and the portal.
  /// Otherwise it changes nothing and returns false.
  /// </summary>
  bool OpenDoor()
  {
    if (GameState.Has("22_door_open"))
    {
      m_animDust.opacity = 1f;
      m_animDoorOpen.Show();
      m_animDoorOpen.Play();
      m_portalForward.Show();

      m_zoneTakeNote.Hide();

      if (m_layerNote != null)
        m_layerNote.Hide();

      return true;
    }

    return false;
  }
}

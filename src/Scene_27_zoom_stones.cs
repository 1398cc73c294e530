/*
 * Runs a close-up where five stones must be removed one at a time to uncover a key part. Each
 * stone's trigger hides its own zone and activates the next, so only one stone zone is live at a
 * time, and the fifth stone activates the key part zone. Awake must hide zones 2 to 5 and the key
 * part zone before Start registers the tasks.
 */
using UnityEngine;

public class Scene_27_zoom_stones : ZoomScene {
  [SerializeField] Sprite m_keyPart;
  [SerializeField] ActiveZone m_zoneTakeKeyPart;

  [SerializeField] Sprite   m_stone1;
  [SerializeField] Sprite   m_stone2;
  [SerializeField] Sprite   m_stone3;
  [SerializeField] Sprite   m_stone4;
  [SerializeField] Sprite   m_stone5;
  [SerializeField] ActiveZone m_zoneTakeStone1;
  [SerializeField] ActiveZone m_zoneTakeStone2;
  [SerializeField] ActiveZone m_zoneTakeStone3;
  [SerializeField] ActiveZone m_zoneTakeStone4;
  [SerializeField] ActiveZone m_zoneTakeStone5;

  public override void Awake() {
    base.Awake();

    // Stays hidden until the fifth stone's task activates it.
    m_zoneTakeKeyPart.Hide();

    // Only stone 1 is left visible, so removal must start there; stones 2 to 5 open in turn.
    m_zoneTakeStone2.Hide();
    m_zoneTakeStone3.Hide();
    m_zoneTakeStone4.Hide();
    m_zoneTakeStone5.Hide();

    // All five zones get an attraction star, including the ones still hidden.
    AddAttractionStar(m_zoneTakeStone1);
    AddAttractionStar(m_zoneTakeStone2);
    AddAttractionStar(m_zoneTakeStone3);
    AddAttractionStar(m_zoneTakeStone4);
    AddAttractionStar(m_zoneTakeStone5);
  }

  public override void Start() {
    base.Start();

    // The sound plays only when task.complete is false. Hiding this zone, activating the next one
    // and hiding the stone sprite run in both cases, so the chain reaches the same state either
    // way.
    AddTriggerTask(m_zoneTakeStone1, task => {
                                       if (!task.complete)
                                         PlaySound("27/stone_remove");

                                       m_zoneTakeStone1.Hide();
                                       m_zoneTakeStone2.Activate();
                                       
                                       HideItemForTask(m_stone1, task);
                                     });

    AddTriggerTask(m_zoneTakeStone2, task => {
                                       if (!task.complete)
                                         PlaySound("27/stone_remove");

                                       m_zoneTakeStone2.Hide();
                                       m_zoneTakeStone3.Activate();
                                       
                                       HideItemForTask(m_stone2, task);
                                     });

    AddTriggerTask(m_zoneTakeStone3, task => {
                                       if (!task.complete)
                                         PlaySound("27/stone_remove");

                                       m_zoneTakeStone3.Hide();
                                       m_zoneTakeStone4.Activate();
                                       
                                       HideItemForTask(m_stone3, task);
                                     });

    AddTriggerTask(m_zoneTakeStone4, task => {
                                       if (!task.complete)
                                         PlaySound("27/stone_remove");

                                       m_zoneTakeStone4.Hide();
                                       m_zoneTakeStone5.Activate();
                                       
                                       HideItemForTask(m_stone4, task);
                                     });

    AddTriggerTask(m_zoneTakeStone5, task => {
                                       if (!task.complete)
                                         PlaySound("27/stone_remove");

                                       m_zoneTakeStone5.Hide();
                                       m_zoneTakeKeyPart.Activate();
                                       
                                       HideItemForTask(m_stone5, task);
                                     });

    // The goal is removed only on a first completion, and only when the player already holds the
    // 23 and 26 key parts, so this part is the last of the three. Disable() runs after the key
    // part sprite and zone are hidden.
    AddFindToolTask("27_sign_key_part", m_zoneTakeKeyPart, task => {
                                                             if (!task.complete && 
                                                                 Tools.Have("23_sign_key_part") &&
                                                                 Tools.Have("26_sign_key_part"))
                                                               Profiles.current.journal.GoalsRemove("goals_page_29_0");
                                                             
                                                             HideItemForTask(m_keyPart, task);
                                                             m_zoneTakeKeyPart.Hide();
                                                             Disable();
                                                           });

    // Runs after all six tasks are registered.
    RecalcTasksFlag();
  }
}

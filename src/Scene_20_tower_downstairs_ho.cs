/*
 * Runs a hidden-object scene in two rounds, chosen by the HOState of the scene. The first round
 * builds a 12-item list. The snake and the red bull are enclosed and freed by dragging the flute
 * and the brush onto their zones, the chest contents stay covered, and the torch is the target
 * tool. The second round adds four items, builds an 8-item list, and handles the coins under a
 * stone that slides aside; the brush is then the target tool. Some state is kept in GameState
 * flags so that revisits restore it, such as whether the snake was already taken.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scene_20_tower_downstairs_ho : HiddenObjectScene
{
  [SerializeField] ActiveZone m_zoneChestOpen;

  [SerializeField] Sprite m_flute;
  [SerializeField] ActiveZone m_zoneApplyFlute;
  [SerializeField] CompositionSequence m_snakeAnim;
  [SerializeField] Sprite m_basketOpened;

  [SerializeField] ActiveZone m_zoneOpenStone;
  [SerializeField] Sprite m_stone;

  [SerializeField] CompositionSequence m_brushAnim;
  [SerializeField] Sprite m_brush;
  [SerializeField] ActiveZone m_zoneApplyBrush;

  public override void Awake()
  {
    base.Awake();

    // This is the location the scene returns to when it ends.
    m_returnLocationID = "20_tower_downstairs";
    m_snakeAnim.Stop();

    m_zoneOpenStone.Hide();

    m_brushAnim.Hide();
    m_brushAnim.Stop();

    ShowTipOnClick("zone_apply_brush", "20_ho_bull");
    ShowTipOnClick("zone_apply_flute", "20_ho_snake");
  }

  public override void Start()
  {
    base.Start();

    HOState.ProgressTo(name, HOState.State1Enabled);

    int state = HOState.GetState(name);

    List<string> questItems = new List<string>() {
      "torch", "brush", "spyglass", "chess", "parfume_bottle", "portret", "golden_hart", "dog",
      "paint_brash", "paint", "coins"
    };

    // These four items are kept out of the list on the return visit.
    if (state == HOState.State2Enabled)
    {
      questItems.Add("coffee pot");
      questItems.Add("watermelon");
      questItems.Add("pear");
      questItems.Add("lantern");
    }

    // The State1Enabled round asks for 12 tasks. Every other state, including State2Enabled, asks
    // for 8.
    PrepareTaskList(state == HOState.State1Enabled ? 12 : 8, questItems);

    // The chest zone covers the listed layers and items. It is given State2Enabled only in that
    // round and Disabled otherwise.
    var covered = CreateActiveZone(
      m_zoneChestOpen,
      null,
      new string[] {
        "layer_spyglass", "spyglass", "layer_chess", "chess", "layer_parfume_bottle",
        "parfume_bottle", "portret", "golden_hart", "layer_dog", "dog", "layer_trunk" },
      state == HOState.State2Enabled ? HOState.State2Enabled : HOState.Disabled);

    // The list is stored before the enclosed and extra find tasks are added below.
    StoreTaskList();

    if (state == HOState.State1Enabled)
    {
      // The snake starts enclosed until the flute is used. On revisits where it is already free,
      // the else branch restores its state instead.
      FindObjectTask snake = AddFindEnclosedObjectTask("idle_00_49_1");
      if (snake.enclosed)
      {
        AddAttractionStar(m_flute);
        AddAttractionStar(m_zoneApplyFlute);

        // A hint on the snake points at the flute, because the flute is what frees it.
        RegisterHintRedirecting(snake.trigger, m_flute);
        m_flute.onMouseDown = (MouseResponder flute) => {
          // The drop callback returns true when the flute lands on the zone and false otherwise,
          // so the drag handles the success and failure cases itself.
          DragItem(m_flute, (Vector2 mp) => {
            // override action on success/failure for correct falling-off
            if (App.HitTestItem(m_zoneApplyFlute.GetComponent<Collider>()))
            {
              // Hiding the zone stops the flute from being applied a second time.
              m_zoneApplyFlute.Hide();

              PlaySnakeStandUpSound();

              // flute should fall in 3.5 seconds
              gameObject.AddComponent<TimeBomb>().Initialize(3.5f).OnTime +=
              () => {
                m_flute.opacity = 0;
                m_flute.Hide();
              };

              // snake should fall in 2 seconds
              gameObject.AddComponent<TimeBomb>().Initialize(2f).OnTime +=
              () => {
                // The snake becomes a normal find task only after the 2-second fall, so it cannot
                // be picked during the stand-up animation.
                ActivateEnclosedTask(snake);
                // only free snake can be selected
                snake.trigger.onMouseClick +=
                  (MouseResponder responder) => {
                    // The flag, the stopped idle sound and the stopped animation match the handler
                    // used on a revisit, so a taken snake stays silent later.
                    GameState.Set(name + "_snake_taked", true);
                    StopSound("20/ho_snake_idle");
                    m_snakeAnim.Stop();
                  };
              };

              // play animation at once
              m_snakeAnim.Play();
              return true;
            }

            return false;
          }, null);
        };
      }
      else
      {
        // The flute was used before, so it is made invisible and unclickable and its zone is
        // removed.
        m_flute.opacity = 0;
        m_flute.ignoreMouse = true;
        m_zoneApplyFlute.Hide();

        // if player haven't took away snake
        if (!GameState.Has(name + "_snake_taked"))
        {
          // The snake is free but not yet taken. The click is hooked on the reference object, and
          // the animation and sound are replayed to restore it.
          snake.reference.GetComponent<MouseResponder>().onMouseClick +=
            (MouseResponder responder) => {
              GameState.Set(name + "_snake_taked", true);
              StopSound("20/ho_snake_idle");
              m_snakeAnim.Stop();
            };

          m_snakeAnim.Play();
          PlaySnakeStandUpSound();
        }
        else
        {
          // Once the snake is taken, the opened basket is shown in its place.
          m_basketOpened.Show();
        }
      }

      FindObjectTask red_bull = AddFindEnclosedObjectTask("red_bull_18_5");
      if (red_bull.enclosed)
      {
        AddAttractionStar(m_brush);
        AddAttractionStar(m_zoneApplyBrush);

        // As with the snake, a hint on the bull points at the brush.
        RegisterHintRedirecting(red_bull.trigger, m_brush);
        m_brush.onMouseClick = (MouseResponder brush) => {
          PlaySound("common/take_item");

          DragItem(m_brush, (Vector2 mp) => {
            // override action on success for delay showing
            if (App.HitTestItem(m_zoneApplyBrush.GetComponent<Collider>()))
            {
              PlaySound("20/ho_brush");

              // 1 sec to paint the bull
              AddTimer(1.0f, (Timer t) => {
                GetObject<Sprite>(this, "layer_bull").FadeOut(1f);
              });

              AddTimer(2f, (Timer t) => {
                ActivateEnclosedTask(red_bull);
              });

              m_brush.Hide();
              m_brushAnim.Show();
              m_brushAnim.Play();

              // brush can apply to bull only once
              m_zoneApplyBrush.Hide();

              return true;
            }

            return false;
          }, null);
        };
      }
      else
      {
        // The bull was painted before, so the bull cover layer and the brush are removed and the
        // bull sprite is shown at once.
        Destroy(GetChild(this, "layer_bull"));
        Destroy(m_brush);
        m_zoneApplyBrush.Hide();

        red_bull.reference.GetComponent<Sprite>().Show();
      }

      // The chest stays closed for the whole first round.
      covered.Disable();

      m_targetToolID = "20_torch";

      AddFindObjectTask("torch");
    }

    if (state == HOState.State2Enabled)
    {
      // The flute has no role in this round, so it is hidden and made invisible together with its
      // zone.
      m_flute.Hide();
      m_flute.opacity = 0;
      m_zoneApplyFlute.Hide();

      m_basketOpened.Show();

      AddFindObjectTask("paint");

      FindObjectTask coins = AddFindEnclosedObjectTask("coins");
      if (coins.enclosed)
      {
        m_zoneOpenStone.Show();
        AddAttractionStar(m_zoneOpenStone);
        // The stone moves 150 units left over 1 second while keeping its depth. The coins task is
        // activated in the same click.
        m_zoneOpenStone.onMouseDown += (MouseResponder a) => {
          PlaySound("20/ho_move_stone");
          m_stone.gameObject.AddComponent<LocalPositionChanger>().Change(
            new Vector3(m_stone.pos.x, m_stone.pos.y, m_stone.transform.localPosition.z) - new Vector3(150f, 0, 0),
            0f, 1f, ChangeType.StartToEnd);
          ActivateEnclosedTask(coins);
          m_zoneOpenStone.Hide();
        };
      }
      else
      {
        // The coins were already found, so the stone is placed straight at its moved position, 150
        // units left.
        m_stone.pos -= new Vector2(150.0f, 0.0f);
      }

      HideItem("paint_brash");

      GetObject<Sprite>(this, "layer_bull").Hide();
      m_zoneApplyBrush.Hide();

      // Hides the first round's leftovers: the watermelon, the pear and its layer, the sauceboat
      // layer and the lantern.
      HideItem("watermelon");
      HideItem("layer_peare");
      HideItem("pear");
      HideItem("layer_sauceboat");
      HideItem("lantern");

      m_targetToolID = "20_brush";

      AddFindObjectTask("brush");
    }

    // This runs after both branches, so the list is complete before it is reported.
    TaskListGenerated();
  }

  void PlaySnakeStandUpSound()
  {
    PlaySound("20/snake_up");
    // The stand-up sound plays now, and the idle sound starts 2 seconds later. StopSound ends it
    // when the snake is taken.
    AddTimer(2, (Timer t) =>
    {
      PlaySound("20/ho_snake_idle", true);
    }
    );
  }
}

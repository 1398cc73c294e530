/*
 * Runs a rotating-barrel puzzle: once the balls tool is applied, the up and down buttons give the
 * barrel a quarter turn, MG28_Board turns its grid the same way, and each ball then falls as far
 * as the grid allows. The grid turns at once, but the drop waits until the rotation animation ends
 * plus a short delay. _isBeginFalling and the PositionChanger on moving balls block new turns
 * meanwhile. A ball reaching the hole leaves _balls and flies out along a spline, advancing the
 * eye state; the third one completes the scene. Skipping turns right to the win position and
 * stages the drops.
 */
using UnityEngine;
using System.Collections.Generic;

public class MG28_Barrel : MinigameScene
{
  #region VARS
  private const float ROTATE_TIME = 0.5f;
  private const float FALL_STEP_TIME = 0.1f;
  private MG28_Board _board;

  private Sprite _barrel;

  [SerializeField] private Sprite _halfEye;
  [SerializeField] private Sprite _openEye;
  [SerializeField] private Sprite _closeEye;

  /// <summary>
  /// Pixel length of one board cell, read from sp_Block's width in Start; a fall of n grid steps
  /// moves a ball n times this far down.
  /// </summary>
  private float BALL_DIAMETER;

  private bool _isBeginFalling;

  private List<Sprite> _balls = new List<Sprite>();

  [SerializeField] private Button _upBtn;
  [SerializeField] private Button _downBtn;

  [SerializeField] private ActiveZone _zoneBlock;
  [SerializeField] private ActiveZone _zoneApplyBalls;

  private bool m_isWin = false;

  /// <summary>
  /// Counts finished fly-outs: 0 and 1 start opacity changes on the closed and half eyes, 2 or more
  /// on the open eye, which also ends the puzzle.
  /// </summary>
  private int _eyeState;

  private Sprite _animatedBall;

  #endregion

  #region FUNCS

  public override void Awake()
  {
    m_returnLocationID = "28_attic";
    base.Awake();
  }

  public override void Start()
  {
    base.Start();
    
    InventoryPanel.Show();
    MinigamePanel.Hide();

    _barrel = this.GetObject<Sprite>("sp_Barrel");

    // Collects the sprites under sp_Board whose names contain sp_Ball; GetBallID later reads each
    // one's last character, so these names decide the IDs used on the board.
    foreach (var tempSprite in _barrel.GetObject<Sprite>("sp_Board").GetObjects<Sprite>())
      if (tempSprite.name.Contains("sp_Ball"))
        _balls.Add(tempSprite);
    // The puzzle stays locked until the balls tool is applied.
    readyToPlay = false;
    ShowTipOnClick("zone_apply_balls", "28_ball_missing");

    AddApplyToolTask("03_balls", _zoneApplyBalls, task =>
      {
          readyToPlay = true;
          // A task already complete is restored with balls at full opacity and no sound; only a
          // fresh application fades them in.
          if (!task.complete)
          {
              PlaySound("28/mg_insert_balls");
              foreach (var ball in _balls)
                  ball.FadeIn(1.0f);
          }
          else
              foreach (var ball in _balls)
                  ball.opacity = 1.0f;
            
        
        _zoneBlock.Hide();
         _zoneApplyBalls.Hide();
        InventoryPanel.Hide();
        MinigamePanel.Show();

      }, false);

    BALL_DIAMETER = _barrel.GetObject<Sprite>("sp_Board").GetObject<Sprite>("sp_Block").width;

    _upBtn.onMouseClick += up =>
      {
        if (m_complete)
          return;
      RotateLeft();
      };

    _downBtn.onMouseClick += down =>
      {
        if (m_complete)
          return;
      RotateRight();
      };

    _board = new MG28_Board();
  }

  private void OpenEye(Sprite ball)
  {
    // Reparenting to the scene object detaches the ball from the barrel, so later barrel turns no
    // longer carry it.
    ball.transform.parent = transform;
    ball.transform.SetZ(-120);
    var tempPosition = ball.transform.position;
    // First a 100-unit drop out of the hole lasting one fall step, then a 1 s flight along a
    // 32-sample natural cubic spline from the ball's position through three fixed points.
    var movingAnimation = ball.gameObject.AddComponent<PositionChanger>().Change(
      new Vector3(tempPosition.x, tempPosition.y - 100, tempPosition.z), 0,
      FALL_STEP_TIME, ChangeType.StartToEnd);
    movingAnimation.onFinish += () =>
    {
      tempPosition = ball.transform.position;
      var z = tempPosition.z;
      var points = new List<Vector3>();

      points.Add(tempPosition);
      points.Add(new Vector3(517, 100, z));
      points.Add(new Vector3(381, 98, z));
      points.Add(new Vector3(224, 62, z));

      NaturalCubicSpline.Initialize(points, 32);
      var newPoints = NaturalCubicSpline.Curvize(32);

      PlaySound("28/MG/ball_win_drop");

      var flightAnimation = ball.gameObject.AddComponent<PositionChanger>().Change(
        newPoints, 0, 1f, ChangeType.StartToEnd);

      flightAnimation.onFinish += () =>
      {
                 
        if (_eyeState == 0)
          _closeEye.gameObject.AddComponent<OpacityChanger>().Change(1.0f, 0.7f, 0.5f, ChangeType.StartToEnd);
        else if (_eyeState == 1)
          _halfEye.gameObject.AddComponent<OpacityChanger>().Change(1.0f, 0.0f, 0.5f, ChangeType.StartToEnd);
        else
        {
          _openEye.gameObject.AddComponent<OpacityChanger>().Change(1.0f, 0.7f, 0.5f, ChangeType.StartToEnd);
          Debug.Log("WIN!!!");
          // OnComplete runs 2 s later, but m_complete is set now, so the buttons and OnSkip stop
          // acting at once.
          Invoke("OnComplete", 2.0f);m_complete = true;
        }

        _eyeState++;
      };
    };
  }

  private int GetBallID(Sprite ball)
  {
    // The ID is the name's final digit plus 3, e.g. a name ending in 2 gives 5, matching the 4, 5
    // and 6 in the board's starting grid; a non-digit last character makes int.Parse throw.
    return int.Parse(ball.name[ball.name.Length - 1].ToString()) + 3;
  }

  private bool DropBall(Sprite ball)
  {
    // Refreshes the board's list of balls still in play, so GetStepCount treats their cells as
    // obstacles.
    _board.ballsIDExist.Clear();
    foreach (var tempBall in _balls)
      _board.ballsIDExist.Add(GetBallID(tempBall));

    var tempPosition = ball.transform.position;
    var stepCount = _board.GetStepCount(GetBallID(ball));
    // The tween lasts FALL_STEP_TIME per cell, so a ball that cannot move (0 steps) finishes at
    // once.
    var movingAnimation = ball.gameObject.AddComponent<PositionChanger>().Change(
      new Vector3(tempPosition.x, tempPosition.y - stepCount * BALL_DIAMETER, tempPosition.z), 0,
      FALL_STEP_TIME * stepCount, ChangeType.StartToEnd);
    // By the time this runs, DropBalls has replaced _balls with a list lacking any ball that hit
    // the hole, which is how the check below finds it.
    movingAnimation.onFinish += () =>
    {
      // Every ball gone through the hole flies out, also two on one turn.
      if (!_balls.Contains(ball))
      {
        OpenEye(ball);
      }
      PlaySound("28/MG/ball_collide");
    };
    movingAnimation.m_Acceleration = 0.3f;
        

	// The grid is updated now, before the tween ends, so the next ball in the same pass sees this
	// ball's new cell; true means the ball reached the hole.
	return _board.DropBall(stepCount, GetBallID(ball));
  }

  private void SortBallsByHeight()
  {
    // Orders balls by ascending world y, lowest first.
    _balls.Sort((s1, s2) =>
    {
      if (s1.transform.position.y > s2.transform.position.y)
        return 1;
      else if (s1.transform.position.y < s2.transform.position.y)
        return -1;
      return 0;
    });
  }

  private void DropBalls()
  {
    // Dropping lowest-first lets each higher ball stop on the cells the balls beneath it have just
    // moved into.
    SortBallsByHeight();

    // Removals go to a copy so the loop over _balls is undisturbed; the copy replaces _balls at
    // the end.
    var tempBalls = new List<Sprite>();
    tempBalls.AddRange(_balls);

    for (var i = 0; i < _balls.Count; i++)
    {
        if (DropBall(_balls[i])) 
        {
            _animatedBall = _balls[i];
            tempBalls.Remove(_balls[i]);
            // Set when the last ball drops out; IsWin then blocks further turns.
            if (tempBalls.Count == 0)
            {
                m_isWin = true;
            }
        }
     }
     _balls = tempBalls;
  }

  private bool IsBallsFalling()
  {
    // A ball counts as falling while it still carries a PositionChanger.
    foreach (var ball in _balls)
      if (ball.gameObject.GetComponent<PositionChanger>() != null)
        return true;

    return false;
  }

  private void RotateLeft()
  {
    // Ignores the press while the barrel is turning, a ball is moving, a drop is pending or every
    // ball is out.
    if (_barrel.gameObject.GetComponent<LocalRotationChanger>() != null || IsBallsFalling() || _isBeginFalling || IsWin())
      return;

    _isBeginFalling = true;
        
    var currentRotateAngle = _barrel.transform.localRotation.eulerAngles.z;
    // The +90° sprite turn pairs with the board's RotateLeft below; the grid turns immediately
    // while the sprite animates over ROTATE_TIME.
    var rotate = _barrel.gameObject.AddComponent<LocalRotationChanger>().Change(
      currentRotateAngle, currentRotateAngle + 90, 0, ROTATE_TIME, ChangeType.StartToEnd);

    rotate.onFinish += () =>
    {
      // After the turn ends and a further 0.03 s, the balls drop and new turns are allowed again.
      Scene.CurrentScene.gameObject.AddComponent<TimeBomb>().Initialize(0.03f).OnTime += () =>
      {
        DropBalls();
        _isBeginFalling = false;
      };
    };

    _board.RotateLeft();

  }

  private void RotateRight()
  {
    // Same flow as RotateLeft, turning -90° and rotating the grid the other way.
    if (_barrel.gameObject.GetComponent<LocalRotationChanger>() != null || IsBallsFalling() || _isBeginFalling || IsWin())
      return;

    _isBeginFalling = true;

    
    var currentRotateAngle = _barrel.transform.localRotation.eulerAngles.z;
    var rotate = _barrel.gameObject.AddComponent<LocalRotationChanger>().Change(
      currentRotateAngle, currentRotateAngle - 90, 0, ROTATE_TIME, ChangeType.StartToEnd);

    rotate.onFinish += () =>
    {
      Scene.CurrentScene.gameObject.AddComponent<TimeBomb>().Initialize(0.03f).OnTime += () =>
      {
        DropBalls();
        _isBeginFalling = false;
      };
    };

    _board.RotateRight();
  }

  private bool IsWin()
  {
    return m_isWin;
  }

  private LocalRotationChanger RotateRightAnim()
  {
    // Turns sprite and grid right without RotateRight's guards or drop; the skip path uses the
    // returned animation to chain further turns.
    var currentRotateAngle = _barrel.transform.localRotation.eulerAngles.z;
    var rotate = _barrel.gameObject.AddComponent<LocalRotationChanger>().Change(
      currentRotateAngle, currentRotateAngle - 90, 0, ROTATE_TIME, ChangeType.StartToEnd);
    
    _board.RotateRight();

    return rotate;
  }

  private void DropBallSkipAnim()
  {
    // Each call stages the first remaining ball; with none left there is nothing to do.
    if (_balls.Count == 0)
      return;

    // The grid gets a fixed layout: ball IDs cleared, the staged ball at [1,5], the others in row
    // 6 columns 1 to 3 with the staged ball's slot empty. E.g. staging ball 5 gives [6,1]=4,
    // [6,2]=0, [6,3]=6.
    _board.RemoveBallsFromMatrix();
    // The staged sprite moves to a fixed local spot and fades in from the opacity 0 that
    // SkipAnimation gave it.
    _balls[0].transform.localPosition = new Vector3(87, 141, -1);
    _balls[0].FadeIn(1.0f);

    gameObject.AddComponent<TimeBomb>().Initialize(0.3f).OnTime += () =>
    {
      var ballID = GetBallID(_balls[0]);
      _board.Matrix[1, 5] = ballID;
      _board.Matrix[6, 1] = (ballID!=4)?4:0;
      _board.Matrix[6, 2] = (ballID != 5) ? 5 : 0;
      _board.Matrix[6, 3] = (ballID != 6) ? 6 : 0;
      SortBallsByHeight();
      DropBalls();
    };
  }

  private void DropBallsSkipAnim()
  {
    DropBallSkipAnim();

    // Three stagings 2 s apart; a ball reaching the hole leaves _balls, so the next call stages
    // the next one.
    gameObject.AddComponent<TimeBomb>().Initialize(2.0f).OnTime += () =>
    {
      DropBallSkipAnim();

      gameObject.AddComponent<TimeBomb>().Initialize(2.0f).OnTime += () =>
      {
        DropBallSkipAnim();
      };
    };

  }

  private void RotateBarrelToWinPos()
  {
    // Turns right a quarter at a time until the grid's bottom row holds the hole, then runs the
    // staged drops. RotateRightAnim turns the grid before returning, so the second check already
    // sees the new orientation. From the starting grid, two right turns move the hole from [0,2]
    // to [2,7], then [7,5].
    if (_board.IsWinBarrelPosition())
    {
      DropBallsSkipAnim();
    }
    else
    {
      var rotateAnim = RotateRightAnim();
      if (!_board.IsWinBarrelPosition())
      {
        rotateAnim.onFinish += () =>
        {
          RotateBarrelToWinPos();
        };
      }
      else
        rotateAnim.onFinish += () =>
        {
          DropBallsSkipAnim();
        };
    }

  }

  private void SkipAnimation()
  {
    // Hides every ball; each is faded back in when it is staged.
    for (var i = 0; i < _balls.Count; i++)
      _balls[i].opacity = 0;

    RotateBarrelToWinPos();
  }

  public override void OnSkip()
  {
    
    if (m_complete)
      return;

    // A turn still running ends with its drop before the skip turns the barrel on.
    if (_isBeginFalling || IsBallsFalling())
    {
      // Retries every FALL_STEP_TIME until both the turn and its drop are done.
      Invoke("OnSkip", FALL_STEP_TIME);
      return;
    }

    // Set before the skip animation starts so buttons and repeated skips are ignored during it.
    m_complete = true;
    SkipAnimation();
  }
  #endregion
}

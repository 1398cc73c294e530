/*
 * Runs a zoom view with two pickups, tape and a puzzle block. The view closes only when both are
 * held.
 */
using UnityEngine;

public class Scene_20_zoom_barrel : ZoomScene
{
  [SerializeField] ActiveZone m_zoneTakeTape;
  [SerializeField] Sprite m_tape;

  [SerializeField] ActiveZone m_zoneTakePuzzle;
  [SerializeField] Sprite m_puzzleBlock;
  bool m_puzzleBlockFound = false;

	public override void Awake()
  {
    base.Awake();
  }

	public override void Start()
  {
    base.Start();

    AddFindToolTask("20_tape", m_zoneTakeTape, (Task task) => {
      m_zoneTakeTape.Hide();
      m_tape.Hide();
    });

    AddFindToolTask("23_puzzle_block#1", m_zoneTakePuzzle, (Task task) => {
      m_zoneTakePuzzle.Hide();
      m_puzzleBlock.Hide();
      m_puzzleBlockFound = true;
    });

    RecalcTasksFlag();
  }
  
  public override void OnToolFound(Task task)
  {
    base.OnToolFound(task);

    // The block also counts as found when the tool reported has the plain name, not only through
    // its own task callback.
    if (!m_puzzleBlockFound && (task as FindToolTask).toolName == "23_puzzle_block")
      m_puzzleBlockFound = true;

    // Neither pickup closes the zoom by itself. The zoom disables once both the tape and the block
    // are held.
    if (Tools.Have("20_tape") && m_puzzleBlockFound)
    {
      Disable();
    }
  }
}

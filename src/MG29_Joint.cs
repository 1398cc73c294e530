/*
 * Drives one rotating joint of the puzzle. Its integer state bounces between 0 and 2, and its
 * sprite angle sits 30 degrees per step away from the win state. On start the state is read back
 * from GameState under the object's name, or shuffled, and it is saved again on destroy.
 * SwitchState turns the sprite and then steps the state, and sets the shared block flag for as
 * long as the turn lasts.
 */
using UnityEngine;

public class MG29_Joint : MonoBehaviour 
{
	private const int m_maxState = 2;
	private const float m_stepTimeAnim = 0.3f;
	private const float ROTATE_ANGLE = 30f;
	
	[SerializeField]
	private int m_winState;
	[SerializeField]
	private bool m_isShuffle;
	[SerializeField]
	private int m_state;

	private bool m_isForwardDirection = true;
	private Sprite m_sprite;
	
	private void Start() 
	{
		m_sprite = gameObject.GetComponent<Sprite>();

		if(GameState.Has("29_mg_state_" + name))
		{
			// The state is stored as a float, so it is cast back. A restored state of 2 means the
			// next step has to go backwards.
			m_state = (int)(float)GameState.Get("29_mg_state_" + name);
			if(m_state == m_maxState)
				m_isForwardDirection = false;
		}else if(m_isShuffle)
			Shuffle();
		
		RotateToStartState();
	}
	
	
	private void Shuffle()
	{
		m_state = Randomizer.Int(0, m_maxState);
		if(m_state == m_winState)
			m_state = Randomizer.Int(0, m_maxState);
		
		if(m_state == m_maxState)
			m_isForwardDirection = false;
	}

	private void RotateToStartState()
	{
		// Example: with win state 1, state 0 gives -30 degrees and state 2 gives +30.
		var angle = -((m_winState - m_state) * ROTATE_ANGLE);
		m_sprite.angle = angle;
	}

	public void SwitchState()
	{
		AudioSystem.PlaySound("29/mg_rotate_item");
		// Rotate runs before the state changes, so it reads the direction this step takes. Forward
		// lowers z by 30 and backward raises it by 30.
		Rotate();

		if(m_isForwardDirection)
		{
			if(++m_state == m_maxState)
				m_isForwardDirection = false;
		}else
		{
			if(--m_state == 0)
				m_isForwardDirection = true;
		}
	}

	private void Rotate()
	{
		// The block stays set until the tween's onFinish clears it, so no click switches a joint
		// while one is mid-turn.
		MG29_Joints.s_isBlock = true;
		
		if(!m_isForwardDirection)
		{
			var angle = m_sprite.transform.localRotation.eulerAngles.z + ROTATE_ANGLE;
			m_sprite.gameObject.AddComponent<LocalRotationChanger>().Change(angle, 0, m_stepTimeAnim, ChangeType.StartToEnd).onFinish 
				+= delegate() { MG29_Joints.s_isBlock = false; };
		} else 
		{
			var angle = m_sprite.transform.localRotation.eulerAngles.z - ROTATE_ANGLE;
			m_sprite.gameObject.AddComponent<LocalRotationChanger>().Change(angle, 0, m_stepTimeAnim, ChangeType.StartToEnd).onFinish
				+= delegate() { MG29_Joints.s_isBlock = false;};
		}
	}

	public void RotateToWinState()
	{
		var angle = ((m_winState - m_state) * ROTATE_ANGLE);
		m_sprite.gameObject.AddComponent<LocalRotationChanger>().Change(m_sprite.transform.localRotation.eulerAngles.z - angle, 0, 0.6f, ChangeType.StartToEnd);
	}
	
	public bool IsWinState()
	{
		return m_state == m_winState;
	}
	
	private void OnDestroy()
	{
		GameState.Set("29_mg_state_" + name, (float)m_state);
	}
}

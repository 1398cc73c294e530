/*
 * Passes a click on a bone to the joint that is its parent. If clicks are not blocked and the
 * puzzle is unfinished, that joint moves one state and a win is checked.
 */
using UnityEngine;

public class MG29_Bone : MonoBehaviour 
{
	private void Start() 
	{
		MouseResponder responder = null;
		responder = gameObject.GetComponent<MouseResponder>();
		responder.onMouseClick += delegate(MouseResponder a)
		{
			if(responder.transform.parent != null)
			{
				var joint = responder.transform.parent.gameObject.GetComponent<MG29_Joint>();
				if(joint != null && !MG29_Joints.s_isBlock && !MG29_Joints.Instance.complete)
				{
					joint.SwitchState();
					
					if(MG29_Joints.Instance.CheckWinCondition())
						MG29_Joints.Instance.Win();
				}
			}
		};
	}
}

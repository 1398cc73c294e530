/*
 * Links a wire sprite to the two bases whose counts it changes.
 */
using UnityEngine;


public class MG11_Wire : MonoBehaviourEx {
	public MG11_Base firstBase;
	public MG11_Base secondBase;
}

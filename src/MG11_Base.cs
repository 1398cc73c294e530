/*
 * Holds a lamp base's current wire count and the count needed to light it.
 */
using UnityEngine;


public class MG11_Base : Sprite {
	public int Number;
	public int MaxNumber;
}

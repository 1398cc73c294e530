/*
 * Base for extras pages: Open, Close and Activate are empty virtual hooks that subclasses
 * override.
 */
using UnityEngine;

public class ExtraPage : MonoBehaviourEx
{
	public virtual void Open()
	{
	}

	public virtual void Close()
	{
	}

	public virtual void Activate()
	{
	}
}

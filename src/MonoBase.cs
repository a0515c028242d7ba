/*
 * Empty virtual 2D trigger and collision callbacks, so subclasses override only those they need.
 */
using UnityEngine;

public class MonoBase : MonoBehaviour
{
	public virtual void OnTriggerEnter2D (Collider2D col)
	{
	}

	public virtual void OnTriggerExit2D (Collider2D col)
	{
	}

	public virtual void OnCollisionEnter2D (Collision2D col)
	{
		
	}

	public virtual void OnCollisionExit2D (Collision2D col)
	{
		
	}
}

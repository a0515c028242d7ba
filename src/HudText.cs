/*
 * Spawns a pooled text mesh showing the score at the given transform, floats it 0.5 units up over
 * one second, then returns it to the pool.
 */
using UnityEngine;
using DG.Tweening;

public class HudText
{
	public static void Show (Transform trans, int score)
	{		
		var textMesh = Rooster.PoolUtils.Spawn<tk2dTextMesh> ("HudText", trans.position, Quaternion.identity);
		textMesh.text = score.ToString ();
		textMesh.transform.DOMoveY (trans.position.y + 0.5f, 1f).OnComplete (delegate() {			
			Rooster.PoolUtils.Despawn (textMesh.transform);
		});
	}
}

/*
 * A pickup that plays a sound when activated and returns itself to the pool after twenty seconds.
 */
using UnityEngine;
using System.Collections;
using Rooster;
using DG.Tweening;

public class Bonus : MonoBase
{
    public BonusType bonusType;
    public int score;

    private void OnDisable()
    {
        // Cancels a pending Hide when the pickup is disabled.
        StopAllCoroutines();
    }

    public void Action()
    {
        SoundManager.Instance.PlaySound("show_bonus");
        StartCoroutine("Hide");
    }

    IEnumerator Hide()
    {
        yield return new WaitForSeconds(20);
        PoolUtils.Despawn(transform);
    }
}

/*
 * Timed pooled effect: each time it is enabled, including on reuse from the pool, it waits time
 * seconds and then despawns itself.
 */
using System.Collections;
using UnityEngine;
using Rooster;

public class Explosion : MonoBase
{
    public float time;

    void OnEnable()
    {
        StartCoroutine("DespawnExplosion");
    }

    void OnDisable()
    {

    }

    private IEnumerator DespawnExplosion()
    {
        yield return new WaitForSeconds(time);
        PoolUtils.Despawn(transform);
    }
}

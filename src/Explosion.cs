using System.Collections;
using UnityEngine;
using Rooster;

public class Explosion : MonoBase
{
    public float time;

    /// <summary>
    /// Each time the pooled effect is enabled, it returns itself to the pool after time seconds.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine("DestroyBullet");
    }

    void OnDisable()
    {

    }

    private IEnumerator DestroyBullet()
    {
        yield return new WaitForSeconds(time);
        PoolUtils.Despawn(transform);
    }
}

/*
 * Player projectile, moved the same way as enemy bullets. It carries only the shooter's tier. Its
 * hit rules add a "HitBullet" effect on every non-wall hit. Enemies take damage equal to the
 * player's current power, read from the static GameManager.TankPlayer at the moment of impact.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Rooster;

public class BulletPlayer : Bullet
{
    private TierTank tierTank;

    public void Move(int direction, float bulletSpeed, TierTank tierTank)
    {
        this.tierTank = tierTank;
        ChangeDirection(direction, bulletSpeed);
        // Started by name, so the loop can only be stopped by name or with StopAllCoroutines.
        StartCoroutine("BulletMove");
    }

    private IEnumerator BulletMove()
    {
        while (true)
        {
            // Each step moves speed times delta time. For example, speed 8 with a 0.02 s delta
            // moves 0.16 units.
            yield return new WaitForFixedUpdate();
            if (direction == 3)
            {
                trans.Translate(Vector2.down * bulletSpeed * Time.deltaTime);
            }
            else if (direction == 0)
            {
                trans.Translate(Vector2.left * bulletSpeed * Time.deltaTime);
            }
            else if (direction == 1)
            {
                trans.Translate(Vector2.right * bulletSpeed * Time.deltaTime);
            }
            else if (direction == 2)
            {
                trans.Translate(Vector2.up * bulletSpeed * Time.deltaTime);
            }
        }
    }

    public override void OnTriggerEnter2D(Collider2D col)
    {
        // Handles walls first; the chain below has no wall case.
        base.OnTriggerEnter2D(col);
        if (col.CompareTag(Tags.Brick) || col.CompareTag(Tags.BrickCastle))
        {
            Destroy(col.gameObject);
            PoolUtils.Despawn(trans, 0.01f);
            PoolUtils.Spawn("HitBullet", col.transform.position, Quaternion.identity);
        }
        else if (col.CompareTag(Tags.Stone))
        {
            // Stone is removed only when the shooter was FourTier; the bullet is spent either way.
            if (tierTank == TierTank.FourTier)
            {
                Destroy(col.gameObject);
            }
            PoolUtils.Despawn(trans, 0.01f);
            PoolUtils.Spawn("HitBullet", col.transform.position, Quaternion.identity);
        }
        else if (col.CompareTag(Tags.BulletEnemy))
        {
            PoolUtils.Despawn(trans);
            PoolUtils.Spawn("HitBullet", col.transform.position, Quaternion.identity);
        }
        else if (col.CompareTag(Tags.Enemy))
        {
            // Expects every collider tagged Enemy to carry a TankEnemy component.
            TankEnemy tankEnemy = col.GetComponent<TankEnemy>();
            // Damage uses the player's power at the time of the hit, not at the time the bullet
            // was fired.
            tankEnemy.UpdateHP(GameManager.TankPlayer.power);
            PoolUtils.Despawn(trans);
            PoolUtils.Spawn("HitBullet", col.transform.position, Quaternion.identity);
        }
        else if (col.CompareTag(Tags.Bird))
        {
            GameManager.Instance.GameOver();
            PoolUtils.Despawn(trans);
            PoolUtils.Spawn("HitBullet", col.transform.position, Quaternion.identity);
        }
    }
}

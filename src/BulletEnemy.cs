/*
 * Enemy projectile. Move records the firing tank's tier and owner, sets the heading and starts a
 * per-physics-step movement loop. On a hit, the tag decides the outcome: bricks are destroyed,
 * stone only by a FourTier shooter, the player loses HP equal to the shooter's power, and hitting
 * the base ends the game.
 */
using Rooster;
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class BulletEnemy : Bullet
{
    private TierTank tierTank;
    private TankEnemy tankEnemy;

    public void Move(int direction, float bulletSpeed, TierTank tierTank, TankEnemy tankEnemy)
    {
        this.tierTank = tierTank;
        this.tankEnemy = tankEnemy;
        ChangeDirection(direction, bulletSpeed);
        // Started by name, so the loop can only be stopped by name or with StopAllCoroutines.
        // Otherwise it runs while the object stays active.
        StartCoroutine("BulletMove");
    }

    private IEnumerator BulletMove()
    {
        while (true)
        {
            // Moves once per physics step by speed times delta time. For example, speed 5 with a
            // 0.02 s delta moves 0.1 units per step.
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
        // The base handles walls. No branch below matches the wall tag, so a wall hit never runs
        // twice.
        base.OnTriggerEnter2D(col);
        if (col.CompareTag(Tags.Brick) || col.CompareTag(Tags.BrickCastle))
        {
            Destroy(col.gameObject);
            // The short delay lets the brick's removal and the hit effect go ahead before the
            // bullet goes back to the pool.
            PoolUtils.Despawn(trans, 0.01f);
            PoolUtils.Spawn("HitBullet", col.transform.position, Quaternion.identity);
        }
        else if (col.CompareTag(Tags.Stone))
        {
            // Only a FourTier shooter removes stone; any other tier just stops on it.
            if (tierTank == TierTank.FourTier)
            {
                Destroy(col.gameObject);
            }
            PoolUtils.Despawn(trans, 0.01f);
            PoolUtils.Spawn("HitBullet", col.transform.position, Quaternion.identity);
        }
        else if (col.CompareTag(Tags.BulletPlayer))
        {
            PoolUtils.Despawn(trans);
        }
        else if (col.CompareTag(Tags.Player))
        {
            // Damage comes from the tankEnemy passed to Move, so Move must be called before any
            // collision.
            GameManager.TankPlayer.UpdateHP(tankEnemy.power);
            PoolUtils.Despawn(trans);
        }
        else if (col.CompareTag(Tags.Bird))
        {
            GameManager.Instance.GameOver();
            PoolUtils.Despawn(trans);
        }
    }
}

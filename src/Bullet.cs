/*
 * Shared base for pooled projectiles. It caches its transform, sprite and box collider, and
 * returns itself to the pool on touching a wall. ChangeDirection stores direction and speed for
 * subclasses to move with, and matches the collider shape and sprite to the heading.
 */
using DG.Tweening;
using Rooster;
using UnityEngine;

public class Bullet : MonoBase
{
    [HideInInspector]
    public Transform trans;
    private tk2dSprite bulletSprite;
    protected int direction; //0 left, 1 right, 2 up, 3 down
    protected float bulletSpeed;
    private BoxCollider2D collider;
    private Vector2 boxDirUpDown;
    private Vector2 boxDirLeftRight;

    public virtual void Awake()
    {
        trans = transform;
        bulletSprite = GetComponent<tk2dSprite>();
        collider = GetComponent<BoxCollider2D>();
        // The same two sizes with width and height swapped: up and down use 0.26 by 0.15, left and
        // right use 0.15 by 0.26.
        boxDirUpDown = new Vector2(0.26f, 0.15f);
        boxDirLeftRight = new Vector2(0.15f, 0.26f);
    }

    public virtual void Start()
    {

    }

    /// <summary>
    /// Only walls are handled here; subclasses call this first and then check their own tags.
    /// </summary>
    public override void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag(Tags.Wall))
        {
            Rooster.PoolUtils.Despawn(trans);
        }
    }

    /// <summary>
    /// Must run after Awake, because it uses the cached collider and sprite. A direction outside 0
    /// to 3 stores the value but leaves the collider and sprite unchanged, and subclasses then
    /// never move the bullet.
    /// </summary>
    public void ChangeDirection(int direction, float bulletSpeed)
    {
        this.direction = direction;
        this.bulletSpeed = bulletSpeed;

        if (direction == 3)
        {
            collider.size = boxDirUpDown;
            bulletSprite.SetSprite("bullet/1");
        }
        else if (direction == 2)
        {
            collider.size = boxDirUpDown;
            bulletSprite.SetSprite("bullet/0");
        }
        else if (direction == 0)
        {
            collider.size = boxDirLeftRight;
            bulletSprite.SetSprite("bullet/2");
        }
        else if (direction == 1)
        {
            collider.size = boxDirLeftRight;
            bulletSprite.SetSprite("bullet/3");
        }
    }
}

/*
 * Plays the base-destroyed effect: it spawns the pooled "BirdDestroy" effect at the bird's
 * position, shakes the camera and switches the bird sprite.
 */
using DG.Tweening;
using UnityEngine;
using Rooster;

public class Bird : SingletonGame<Bird>
{
    public tk2dSprite BirdSprite;

    public void Action()
    {
        PoolUtils.Spawn("BirdDestroy", transform.position, Quaternion.identity);
        CameraManager.Instance.ShakeCamera(0.4f);
        BirdSprite.SetSprite("bird/1");
    }
}

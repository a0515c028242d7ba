/*
 * Remembers the main camera's starting position and shakes the camera on request, putting it back
 * at that position afterwards.
 */
using Rooster;
using DG.Tweening;
using UnityEngine;

public class CameraManager : SingletonGame<CameraManager>
{
    private Transform cmr;
    private Vector3 poscmr;

    private void Start()
    {
        cmr = GameObject.FindGameObjectWithTag("MainCamera").transform;
        poscmr = cmr.position;
    }

    // shake camera
    public void ShakeCamera(float value)
    {
        // Shakes for 0.5 s at the given strength, with vibrato 10 and randomness 45. The callback
        // snaps back to the position saved in Start, so any drift from the shake is undone.
        cmr.transform.DOShakePosition(0.5f, value, 10, 45f, false).OnComplete(() =>
        {
            cmr.position = poscmr;
        });
    }
}

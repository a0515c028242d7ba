/*
 * Shows a spawn marker, waits Constants.TimeAppearTank seconds, then calls the callback with the
 * two integers it was given and hides the marker again.
 */
using System.Collections;
using UnityEngine;
using Rooster;
using System;

public class SpawnTank : MonoBase
{
    public GameObject appear;

    public void ShowAppear(int stt, int indexSpawn, Action<int[]> callback)
    {
        appear.SetActive(true);
        StartCoroutine(HideAppear(stt, indexSpawn, callback));
    }

    private IEnumerator HideAppear(int stt, int indexSpawn, Action<int[]> callback)
    {
        // StopAllCoroutines during this wait skips both the callback and hiding the marker.
        yield return new WaitForSeconds(Constants.TimeAppearTank);
        if (callback != null)
        {
            callback(new int[] { stt, indexSpawn });
        }
        appear.SetActive(false);
    }
}

/*
 * Game-over popup: each time it is enabled it hooks restart and quit to reload the game or map
 * scene, shows an interstitial after a random 1 to 1.5 s, and reports the failed level.
 */
using UnityEngine;
using Rooster;
using DG.Tweening;

public class PopupGameover : SingletonGame<PopupGameover> {
    public tk2dButton buttonRestart;
    public tk2dButton buttonQuit;

    void OnEnable()
    {
        buttonRestart.ButtonDownEvent += OnClickRestart;
        buttonQuit.ButtonDownEvent += OnClickQuit;

        DOTween.Sequence().AppendInterval(Random.Range(1.0f, 1.5f)).AppendCallback(()=> {
            AdsManager.Instance.ShowInterestitial();
        });

        GoogleAnalyticManager.Instance.ReportEvent("LevelFailed", "Failed : " + GameSharePref.GetCurrentLevel());
    }

    private void OnClickQuit(tk2dButton source)
    {
        Application.LoadLevel("MapScene");
    }

    private void OnClickRestart(tk2dButton source)
    {
        Application.LoadLevel("MainGameScene");
    }
}

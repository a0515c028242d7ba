/*
 * Pause popup: enabling it freezes time. Each button restores time scale 1 before loading a scene
 * or, for resume, showing an interstitial and hiding the popup a frame later.
 */
using UnityEngine;
using Rooster;
using DG.Tweening;

public class PopupPause : SingletonGame<PopupPause>
{

    public tk2dButton btnResume;
    public tk2dButton btnMaps;
    public tk2dButton btnQuit;

    void OnEnable()
    {
        Time.timeScale = 0;
        // Removing each handler before adding it keeps exactly one subscription per button when
        // the popup is enabled again.
        btnResume.ButtonDownEvent -= OnClickResume;
        btnMaps.ButtonDownEvent -= OnClickMaps;
        btnQuit.ButtonDownEvent -= OnClickQuit;
        btnResume.ButtonDownEvent += OnClickResume;
        btnMaps.ButtonDownEvent += OnClickMaps;
        btnQuit.ButtonDownEvent += OnClickQuit;
    }

    private void OnClickQuit(tk2dButton source)
    {
        Time.timeScale = 1;
        Application.LoadLevel("MenuScene");
    }

    private void OnClickMaps(tk2dButton source)
    {
        Time.timeScale = 1;
        Application.LoadLevel("MapScene");
    }

    private void OnClickResume(tk2dButton source)
    {
        Time.timeScale = 1;

        AdsManager.Instance.ShowInterestitial();

        DOTween.Sequence().AppendInterval(0.016f).AppendCallback(() => {
            gameObject.SetActive(false);
        });
    }

}

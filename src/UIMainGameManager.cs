/*
 * Owns the in-game popups for start, game over, pause and victory, and opens them. A pause request
 * is ignored while any popup is already active, and pause and victory both clear the direction
 * indicators through GameController first.
 */
using UnityEngine;
using Rooster;
using DG.Tweening;

public class UIMainGameManager : SingletonGame<UIMainGameManager> {
    public GameObject popupStartGame;
    public GameObject popupGameOver;
    public GameObject popupVictory;
    public GameObject popupPause;

    public tk2dButton btnPause;

	// Use this for initialization
	void Start () {
        btnPause.ButtonDownEvent += OnClickPause;
	}

    private void OnClickPause(tk2dButton source)
    {
        // Checking activeSelf on each popup prevents a pause from stacking over another popup or
        // reopening itself.
        if(popupGameOver.activeSelf || popupStartGame.activeSelf || popupPause.activeSelf || popupVictory.activeSelf)
        {
            return;
        }
        ShowPopupPause();
    }

    public void ShowPopupStartGame()
    {
        // Activation comes before Show, since Show's delayed callback later deactivates this same
        // object.
        popupStartGame.SetActive(true);
        PopupStartGame.Instance.Show();

    }

    public void ShowPopupGameOver()
    {
        SoundManager.Instance.StopAllMusic();
        SoundManager.Instance.PlaySound("gameover");
        popupGameOver.SetActive(true);
    }

    public void ShowPopupPause()
    {
        GameController.Instance.ActiveRelease();
        SoundManager.Instance.PlaySound("pause");
        popupPause.SetActive(true);
    }

    public void ShowPopupVictory()
    {
        GameController.Instance.ActiveRelease();

        popupVictory.SetActive(true);
        PopupVictory.Instance.Show();
    }
}

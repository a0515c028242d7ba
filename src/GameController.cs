/*
 * Forwards the fire button's auto-fire and release events to the player's tank and shows one of
 * four direction indicators at a time. Fire events are dropped while GameManager has no player
 * tank. Each Active method turns on at most one indicator, and ActiveRelease turns all four off.
 */
using UnityEngine;
using Rooster;

public class GameController : SingletonGame<GameController> {
    public tk2dButton buttonFire;
    public GameObject activeUp;
    public GameObject activeDown;
    public GameObject activeLeft;
    public GameObject activeRight;
    // Use this for initialization
    void Start () {
        // ButtonAutoFireEvent drives OnFire and ButtonUpEvent drives OnFireUp; the handlers are
        // added in Start and are not removed in this class.
        buttonFire.ButtonAutoFireEvent += OnClickDownFire;
        buttonFire.ButtonUpEvent += OnClickUpFire;
    }

    private void OnClickUpFire(tk2dButton source)
    {
        if (GameManager.TankPlayer == null)
        {
            return;
        }

        GameManager.TankPlayer.OnFireUp();
    }

    private void OnClickDownFire(tk2dButton source)
    {
        if (GameManager.TankPlayer == null)
        {
            return;
        }

        GameManager.TankPlayer.OnFire();
    }

    /// <summary>
    /// Sets all four indicators so only the up one stays visible, whichever one was shown before.
    /// </summary>
    public void ActiveUp()
    {
        activeUp.SetActive(true);
        activeDown.SetActive(false);
        activeLeft.SetActive(false);
        activeRight.SetActive(false);
    }

    public void ActiveDown()
    {
        activeUp.SetActive(false);
        activeDown.SetActive(true);
        activeLeft.SetActive(false);
        activeRight.SetActive(false);
    }

    public void ActiveLeft()
    {
        activeUp.SetActive(false);
        activeDown.SetActive(false);
        activeLeft.SetActive(true);
        activeRight.SetActive(false);
    }

    public void ActiveRight()
    {
        activeUp.SetActive(false);
        activeDown.SetActive(false);
        activeLeft.SetActive(false);
        activeRight.SetActive(true);
    }

    public void ActiveRelease()
    {
        activeUp.SetActive(false);
        activeDown.SetActive(false);
        activeLeft.SetActive(false);
        activeRight.SetActive(false);
    }
}

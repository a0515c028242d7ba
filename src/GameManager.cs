/*
 * Controls one match. Awake fills in the HUD and opens the start popup unless isTest is set, then
 * sets up sound, ads and analytics. UpdateLife changes the life count and calls GameOver at zero
 * or below. GameOver, guarded by isGameOver, freezes enemies and the player, cancels spawner
 * timers and shows the popup later. TankPlayer is a static reference assigned by LevelManager when
 * the player tank is created.
 */
using DG.Tweening;
using Rooster;
using System;
using UnityEngine;

public class GameManager : SingletonGame<GameManager>
{
    /// <summary>
    /// Null until the player's spawn animation finishes. Other code checks it before use.
    /// </summary>
    public static TankPlayer TankPlayer;

    [Header("Cấu hình màn chơi")]
    public int Life = 2;

    public tk2dTextMesh txtLife;
    public tk2dTextMesh txtSlient;
    public tk2dTextMesh txtStage;

    public SpawnTank spawnTankPlayer;
    public GameObject tankPlayerPref;

    public GameObject stonePref;
    public GameObject brickcastlePref;

    public UIGrid gridEnemy;

    public bool isTest;

    private bool isGameOver;

    void Awake()
    {
        // Test mode skips the HUD text and the start popup, so the text fields may be left
        // unassigned.
        if (!isTest)
        {
            txtLife.text = "LIFE: " + Life;
            txtStage.text = "STAGE: " + GameSharePref.GetCurrentLevel();

            UIMainGameManager.Instance.ShowPopupStartGame();
        }

        SoundManager.Instance.StopAllMusic();
        SoundManager.Instance.PlaySound("battle_city");
        AdsManager.Instance.HideBanner();
        AdsManager.Instance.RequestInterestitial();
        GoogleAnalyticManager.Instance.ReportScreen("MainGame_" + GameSharePref.GetCurrentLevel());
    }

    /// <summary>
    /// Positive values add lives and play the pickup sound; zero or negative play the loss sound.
    /// For example, Life 1 with UpdateLife(-1) gives 0, which calls GameOver.
    /// </summary>
    public void UpdateLife(int life)
    {
        if (life > 0)
        {
            SoundManager.Instance.PlaySound("life");
        }
        else
        {
            SoundManager.Instance.PlaySound("buzz_boss");
        }

        Life += life;
        txtLife.text = "LIFE: " + Life;
        if (Life <= 0)
        {
            GameOver();
        }
    }

    public bool IsEndLife()
    {
        // True only at exactly zero; a negative count returns false.
        return Life == 0;
    }

    /// <summary>
    /// Runs once, on a base hit or when lives run out. It freezes every enemy and the player,
    /// cancels pending arrivals and shows the popup after 2 s.
    /// </summary>
    public void GameOver()
    {
        if (isGameOver)
        {
            return;
        }
        isGameOver = true;
        SoundManager.Instance.PlaySound("explosion_castle");
        GameController.Instance.ActiveRelease();
        Bird.Instance.Action();

        TankEnemy[] arrTankEnemy = FindObjectsOfType<TankEnemy>();
        if (arrTankEnemy.Length > 0)
        {
            foreach (TankEnemy tank in arrTankEnemy)
            {
                tank.StopTank(true);
            }
        }
        if (TankPlayer != null)
            TankPlayer.StopTankPlayer();

        LevelManager.Instance.StopSpawnTank();

        // The 2 s delay lets the base explosion and camera shake play before the popup covers the
        // screen.
        DOTween.Sequence().AppendInterval(2).AppendCallback(()=> {
            UIMainGameManager.Instance.ShowPopupGameOver();
        });
    }

    /// <summary>
    /// Freezes only the player, if one exists, and shows the victory popup; enemies are left as
    /// they are.
    /// </summary>
    public void GameWin()
    {
        if (TankPlayer != null)
        TankPlayer.StopTankPlayer();
        UIMainGameManager.Instance.ShowPopupVictory();
    }
}

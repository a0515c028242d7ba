/*
 * Plays stage 1 and checks the in-game popups for game over, victory, pause and the start,
 * including their timing, sounds, saved scores and scene changes. The helpers create the
 * situations directly: EnemyShot spawns an enemy bullet at a point, and ClearTheStage feeds the
 * player's tank bombs until twenty enemy deaths have been printed. Tanks() records every tank's
 * position so that a frozen game can be told from a running one. The waits bracket each expected
 * change between a time when it has not happened yet and a time when it has.
 */
using System.Linq;
using Rooster;
using UnityEngine;
using Xunit;

public class PopupTests : GameTest
{
    static UIMainGameManager Ui => UIMainGameManager.Instance;

    /// <summary>
    /// An enemy's bullet, as its Shoot spawns it, flying down from there.
    /// </summary>
    static void EnemyShot(Vector3 at, TankEnemy enemy = null)
    {
        var bullet = PoolUtils.Spawn<BulletEnemy>("BulletEnemy", at, Quaternion.identity);
        // When no enemy is given, any enemy in the scene is used as the shooter.
        bullet.Move(3, 2.5f, TierTank.Default, enemy ?? UnityEngine.Object.FindObjectOfType<TankEnemy>());
    }

    /// <summary>
    /// Bombs picked up by the player's tank until the 20 enemies are gone; returns the last one seen.
    /// </summary>
    TankEnemy ClearTheStage()
    {
        TankEnemy enemy = null;
        // Each pass counts the "buzz_enemy" prints since the previous pass. For example, two such
        // prints split the text into 3 parts, which adds 2. Printed() also discards every other
        // print made during the loop.
        for (int gone = 0; gone < 20; gone += Printed().Split("buzz_enemy").Length - 1)
        {
            // Once every enemy is gone FindObjectOfType finds none, so the last enemy seen is
            // kept, and that is what the method returns.
            enemy = UnityEngine.Object.FindObjectOfType<TankEnemy>() ?? enemy;
            if (enemy.gameObject.activeSelf && UnityEngine.Object.FindObjectOfType<Bonus>() == null)
            {
                // The bomb is put on the player's tank so it is picked up at once; a new one is
                // spawned only while no bonus is in the scene and the enemy is active.
                PoolUtils.Spawn<Bonus>("[Bonus]Bomb", GameManager.TankPlayer.transform.position, Quaternion.identity);
            }
            Run("wait 0.1");
        }
        return enemy;
    }

    static Vector3[] Tanks()
    {
        return UnityEngine.Object.FindObjectsOfType<RayCastController>().Select(t => t.transform.position).ToArray();
    }

    static void Shows(params string[] lines)
    {
        string look = Commands.Look();
        foreach (string line in lines)
        {
            // The newline makes each expected line match up to its end.
            Assert.Contains(line + "\n", look);
        }
    }

    [Fact]
    public void BaseHitEndsTheGameAndRestartReloadsTheStage()
    {
        PlayStage(1);
        EnemyShot(Bird.Instance.transform.position);
        Run("wait 0.05");
        Assert.Contains("X", Commands.Field());
        Assert.Contains("[sound] explosion_castle", Printed());
        Vector3[] tanks = Tanks();

        // Up is held through the wait, and yet no tank moves and three enemies remain, so the game
        // stays frozen after the base is hit; the popup comes between 1.85 and 2.05 s.
        Run("hold up", "wait 1.85");
        Assert.Equal(tanks, Tanks());
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<TankEnemy>().Length);
        Assert.False(Ui.popupGameOver.activeSelf);

        Run("wait 0.2");
        Shows("txtGameOver: GAME OVER");
        string printed = Printed();
        Assert.Contains("[sound] gameover", printed);
        Assert.Contains("[Analytics] event LevelFailed: Failed : 1", printed);
        Run("wait 1.5", "click Pause");
        // After the game-over popup, a Pause click prints only the interstitial.
        Assert.Equal("[AdMob] show interstitial\n", Printed());

        Run("release up", "click Restart", "wait 0.1");
        Assert.Equal("MainGameScene", Host.SceneName);
        Assert.False(Ui.popupGameOver.activeSelf);
        Assert.True(Ui.popupStartGame.activeSelf);
    }

    [Fact]
    public void LosingTheLastLifeEndsTheGameAndQuitOpensTheMap()
    {
        PlayStage(1);
        EnemyShot(GameManager.TankPlayer.transform.position);
        // Two hits 1.2 s apart take the last life away without any exception being printed.
        Run("wait 1.2");
        EnemyShot(GameManager.TankPlayer.transform.position);
        Run("wait 0.1");
        Shows("txtLife: LIFE: 0");
        Assert.Contains("X", Commands.Field());
        Assert.DoesNotContain("Exception", Printed());

        Run("wait 2");
        Assert.DoesNotContain("P", Commands.Field());
        Run("click Quit", "wait 0.1");
        Assert.Equal("MapScene", Host.SceneName);
    }

    [Fact]
    public void ClearingTheTwentyEnemiesShowsTheVictoryAndStartsTheNextStage()
    {
        PlayStage(1);
        ClearTheStage();
        // The victory popup appears between 0.85 and 1.05 s after the last kill, and each group's
        // count then shows up in turn.
        Run("wait 0.85");
        Assert.False(Ui.popupVictory.activeSelf);
        Run("wait 0.2");
        Assert.True(Ui.popupVictory.activeSelf);

        Run("wait 0.7");
        Assert.DoesNotContain("txtTankGroup1", Commands.Look());
        Run("wait 0.3");
        Shows("txtTankGroup1: 5", "txtPtsTankGroup1: 500");
        Assert.DoesNotContain("txtTankGroup2", Commands.Look());
        Run("wait 4.7");
        Shows("txtTankGroup2: 5", "txtPtsTankGroup2: 1000", "txtTankGroup3: 4", "txtPtsTankGroup3: 1200",
            "txtTankGroup4: 3", "txtPtsTankGroup4: 1200", "txtTankGroup5: 3", "txtPtsTankGroup5: 1500");
        Assert.DoesNotContain("txtTotalPts", Commands.Look());
        Run("wait 0.3");
        int total = 500 + 1000 + 1200 + 1200 + 1500 + LevelManager.Instance.totalScore;
        Shows("txtTotalPts: TOTAL : " + total);
        Assert.Equal(total, GameSharePref.GetHighScore(1));
        Assert.Equal(2, GameSharePref.GetMaxLevel());
        Run("wait 0.7");
        // The current level changes from 1 to 2 between 0.7 and 1.0 s after the total is shown.
        Assert.Equal(1, GameSharePref.GetCurrentLevel());
        Run("wait 0.3");
        Assert.Equal(2, GameSharePref.GetCurrentLevel());
        Run("wait 1.3");
        Assert.True(Ui.popupVictory.activeSelf);
        Run("wait 0.2");
        Assert.False(Ui.popupVictory.activeSelf);
        Shows("txtStage: STAGE 2");
    }

    [Fact]
    public void VictoryComesWhileThePlayersTankIsDown()
    {
        PlayStage(1);
        // The bullet is credited to the last enemy seen, since no live enemy may be left by then;
        // the player's tank is hit while the victory is pending.
        EnemyShot(GameManager.TankPlayer.transform.position, ClearTheStage());
        Run("wait 1.1");
        Assert.DoesNotContain("Exception", Printed());
        Assert.True(Ui.popupVictory.activeSelf);
    }

    [Fact]
    public void PauseFreezesTheGameAndResumeGoesOn()
    {
        PlayStage(1);
        // Two rounds check that pausing still works after a resume.
        for (int i = 0; i < 2; i++)
        {
            Printed();
            Run("click Pause");
            Vector3[] tanks = Tanks();
            Run("wait 1");
            Shows("txtPause: PAUSE");
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(tanks, Tanks());

            Run("click Resume", "wait 0.1");
            Assert.Equal("[sound] pause\n[AdMob] show interstitial\n", Printed());
            Assert.False(Ui.popupPause.activeSelf);
            Assert.Equal(1, Time.timeScale);
            Run("wait 0.5");
            Assert.NotEqual(tanks, Tanks());
        }
        Run("click Pause", "click Maps", "wait 0.1");
        Assert.Equal("MapScene", Host.SceneName);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void PauseWaitsForTheStartPopupAndQuitOpensTheMenu()
    {
        // One second after the level is chosen the start popup is still showing (PlayStage waits
        // 6.5 s), and during that time Pause does nothing and prints nothing.
        Run("click Play", "wait 0.5", "click Level 1", "wait 1");
        Printed();
        Run("click Pause");
        Assert.False(Ui.popupPause.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("", Printed());

        Run("wait 4", "click Pause", "click Quit", "wait 0.1");
        Assert.Equal("MenuScene", Host.SceneName);
        Assert.Equal(1, Time.timeScale);
    }
}

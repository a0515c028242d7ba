/*
 * End-to-end stage tests that enter a level through the menu and then drive the player, spawn
 * bonuses and bullets from the pool, and check the outcome in the text grid from Commands.Field(),
 * the HUD text from Commands.Look(), and the log. Cell turns a grid position or world point into
 * one character of that grid, so 'P', 'E', 'B', 'S', '.' and 'X' are read straight from the field.
 * Timings in the assertions add up each wait, including the 0.05 s that Eat and Hit wait
 * themselves.
 */
using System;
using System.Linq;
using Rooster;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class StageTests : GameTest
{
    static TankPlayer Player
    {
        // Tests compare this with == null, which with Unity's equality also counts a destroyed
        // tank as null.
        get { return GameManager.TankPlayer; }
    }

    static TankEnemy[] Enemies()
    {
        return Object.FindObjectsOfType<TankEnemy>();
    }

    static int Count<T>() where T : Object
    {
        return Object.FindObjectsOfType<T>().Length;
    }

    /// <summary>
    /// Counts the remaining-enemy icons: at load 17 show with 3 enemies on the way, and later 16
    /// with 4 enemies, always adding up to 20.
    /// </summary>
    static int Icons()
    {
        return GameObject.FindGameObjectsWithTag("NumEnemy").Length;
    }

    static char Cell(int column, int row)
    {
        return Cell(Scenes.At(column, row));
    }

    static char Cell(Vector3 at)
    {
        // Row 7 and column 7 of the field text sit at the world origin, and y grows upward, so a
        // point at y = 2 cells reads row 5 and x = -3 cells reads column 4.
        int row = 7 - (int)Math.Round(at.y / Scenes.Cell);
        return Commands.Field().Split('\n')[row][(int)Math.Round(at.x / Scenes.Cell) + 7];
    }

    static Vector3 AboveBase(int cells)
    {
        // Points a given number of cells straight above the Bird, the base the castle bricks
        // surround.
        return Bird.Instance.transform.position + new Vector3(0, cells * Scenes.Cell);
    }

    static Vector3 Camera()
    {
        return GameObject.FindGameObjectWithTag("MainCamera").transform.position;
    }

    static void LoadStage()
    {
        Run("click Play", "wait 0.5", "click Level 1");
        // Waits at most 600 frames for the LevelManager and does not fail if it never appears,
        // then runs one more frame for the manager to start.
        for (int i = 0; i < 600 && Object.FindObjectOfType<LevelManager>() == null; i++)
        {
            Host.Frame();
        }
        Host.Frame();
    }

    static void Eat(string bonus, Component tank)
    {
        // The bonus appears on the tank itself, and the 0.05 s wait gives the pickup time to
        // happen.
        PoolUtils.Spawn<Bonus>("[Bonus]" + bonus, tank.transform.position, Quaternion.identity);
        Run("wait 0.05");
    }

    static void Hit(TankEnemy enemy)
    {
        // The player bullet spawns on the enemy, so one call lands one hit within the 0.05 s wait.
        PoolUtils.Spawn<BulletPlayer>("BulletPlayer", enemy.transform.position, Quaternion.identity).Move(2, 3, TierTank.Default);
        Run("wait 0.05");
    }

    static BulletEnemy EnemyFires(Vector3 at, int direction)
    {
        var bullet = PoolUtils.Spawn<BulletEnemy>("BulletEnemy", at, Quaternion.identity);
        // The bullet is credited to the first enemy found, and direction 3 moves toward lower y,
        // as the shots at the base show.
        bullet.Move(direction, 2.5f, TierTank.Default, Enemies()[0]);
        return bullet;
    }

    int Shots()
    {
        // Counts the shoot sounds since the last Printed() call and uses up that log text.
        return Printed().Split("[sound] shoot").Length - 1;
    }

    [Fact]
    public void StageStartShowsThePopupForFourSecondsThenLoadsTheStageWithItsMusic()
    {
        // Raising max_level to 3 makes the Level 3 button available.
        PlayerPrefs.SetInt("max_level", 3);
        Run("click Play", "wait 0.5", "click Level 3", "wait 0.3");
        string look = Commands.Look();
        Assert.Contains("txtLife: LIFE: 2\n", look);
        Assert.Contains("txtStage: STAGE: 3\n", look);
        Assert.Contains("txtStage: STAGE 3\n", look);
        // At 4.2 s after the click the stage has not loaded and its music has not started, while
        // at 4.3 s both are there.
        Run("wait 3.9");
        Assert.Null(Object.FindObjectOfType<LevelManager>());
        Assert.DoesNotContain("main_music", Printed());
        Run("wait 0.1");
        Assert.NotNull(Object.FindObjectOfType<LevelManager>());
        Assert.DoesNotContain("STAGE 3\n", Commands.Look());
        Assert.Contains("[music] main_music", Printed());
    }

    [Fact]
    public void EnemiesArriveThroughTheSpawnPointsAndEachKillBringsTheNextUntilTwenty()
    {
        LoadStage();
        Assert.Equal(17, Icons());
        // At 0.95 s neither the enemies nor the player exist, and at 1.05 s three enemies stand in
        // row 0 and the player stands at (4,12).
        Run("wait 0.95");
        Assert.Empty(Enemies());
        Assert.True(Player == null);
        Run("wait 0.1");
        Assert.Equal("EEE", new string(new[] { Cell(0, 0), Cell(6, 0), Cell(12, 0) }));
        Assert.Equal('P', Cell(4, 12));
        Run("wait 1.5");
        Assert.Equal(4, Enemies().Length);
        Assert.Equal(16, Icons());
        int killed = 0;
        // Caps the loop at 40 rounds; each round hits every enemy until it goes inactive, then
        // waits 1.1 s for replacements.
        for (int i = 0; i < 40 && Enemies().Length > 0; i++)
        {
            foreach (TankEnemy enemy in Enemies())
            {
                while (enemy.gameObject.activeSelf)
                {
                    Hit(enemy);
                }
                killed++;
            }
            Run("wait 1.1");
        }
        Assert.Equal(20, killed);
        Assert.Equal(0, Icons());
    }

    [Fact]
    public void AHeldDirectionDrivesTheTankUntilABrickAndLettingGoStopsIt()
    {
        PlayStage(1);
        // From (4,12) the tank drives up to (4,11) and stops below the brick at (4,10).
        Run("hold up", "wait 0.5");
        Assert.True(GameController.Instance.activeUp.activeSelf);
        Assert.Equal("player_1_up", Player.anim.clipName);
        Assert.Equal('P', Cell(4, 11));
        float y = Player.transform.position.y;
        Run("wait 0.2");
        Assert.Equal(y, Player.transform.position.y);
        Run("release up");
        Assert.False(GameController.Instance.activeUp.activeSelf);
        Assert.False(Player.anim.Playing);
    }

    [Fact]
    public void WallsAndWaterStopTheTankIceSpeedsItUpAndAShipCarriesItAcross()
    {
        PlayStage(1);
        Vector3 start = Player.transform.position;
        // Driving down from the start cell does not move the tank.
        Run("hold down", "wait 0.3");
        Assert.Equal(start, Player.transform.position);
        Run("hold left", "wait 0.2");
        // On ice the default tank moves at 1.7; after a Star it moves at 1.9 on ice and 1.2 off
        // it, against 1 with no Star.
        Assert.Equal(1.7f, Player.tankSpeed, 3);
        Run("wait 1");
        Assert.Equal('P', Cell(2, 12));
        // The Ship carries the tank across the water to (0,12).
        Eat("Ship", Player);
        Run("wait 1.5");
        Assert.Equal('P', Cell(0, 12));
        Assert.Equal(1f, Player.tankSpeed, 3);
        Eat("Star", Player);
        Run("hold right", "wait 0.4");
        Assert.Equal(1.9f, Player.tankSpeed, 3);
        Run("wait 1.5");
        Assert.Equal('P', Cell(4, 12));
        Assert.Equal(1.2f, Player.tankSpeed, 3);
    }

    [Fact]
    public void HoldingFireShootsABulletThatBreaksTheBrickAndStopsAtStone()
    {
        PlayStage(1);
        Printed();
        Run("hold Fire", "wait 0.05");
        Assert.Equal(1, Count<BulletPlayer>());
        Run("wait 0.5", "release Fire");
        // 0.55 s of holding Fire gives two shots, one that breaks the brick at (4,10) and one that
        // stops at the stone at (4,9).
        Assert.Equal(2, Shots());
        Assert.Equal('.', Cell(4, 10));
        Assert.Equal('S', Cell(4, 9));
    }

    [Fact]
    public void ANewShotWaitsForTheBulletInFlight()
    {
        PlayStage(1);
        // Tapping left turns the tank to face left, where its bullet flies much longer before
        // hitting anything.
        Run("hold left", "release left");
        Printed();
        Run("hold Fire", "wait 0.55");
        Assert.Equal(1, Shots());
        Run("wait 0.4", "release Fire");
        // 0.95 s of holding Fire gives one shot, because the bullet in flight has not ended yet.
        Assert.Equal(1, Shots());
    }

    [Fact]
    public void AtTheFourthTierTwoBulletsFlyAndBreakStone()
    {
        PlayStage(1);
        // Gun takes the tank to the fourth tier, so two bullets are in flight after 0.15 s and the
        // stone at (4,9) breaks too.
        Eat("Gun", Player);
        Run("hold left", "release left", "hold Fire", "wait 0.15");
        Assert.Equal(2, Count<BulletPlayer>());
        Run("hold up", "release up", "wait 1", "release Fire", "wait 0.3");
        Assert.Equal('.', Cell(4, 10));
        Assert.Equal('.', Cell(4, 9));
    }

    [Fact]
    public void APlayerBulletCancelsAnEnemyBullet()
    {
        PlayStage(1);
        Run("hold left", "release left", "click Fire");
        // Direction 1 from (0,12) moves toward higher x, so the enemy bullet meets the player's
        // leftward bullet.
        BulletEnemy bullet = EnemyFires(Scenes.At(0, 12), 1);
        Run("wait 0.3");
        Assert.False(bullet.gameObject.activeSelf);
        Assert.Equal(0, Count<BulletPlayer>());
    }

    [Fact]
    public void EnemiesDriveTurnWhenBlockedAndFire()
    {
        LoadStage();
        Run("wait 1");
        // Stores each enemy with its position after 1 s, so the end check can show every one of
        // them moved.
        var first = Enemies().Select(e => (e, e.transform.position)).ToArray();
        int shots = 0;
        var seen = new BulletEnemy[0];
        var turned = false;
        for (int frame = 0; frame < 183; frame++)
        {
            Host.Frame();
            BulletEnemy[] now = Object.FindObjectsOfType<BulletEnemy>();
            // Only new bullets count, comparing against the last frame, so a pooled bullet that
            // comes back later counts again.
            shots += now.Except(seen).Count();
            seen = now;
            // Enemies start out heading in direction 3, so any other direction shows a turn.
            turned |= Enemies().Any(e => e.direction != 3);
            if (frame == 56)
            {
                // After 57 frames exactly three shots have been fired.
                Assert.Equal(3, shots);
            }
        }
        Assert.True(shots >= 7);
        Assert.True(turned);
        Assert.All(first, e => Assert.NotEqual(e.Item2, e.Item1.transform.position));
    }

    [Fact]
    public void AnEnemyBulletBreaksABrickAndOneAtTheBaseEndsTheGame()
    {
        PlayStage(1);
        // The first shot from two cells up breaks the brick one cell above the base.
        EnemyFires(AboveBase(2), 3);
        Run("wait 0.3");
        Assert.Equal('.', Cell(AboveBase(1)));
        // The second shot passes through the gap and hits the base, which shows 'X', plays the
        // castle explosion and shows GAME OVER 2 s later.
        EnemyFires(AboveBase(2), 3);
        Run("wait 0.5");
        Assert.Equal('X', Cell(AboveBase(0)));
        Assert.Contains("[sound] explosion_castle", Printed());
        Run("wait 2");
        Assert.Contains("GAME OVER", Commands.Look());
    }

    [Fact]
    public void ABonusTankDropsABonusChangesSpriteAndExplodes()
    {
        PlayStage(1);
        Run("wait 0.5");
        TankEnemy tank = Enemies().Single(e => e.hasBonus);
        Printed();
        Hit(tank);
        // One hit leaves the bonus tank at 3 HP, switches its clip to the hp3 sprites and drops a
        // bonus.
        Assert.Equal(3, tank.HP);
        Assert.StartsWith("enemy5_1_hp3_", tank.anim.clipName);
        Assert.Contains("[sound] show_bonus", Printed());
        Vector3 at = Object.FindObjectOfType<Bonus>().transform.position;
        // The bonus lands inside the field, and y runs from row 12 at the bottom to row 0 at the
        // top.
        Assert.InRange(at.x, Scenes.At(0, 0).x, Scenes.At(12, 12).x);
        Assert.InRange(at.y, Scenes.At(12, 12).y, Scenes.At(0, 0).y);
        Hit(tank);
        Hit(tank);
        Assert.StartsWith("enemy5_1_hp1_", tank.anim.clipName);
        Assert.Equal(1, Count<Bonus>());
        int icons = Icons();
        Hit(tank);
        Assert.False(tank.gameObject.activeSelf);
        // The final hit shakes the camera away from zero and removes one icon, and 1 s later the
        // replacement has arrived and the camera is back at zero.
        Assert.NotEqual(Vector3.zero, Camera());
        Assert.Equal(icons - 1, Icons());
        Assert.Equal(3, Enemies().Length);
        Run("wait 1");
        Assert.Equal(4, Enemies().Length);
        Assert.Equal(Vector3.zero, Camera());
    }

    [Fact]
    public void ThePlayersBonusesAddALifeRaiseTheTierAndFloatTheirScore()
    {
        PlayStage(1);
        Printed();
        Eat("Life", Player);
        Assert.Contains("txtLife: LIFE: 3\n", Commands.Look());
        Assert.Contains("[sound] life", Printed());
        Eat("Star", Player);
        Assert.Equal(TierTank.SecondTier, Player.tierTank);
        Eat("Gun", Player);
        Assert.Equal(TierTank.FourTier, Player.tierTank);
        // Three pickups at 500 points each make 1500, and each floating score shows 500 for less
        // than 1 s.
        Assert.Equal(1500, LevelManager.Instance.totalScore);
        Assert.Contains("HudText(Clone): 500\n", Commands.Look());
        Run("wait 1");
        Assert.DoesNotContain("HudText", Commands.Look());
    }

    [Fact]
    public void ABombDestroysEveryEnemyAndEnemyBulletAndBringsFourMore()
    {
        PlayStage(1);
        Run("wait 1.3");
        EnemyFires(Scenes.At(10, 5), 0);
        Eat("Bomb", Player);
        Assert.Empty(Enemies());
        Assert.Equal(0, Count<BulletEnemy>());
        // The bomb takes the icons from 16 to 13 at once, and the fourth replacement takes them to
        // 12.
        Assert.Equal(13, Icons());
        Run("wait 1");
        Assert.Equal(3, Enemies().Length);
        Run("wait 1.5");
        Assert.Equal(4, Enemies().Length);
        Assert.Equal(12, Icons());
    }

    [Fact]
    public void AClockStopsTheEnemiesForEightSeconds()
    {
        PlayStage(1);
        Run("wait 1.3");
        Eat("Clock", Player);
        Vector3[] at = Enemies().Select(e => e.transform.position).ToArray();
        // The clock is eaten 0.05 s in, so at 7.85 s every enemy is still in place, and by 8.35 s
        // they move again.
        Run("wait 7.8");
        Assert.Equal(at, Enemies().Select(e => e.transform.position));
        Run("wait 0.5");
        Assert.NotEqual(at, Enemies().Select(e => e.transform.position));
    }

    [Fact]
    public void ProtectCastleTurnsTheCastleToStoneForTenSeconds()
    {
        PlayStage(1);
        int bricks = GameObject.FindGameObjectsWithTag("BrickCastle").Length;
        Eat("ProtectCastle", Player);
        Assert.Equal('S', Cell(AboveBase(1)));
        Run("wait 4");
        // A second pickup at 4 s restarts the 10 s stone period, and the enemy shot kills the
        // player during it.
        Eat("ProtectCastle", Player);
        EnemyFires(Player.transform.position, 3);
        Run("wait 0.05");
        Assert.True(Player == null);
        Run("wait 9.75");
        // 9.85 s after the second pickup the castle is still stone, and by 10.15 s its bricks are
        // back in full, with no loose stone left over.
        Assert.Equal('S', Cell(AboveBase(1)));
        Run("wait 0.3");
        Assert.Equal('B', Cell(AboveBase(1)));
        Assert.Equal(bricks, GameObject.FindGameObjectsWithTag("BrickCastle").Length);
        Assert.Equal(0, GameObject.FindGameObjectsWithTag("Stone").Count(s => s.transform.parent == null));
    }

    [Fact]
    public void AShieldAbsorbsHitsForTenSecondsAndAShipAbsorbsOne()
    {
        PlayStage(1);
        TankPlayer tank = Player;
        Eat("ProtectTank", tank);
        EnemyFires(tank.transform.position, 3);
        // The shield absorbs the shot and lasts past 9.85 s but not to 10.15 s.
        Run("wait 9.8");
        Assert.True(tank.IsProtectTank());
        Run("wait 0.3");
        Assert.False(tank.IsProtectTank());
        Eat("Ship", tank);
        EnemyFires(tank.transform.position, 3);
        Run("wait 0.05");
        // The Ship takes the next hit and vanishes, leaving HP at 1, and the following shot
        // destroys the tank.
        Assert.False(tank.IsShowShip());
        Assert.Equal(1, tank.HP);
        EnemyFires(tank.transform.position, 3);
        Run("wait 0.05");
        Assert.True(tank == null);
    }

    [Fact]
    public void ABonusNobodyTakesGoesAfterTwentySeconds()
    {
        PlayStage(1);
        LevelManager.Instance.SpawnBonus();
        Bonus bonus = Object.FindObjectOfType<Bonus>();
        // An untaken bonus is still active at 19.9 s and gone by 20.1 s.
        Run("wait 19.9");
        Assert.True(bonus.gameObject.activeSelf);
        Run("wait 0.2");
        Assert.False(bonus.gameObject.activeSelf);
    }

    [Fact]
    public void AnEnemyTakingTheClockFreezesThePlayerWithACountdown()
    {
        PlayStage(1);
        Run("hold up");
        Eat("Clock", Enemies()[0]);
        Vector3 start = Player.transform.position;
        // An enemy's clock freezes the player and starts an eight-second countdown.
        Assert.Contains("txtSlient: 00:08S\n", Commands.Look());
        // Pressing up again during the freeze still does not move the tank.
        Run("release up", "hold up", "wait 7.4");
        Assert.Contains("txtSlient: 00:01S\n", Commands.Look());
        Assert.Equal(start, Player.transform.position);
        Run("release up", "wait 0.6");
        Assert.DoesNotContain("txtSlient", Commands.Look());
        // After the countdown ends the tank still stays put until a new press.
        Run("wait 0.3");
        Assert.Equal(start, Player.transform.position);
        Run("hold up", "wait 0.3");
        Assert.NotEqual(start, Player.transform.position);
    }

    [Fact]
    public void AnEnemysBombDestroysThePlayerAndItsShovelTearsTheCastleDown()
    {
        PlayStage(1);
        Eat("Bomb", Enemies()[0]);
        Assert.True(Player == null);
        // With the player gone, a second bomb costs no further life and the clock shows no
        // countdown, so LIFE falls only from 2 to 1.
        Eat("Bomb", Enemies()[0]);
        Eat("Clock", Enemies()[0]);
        Assert.Contains("txtLife: LIFE: 1\n", Commands.Look());
        Assert.DoesNotContain("txtSlient", Commands.Look());
        Run("wait 0.9");
        Eat("ProtectCastle", Player);
        // The enemy's ProtectCastle removes every castle brick, even after the player's own
        // pickup.
        Eat("ProtectCastle", Enemies()[0]);
        Assert.Equal('.', Cell(AboveBase(1)));
        Assert.Empty(GameObject.FindGameObjectsWithTag("BrickCastle"));
    }

    [Fact]
    public void AnEnemysBonusesActOnThatEnemy()
    {
        PlayStage(1);
        TankEnemy tank = Enemies().First(e => e.tierTank == TierTank.Default);
        Eat("Star", tank);
        Assert.Equal(TierTank.SecondTier, tank.tierTank);
        tank.transform.position = Scenes.At(2, 12);
        Run("wait 0.05");
        // A second-tier enemy moves at 1.7 on ice and 1 off it.
        Assert.Equal(1.7f, tank.tankSpeed, 3);
        tank.transform.position = Scenes.At(6, 5);
        Run("wait 0.05");
        Assert.Equal(1f, tank.tankSpeed, 3);
        Eat("Gun", tank);
        Assert.Equal(TierTank.FourTier, tank.tierTank);
        Eat("ProtectTank", tank);
        // The shield absorbs the hit, so HP stays at 1.
        Hit(tank);
        Assert.Equal(1, tank.HP);
        // Waiting 10 s lets the shield lapse before the Ship test.
        Run("wait 10");
        Eat("Ship", tank);
        Hit(tank);
        Assert.Equal(1, tank.HP);
        Assert.False(tank.IsShowShip());
        Hit(tank);
        Assert.False(tank.gameObject.activeSelf);
    }

    [Fact]
    public void LosingTheTankCostsALifeAndTheTierUntilTheLivesRunOut()
    {
        PlayStage(1);
        Eat("Gun", Player);
        EnemyFires(Player.transform.position, 3);
        Run("wait 0.05");
        Assert.True(Player == null);
        Assert.Contains("txtLife: LIFE: 1\n", Commands.Look());
        // Losing the tank drops the saved tier to 1, and the new tank comes back at the default
        // tier 1 s later.
        Assert.Equal(1, GameSharePref.GetTier());
        Assert.Equal(1, Count<Explosion>());
        Run("wait 1");
        Assert.Equal('P', Cell(4, 12));
        Assert.Equal(TierTank.Default, Player.tierTank);
        EnemyFires(Player.transform.position, 3);
        Run("wait 1.1");
        Assert.True(Player == null);
        // The second loss takes LIFE to 0, and GAME OVER follows 1 s later.
        Assert.Contains("txtLife: LIFE: 0\n", Commands.Look());
        Run("wait 1");
        Assert.Contains("GAME OVER", Commands.Look());
    }
}

/*
 * Runs the enemy wave and the player's spawning. Start collects castle positions, the enemy
 * spawners and the remaining-enemy icons, then starts the first spawns and counts tanks per group.
 * Each spawn uses up one icon, and the icon count also picks which entry of tanks to spawn.
 * UpdateTotalTank counts kills and declares a win when none remain.
 */
using DG.Tweening;
using Rooster;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelManager : SingletonGame<LevelManager>
{
    public List<TankEnemy> tanks;
    public List<Vector3> CastlePositions { get; set; }
    /// <summary>
    /// Pool keys for bonus pickups; SpawnBonus picks one at random.
    /// </summary>
    private string[] bonusStrs = new string[] { "[Bonus]Bomb", "[Bonus]Clock", "[Bonus]Gun", "[Bonus]Life", "[Bonus]ProtectCastle", "[Bonus]ProtectTank", "[Bonus]Ship", "[Bonus]Star"};
    public List<SpawnTank> SpawnTanks { get; set; }
    public List<GameObject> NumEnemies { get; set; }

    public int tankGroup1 { get; set; }
    public int tankGroup2 { get; set; }
    public int tankGroup3 { get; set; }
    public int tankGroup4 { get; set; }
    public int tankGroup5 { get; set; }
    public int totalScore { get; set; }
    private int totalTanks;

    void Start()
    {
        // Spawners are filtered by tag, so SpawnTank objects with another tag do not spawn
        // enemies.
        CastlePositions = GameObject.FindGameObjectsWithTag(Tags.BrickCastleParent).Select(d => d.transform.position).ToList();
        SpawnTanks = FindObjectsOfType<SpawnTank>().Where(d => d.tag == Tags.SpawnTank).ToList();
        NumEnemies = GameObject.FindGameObjectsWithTag(Tags.NumEnemy).ToList();
        // Reversed so that UpdateNumEnemy, which hides the last entry, removes icons in the
        // reverse of the order FindGameObjectsWithTag returned them.
        NumEnemies.Reverse();

        BeginSpawnTank();
        SpawnTankPlayer();

        // Per-group totals taken from the full configured list, before any tank is killed.
        tankGroup1 = tanks.Where(d => d.tankGroup == TankGroup.Group1).Count();
        tankGroup2 = tanks.Where(d => d.tankGroup == TankGroup.Group2).Count();
        tankGroup3 = tanks.Where(d => d.tankGroup == TankGroup.Group3).Count();
        tankGroup4 = tanks.Where(d => d.tankGroup == TankGroup.Group4).Count();
        tankGroup5 = tanks.Where(d => d.tankGroup == TankGroup.Group5).Count();
        // Counts down through UpdateTotalTank; reaching zero wins the level.
        totalTanks = tanks.Count;
    }

    private void BeginSpawnTank()
    {
        // begin spawn
        for (int i = 0; i < 3; i++)
        {
            // The first argument is the number of icons used so far, and it indexes tanks. With 20
            // icons the first spawn uses tanks[0]; after UpdateNumEnemy leaves 19, the next uses
            // tanks[1].
            SpawnTanks[i].ShowAppear(20 - NumEnemies.Count, i, (arr) => {
                PoolUtils.Spawn<TankEnemy>(tanks[arr[0]].transform, SpawnTanks[arr[1]].transform.position, Quaternion.identity);
            });
            UpdateNumEnemy();
        }

        // sau 1.5s xuất hiện tank đầu tiên
        DOTween.Sequence().AppendInterval(1.5f).AppendCallback(() => {
            // The integer overload excludes the maximum, so any valid spawner index can come out.
            int i = Random.Range(0, SpawnTanks.Count);
            SpawnTanks[i].ShowAppear(20 - NumEnemies.Count, i, (arr) => {
                PoolUtils.Spawn<TankEnemy>(tanks[arr[0]].transform, SpawnTanks[arr[1]].transform.position, Quaternion.identity);
            });
            UpdateNumEnemy();
        });
    }

    public void SpawnTankRandom()
    {
        SpawnTank(Random.Range(0, SpawnTanks.Count));
    }

    public void SpawnTank(int i)
    {
        // No icons left means the wave is fully spawned, so nothing happens.
        if (NumEnemies.Count() == 0)
        {
            return;
        }

        // The index is read when the call is made, not when the appear animation ends, so later
        // calls do not change which tank this one gets.
        SpawnTanks[i].ShowAppear(20 - NumEnemies.Count, i, (arr) => {
            PoolUtils.Spawn<TankEnemy>(tanks[arr[0]].transform, SpawnTanks[arr[1]].transform.position, Quaternion.identity);
        });
        UpdateNumEnemy();
    }

    public void SpawnTankPlayer()
    {
        // The player respawns only while lives are not exactly zero. The callback ignores the
        // index array it receives.
        if (!GameManager.Instance.IsEndLife())
        {
            GameManager.Instance.spawnTankPlayer.ShowAppear(0, 0, (index) => {
                var tankPlayer = Instantiate(GameManager.Instance.tankPlayerPref, GameManager.Instance.spawnTankPlayer.transform.position, Quaternion.identity);
                GameManager.TankPlayer = tankPlayer.GetComponent<TankPlayer>();
            });
        }
    }

    public void StopSpawnTank()
    {
        foreach(SpawnTank spawn in SpawnTanks)
        {
            // Cancels pending appear timers, so queued spawn callbacks never run. The appear
            // objects stay active.
            spawn.StopAllCoroutines();
        }
    }

    private void UpdateNumEnemy()
    {
        // Needs at least one icon. Hides the last one, then rebuilds the list from the icons still
        // active and reflows the grid.
        NumEnemies[NumEnemies.Count - 1].SetActive(false);
        NumEnemies = NumEnemies.Where(d => d.activeSelf).ToList();
        GameManager.Instance.gridEnemy.Reposition();
    }

    public void SpawnBonus()
    {
        Transform transLimitBegin = GameObject.FindGameObjectWithTag(Tags.LimitBegin).transform;
        Transform transLimitEnd = GameObject.FindGameObjectWithTag(Tags.LimitEnd).transform;

        // A random point inside the rectangle between the LimitBegin and LimitEnd markers.
        Vector3 posRandom = new Vector3(Random.Range(transLimitBegin.position.x, transLimitEnd.position.x), Random.Range(transLimitBegin.position.y, transLimitEnd.position.y));
        var bonus = PoolUtils.Spawn<Bonus>(bonusStrs[Random.Range(0, bonusStrs.Length)], posRandom, Quaternion.identity);
        bonus.Action();
    }

    public void UpdateTotalTank()
    {
        // Each call stands for one enemy removed; the win is announced 1 s after the count reaches
        // zero.
        totalTanks--;
        if(totalTanks <= 0)
        {
            DOTween.Sequence().AppendInterval(1f).AppendCallback(() => {
                GameManager.Instance.GameWin();
            });


        }
    }
}

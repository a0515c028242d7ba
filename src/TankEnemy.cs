/*
 * Drives an enemy tank that moves on its own, fires at random intervals, picks up bonuses and
 * takes damage, built on RayCastController's shared fields such as direction, tankSpeed, HP and
 * tierTank. Awake snapshots those fields and OnEnable restores them, so each reuse of the pooled
 * object starts from the same stats before CheckTierTank applies the tier's speed, bullet speed
 * and sprite prefix. The TankMove coroutine moves the tank each physics step while isMove and
 * isStopTank allow, and the OnUpdate callback calls Shoot once nextTime passes. Bonuses, ice zones
 * and hits then change the same fields: tiers go up through the tier methods, a ship absorbs one
 * hit, a shield blocks all damage, and UpdateHP swaps sprites and despawns the tank at zero HP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Rooster;
using UnityEngine;

public class TankEnemy : RayCastController
{
    [Header("Tank Id và máu của tank")]
    public TankGroup tankGroup;
    public string tankId;

    //Cấu hình cho anim (đổi sprite)
    public List<PrefixAnimTierTank> prefixTierList;

    [Header("Cấu hình tank bonus")]
    //Prefix cho tank cấp 2,3,4
    [Header("-------------------------------------------------------------------------")]
    public string prefixTierSecond;
    public string prefixTierThird;
    public string prefixTierFour;

    //Cấu hình tốc độ bắn đạn theo từng cấp
    [Header("Cấu hình tốc độ đạn tank bonus")]
    public float BulletSpeedTierSecond = 4;
    public float BulletSpeedTierThird = 5;
    public float BulletSpeedTierFour = 5;

    //Cấu hình tốc độ di chuyển theo từng cấp
    [Header("Cấu hình tốc độ di chuyển tank bonus")]
    public float TankSpeedTierSecond = 3;
    public float TankSpeedTierThird = 4;
    public float TankSpeedTierFour = 4;

    /// <summary>
    /// Cleared for 0.2 s after a blocked move so the tank turns before driving on; TankMove checks
    /// it together with isStopTank.
    /// </summary>
    bool isMove = true;

    [Header("Cấu hình tank enemy")]
    public bool hasBonus;
    public float fireRate;
    public Transform gunTip;

    /// <summary>
    /// Time.time after which OnUpdate may call Shoot again.
    /// </summary>
    private float nextTime;
    private bool isFire;

    /// <summary>
    /// Gun tip offsets per facing, set by CheckDirectionTank so bullets spawn 0.15 units from the
    /// tank's centre on the side it faces.
    /// </summary>
    Vector3 gunUp = new Vector3(0, 0.15f);
    Vector3 gunDown = new Vector3(0, -0.15f);
    Vector3 gunLeft = new Vector3(-0.15f, 0);
    Vector3 gunRight = new Vector3(0.15f, 0);


    private GameObject bullet;
    /// <summary>
    /// Bullets from the last volley; Shoot fires again only when none of them is still active.
    /// </summary>
    private List<BulletEnemy> bulletEnemies = new List<BulletEnemy>();

    /// <summary>
    /// Values captured in Awake and written back in OnEnable, so a tank reused from the pool drops
    /// the upgrades and damage of its previous life.
    /// </summary>
    TierTank tierTankPool;
    int HPPool;
    float bulletSpeedPool;
    float tankSpeedPool;
    int powerPool;
    string prefixAnimPool;
    // The tier's speed without ice; ice entry and exit compute speed from it.
    float currentTankSpeed;

    bool isStopTank;

    /// <summary>
    /// Timer that ends a temporary stop; StopTank kills it before starting another.
    /// </summary>
    Sequence seqStop;

    Transform protectTank;
    Transform ship;

    void OnEnable()
    {
        this.direction = 3;
        isFire = true;
        tierTank = tierTankPool;
        HP = HPPool;
        bulletSpeed = bulletSpeedPool;
        tankSpeed = tankSpeedPool;
        currentTankSpeed = tankSpeedPool;
        power = powerPool;
        prefixAnim = prefixAnimPool;
        // Normal mask; ShowShip swaps it for 1792 and HideShip restores this value.
        collisionMask = 1808;

        // Shield and ship objects stay parented to the tank between reuses, so they are hidden
        // here rather than spawned again.
        if (protectTank != null) protectTank.gameObject.SetActive(false);
        if (ship != null) ship.gameObject.SetActive(false);

        CheckTierTank();

        // When movement is blocked, a new direction 0 to 3 is drawn at random (it may equal the
        // current one), the sprite and gun tip follow it, and movement resumes 0.2 s later; a
        // stopped tank ignores these hits.
        this.OnHitCollisionMask = () =>
        {
            if (!this.isStopTank)
            {
                isMove = false;
                direction = UnityEngine.Random.Range(0, 4);
                CheckDirectionTank();

                //Tiếp tục di chuyển sau 0.2 giây
                DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() => { isMove = true; });
            }
        };

        this.OnUpdate = () =>
        {
            //Tự bắn khi chạm time
            if (Time.time > nextTime)
            {
                if (isFire)
                {
                    // The next shot falls between fireRate and fireRate + 2 seconds from now, e.g.
                    // fireRate 2 gives 2 to 4 s; while isFire is false the time check keeps
                    // passing but nothing fires.
                    nextTime = Time.time + UnityEngine.Random.Range(fireRate, fireRate + 2);
                    Shoot();
                }
            }
        };

        StartCoroutine("TankMove");
    }

    IEnumerator TankMove()
    {
        while (true)
        {
            yield return new WaitForFixedUpdate();

            // Directions: 0 left, 1 right, 2 up, 3 down, matching CheckDirectionTank; the same
            // value is passed to BulletEnemy.Move.
            if (isMove && !isStopTank)
            {
                //Di chuyển
                if (direction == 3)
                {
                    trans.Translate(Vector2.down * this.tankSpeed * Time.deltaTime);
                }
                else if (direction == 0)
                {
                    trans.Translate(Vector2.left * this.tankSpeed * Time.deltaTime);
                }
                else if (direction == 1)
                {
                    trans.Translate(Vector2.right * this.tankSpeed * Time.deltaTime);
                }
                else if (direction == 2)
                {
                    trans.Translate(Vector2.up * this.tankSpeed * Time.deltaTime);
                }
            }
        }
    }

    public override void Awake()
    {
        base.Awake();

        // Runs before the first OnEnable, so the pool fields hold the prefab's starting stats.
        tierTankPool = this.tierTank;
        HPPool = this.HP;
        bulletSpeedPool = this.bulletSpeed;
        tankSpeedPool = this.tankSpeed;
        powerPool = this.power;
        prefixAnimPool = this.prefixAnim;
    }

    public override void Start()
    {
        base.Start();
    }

    void CheckDirectionTank()
    {
        // Plays prefixAnim plus a facing suffix, so each prefix needs _down, _up, _left and _right
        // clips; called after any change to direction or prefixAnim.
        if (direction == 3)
        {
            anim.Play(prefixAnim + "_down");
            gunTip.localPosition = gunDown;
        }
        else if (direction == 2)
        {
            anim.Play(prefixAnim + "_up");
            gunTip.localPosition = gunUp;
        }
        else if (direction == 0)
        {
            anim.Play(prefixAnim + "_left");
            gunTip.localPosition = gunLeft;
        }
        else if (direction == 1)
        {
            anim.Play(prefixAnim + "_right");
            gunTip.localPosition = gunRight;
        }
    }

    //Kiểm tra cấp độ tank
    void CheckTierTank()
    {
        // Default keeps the stats restored from the pool fields; the other tiers overwrite them
        // with the inspector's per-tier values.
        if (this.tierTank == TierTank.Default)
        {
        }
        else if (this.tierTank == TierTank.SecondTier)
        {
            SecondTier();
        }
        else if (this.tierTank == TierTank.ThirdTier)
        {
            ThirdTier();
        }
        else if (this.tierTank == TierTank.FourTier)
        {
            FourTier();
        }

        CheckDirectionTank();
    }

    void SecondTier()
    {
        this.tierTank = TierTank.SecondTier;
        this.bulletSpeed = BulletSpeedTierSecond;
        this.prefixAnim = prefixTierSecond;
        this.tankSpeed = TankSpeedTierSecond;
        // currentTankSpeed keeps the tier speed so the ice handlers can add to it and restore it.
        this.currentTankSpeed = this.tankSpeed;
    }

    void ThirdTier()
    {
        this.tierTank = TierTank.ThirdTier;
        this.bulletSpeed = BulletSpeedTierThird;
        this.prefixAnim = prefixTierThird;
        this.tankSpeed = TankSpeedTierThird;
        this.currentTankSpeed = this.tankSpeed;
    }

    void FourTier()
    {
        this.tierTank = TierTank.FourTier;
        this.bulletSpeed = BulletSpeedTierFour;
        this.prefixAnim = prefixTierFour;
        this.tankSpeed = TankSpeedTierFour;
        this.currentTankSpeed = this.tankSpeed;
    }

    public override void UpgradeTierTank()
    {
        // Steps up one tier; a FourTier tank stays there but still refreshes its sprite.
        if (this.tierTank == TierTank.Default)
        {
            SecondTier();
        }
        else if (this.tierTank == TierTank.SecondTier)
        {
            ThirdTier();
        }
        else if (this.tierTank == TierTank.ThirdTier)
        {
            FourTier();
        }

        CheckDirectionTank();
    }

    public override void EatBonus(Bonus bonus)
    {
        switch (bonus.bonusType)
        {
            // Life has no effect on an enemy; every bonus type, handled or not, still plays the
            // pickup sound.
            case BonusType.Life:
                break;
            case BonusType.Bomb:
                BonusBomb();
                break;
            case BonusType.Clock:
                BonusClock();
                break;
            case BonusType.Gun:
                BonusGun();
                break;
            case BonusType.ProtectCastle:
                BonusProtectCastle();
                break;
            case BonusType.ProtectTank:
                BonusProtectTank();
                break;
            case BonusType.Ship:
                BonusShip();
                break;
            case BonusType.Star:
                BonusStar();
                break;
            default:
                break;
        }
        SoundManager.Instance.PlaySound("eat_bonus");
    }

    /// <summary>
    /// Tấn công
    /// </summary>
    public void Shoot()
    {
        // Counts only bullets still active, as despawned ones stay in the list until it is cleared
        // below.
        int amountBullet = bulletEnemies.Where(d => d.gameObject.activeSelf).Count();
        if (amountBullet == 0)
        {
            bulletEnemies.Clear();
            if (tierTank == TierTank.FourTier)
            {
                //Bắn 2 đạn: Nhưng viên này cách nhau 0.15s
                for (int i = 0; i < 2; i++)
                {
                    // Delays are 0 and 0.15 s; each callback reads direction, bulletSpeed and
                    // gunTip when it runs, so the second bullet follows a turn made in between.
                    DOTween.Sequence().AppendInterval(0.15f * i).AppendCallback(() =>
                    {
                        BulletEnemy bullet = PoolUtils.Spawn<BulletEnemy>("BulletEnemy", gunTip.position,
                            Quaternion.identity);
                        bullet.Move(this.direction, this.bulletSpeed, tierTank, this);
                        bulletEnemies.Add(bullet);
                    });
                }
            }
            else
            {
                BulletEnemy bullet = PoolUtils.Spawn<BulletEnemy>("BulletEnemy", gunTip.position,
                    Quaternion.identity);
                bullet.Move(this.direction, this.bulletSpeed, tierTank, this);
                bulletEnemies.Add(bullet);
            }
        }
    }

    public override void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag(Tags.Bonus))
        {
            Bonus bonus = col.GetComponent<Bonus>();
            EatBonus(bonus);
            // The bonus is despawned only after EatBonus has read its bonusType.
            PoolUtils.Despawn(bonus.transform);
        }
        else if (col.CompareTag(Tags.Ice))
        {
            //Tăng tốc mỗi khi vào khu vực băng
            this.tankSpeed = this.currentTankSpeed + Constants.BonusIceSpeed;
        }
    }

    public override void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag(Tags.Ice))
        {
            // Entering ice sets speed to currentTankSpeed + Constants.BonusIceSpeed rather than
            // adding to tankSpeed, so repeated entries never stack, and exiting returns exactly to
            // the tier speed.
            this.tankSpeed = this.currentTankSpeed;
        }
    }

    /// <summary>
    /// Jumps straight to FourTier from any tier.
    /// </summary>
    void BonusGun()
    {
        //Cấp độ 4
        FourTier();
    }

    void BonusStar()
    {
        UpgradeTierTank();
    }

    void BonusBomb()
    {
        // Bomb and clock effects are applied through the player object; nothing happens when there
        // is none.
        if (GameManager.TankPlayer != null)
            GameManager.TankPlayer.EnemyEatBomb();
    }

    void BonusClock()
    {
        if (GameManager.TankPlayer != null)
            GameManager.TankPlayer.EnemyEatClock();
    }

    /// <summary>
    /// Bảo vệ thành
    /// </summary>
    void BonusProtectCastle()
    {
        //Phá đi cái cũ
        var listCastleBrick = GameObject.FindGameObjectsWithTag(Tags.BrickCastleParent);
        if (listCastleBrick.Length > 0)
        {
            foreach (var item in listCastleBrick)
            {
                Destroy(item);
            }
        }

        // Also destroys the stone castle objects the player returns, skipping null entries.
        var listStoneCastle = GameManager.TankPlayer.GetStoneCastle();
        foreach (var item in listStoneCastle)
        {
            if (item != null)
            {
                Destroy(item);
            }
        }
    }

    void BonusProtectTank()
    {
        //Che chắn
        ShowProtectTank();
    }

    void BonusShip()
    {
        //Phản đạn
        ShowShip();
    }

    public void ShowShip()
    {
        if (ship == null)
        {
            // Spawned once and kept as a child at the tank's origin; later calls only reactivate
            // it.
            ship = PoolUtils.Spawn("Ship", Vector3.zero, Quaternion.identity);
            ship.parent = this.trans;
            ship.localPosition = Vector3.zero;
        }
        else
        {
            ship.gameObject.SetActive(true);
        }

        //Đạn của tank enemy nó đâm vào được
        collisionMask = 1792;
    }

    void HideShip()
    {
        // Does nothing without a ship, so the mask is restored only when one was spawned.
        if (ship != null)
        {
            //Cho đạn khác nó vào được
            collisionMask = 1808;
            ship.gameObject.SetActive(false);
        }
    }

    public bool IsShowShip()
    {
        if (ship == null) return false;
        return ship.gameObject.activeSelf;
    }

    public void UpdateHP(int power)
    {
        //Kiểm tra có vô địch hay k
        if (IsProtectTank())
        {
            return;
        }

        // Checked before damage is applied, so a bonus tank at 4 HP drops a bonus on the first hit
        // that gets past the shield, even one the ship absorbs.
        if (this.HP == 4 && this.hasBonus)
        {
            LevelManager.Instance.SpawnBonus();
        }

        // An active ship absorbs the whole hit and is hidden; HP is unchanged.
        if (IsShowShip())
        {
            HideShip();
        }
        else
        {
            this.HP -= power;
        }

        //Thay đổi tank hiện tại
        PrefixAnimTierTank prefixModel = prefixTierList[GetIndexTierTank()];
        // The sprite prefix comes from prefixTierList at the tier's index; e.g. a ThirdTier tank
        // dropping from 4 to 3 HP uses prefixTierList[2].prefixHP3, and an empty prefix keeps the
        // current one.
        if (this.HP == 3)
        {
            if (!string.IsNullOrEmpty(prefixModel.prefixHP3))
            {
                prefixAnim = prefixModel.prefixHP3;
            }
        }
        else if (this.HP == 2)
        {
            if (!string.IsNullOrEmpty(prefixModel.prefixHP2))
            {
                prefixAnim = prefixModel.prefixHP2;
            }
        }
        else if (this.HP == 1)
        {
            if (!string.IsNullOrEmpty(prefixModel.prefixHP1))
            {
                prefixAnim = prefixModel.prefixHP1;
            }
        }

        SoundManager.Instance.PlaySound("buzz_steel");

        CheckDirectionTank();

        // At zero or below, LevelManager updates the tank count and spawns a replacement, the tank
        // is despawned, and one of six explosion prefabs (Explosion1 to Explosion6) appears at its
        // position.
        if (this.HP <= 0)
        {
            LevelManager.Instance.UpdateTotalTank();
            CameraManager.Instance.ShakeCamera(0.1f);
            LevelManager.Instance.SpawnTankRandom();
            PoolUtils.Despawn(trans);
            PoolUtils.Spawn("Explosion" + UnityEngine.Random.Range(1, 7), trans.position,
                Quaternion.identity);
            //Play nổ tank
            SoundManager.ins.PlaySound("buzz_enemy");
        }
    }

    /// <summary>
    /// Index into prefixTierList from Default 0 to FourTier 3, so a FourTier tank can take damage
    /// only if the list has four entries.
    /// </summary>
    int GetIndexTierTank()
    {
        if (this.tierTank == TierTank.Default) return 0;
        if (this.tierTank == TierTank.SecondTier) return 1;
        if (this.tierTank == TierTank.ThirdTier) return 2;
        if (this.tierTank == TierTank.FourTier) return 3;
        return 0;
    }

    public void StopTank()
    {
        this.StopTank(false);
    }

    /// <summary>
    /// Freezes movement, firing and animation; without stopForever, movement and firing resume
    /// after Constants.TimeClock, and a new call restarts that timer.
    /// </summary>
    public void StopTank(bool stopForever)
    {
        isStopTank = true;
        isFire = false;

        anim.Stop();

        //Kill trước nếu có
        if (seqStop != null && seqStop.IsPlaying()) seqStop.Kill();

        if (!stopForever)
        {
            //Tiếp tục nhích lại
            seqStop = DOTween.Sequence();
            seqStop.AppendInterval(Constants.TimeClock).AppendCallback(() =>
            {
                isStopTank = false;
                isFire = true;
            });
        }
    }

    public void ShowProtectTank()
    {
        if (protectTank == null)
        {
            protectTank = PoolUtils.Spawn("ProtectTank", Vector3.zero, Quaternion.identity);
            protectTank.parent = this.trans;
            protectTank.localPosition = Vector3.zero;
        }
        else
        {
            protectTank.gameObject.SetActive(true);
        }

        // Restarting the coroutine by name makes a repeated pickup reset the shield timer instead
        // of letting the older one hide it early.
        StopCoroutine("TimeProtectTank");
        StartCoroutine("TimeProtectTank");
    }

    IEnumerator TimeProtectTank()
    {
        //Ẩn sau 10 giây
        yield return new WaitForSeconds(Constants.TimeProtectTank);
        HideProtectTank();
    }

    public void HideProtectTank()
    {
        if (protectTank != null)
        {
            protectTank.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// UpdateHP ignores all damage while this returns true.
    /// </summary>
    public bool IsProtectTank()
    {
        if (protectTank == null) return false;
        return protectTank.gameObject.activeSelf;
    }
}

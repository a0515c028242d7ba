/*
 * Player tank on a raycast-movement base class. Start hooks the on-screen D-pad, restores the
 * saved tier from GameSharePref and installs the base-class callbacks: moving when the path is
 * clear and firing while the fire input is held. Touching a Bonus trigger dispatches to one of the
 * bonus effects and adds its score. The isTankClock flag freezes input while an enemy clock runs.
 * Destruction resets the saved tier, removes the D-pad listeners and asks LevelManager for a
 * replacement tank.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class TankPlayer : RayCastController
{
	private ETCDPad DPad;
	/// <summary>
	/// Set by the base-class hit and no-hit callbacks; movement happens only in the no-hit
	/// callback.
	/// </summary>
	private bool isMove;
	/// <summary>
	/// True between the D-pad move start and move end events, so the tank drives only while the pad
	/// is held.
	/// </summary>
	private bool pressDPad;

	[Header ("Cấu hình tank player")]
	public float fireRate;
	/// <summary>
	/// Bullets spawn at this transform's position. Its local position is swapped between the four
	/// gun offsets whenever the tank turns.
	/// </summary>
	public Transform gunTip;

	[Header ("Cấu hình tốc độ đạn tank player")]
	[Header ("--------------------------------------------------------------------")]
	public float BulletSpeedTierSecond = 3f;
	public float BulletSpeedTierThird = 4f;
	public float BulletSpeedTierFour = 5f;

	[Header ("Cấu hình tốc độ di chuyển tank player")]
	public float TankSpeedTierSecond = 1.2f;
	public float TankSpeedTierThird = 1.5f;
	public float TankSpeedTierFour = 1.7f;

	[Header ("Danh sách tier tank")]
	public string tierSecondPrefix;
	public string tierThirdPrefix;
	public string tierFourPrefix;

	private float nextTime;
	private bool isFire;
	private GameObject bullet;

	/// <summary>
	/// Each offset puts the muzzle 0.15 units from the tank centre in the facing direction.
	/// </summary>
	private Vector3 gunUp = new Vector3 (0, 0.15f);
	private Vector3 gunDown = new Vector3 (0, -0.15f);
	private Vector3 gunLeft = new Vector3 (-0.15f, 0);
	private Vector3 gunRight = new Vector3 (0.15f, 0);

	private List<GameObject> stoneCastleList = new List<GameObject> ();//lưu giữ list stone nếu bị bắn
	/// <summary>
	/// Runs on GameManager instead of this tank, and is kept so a second pickup can cancel the
	/// first timer.
	/// </summary>
	private Coroutine protectCastle;
	/// <summary>
	/// Bullets of the last volley. Shoot fires again only once none of them is active.
	/// </summary>
	private List<BulletPlayer> bulletPlayers = new List<BulletPlayer> ();

	public ParticleSystem zzz;
	/// <summary>
	/// Set by an enemy clock pickup and by StopTankPlayer. While set, turning, starting to move,
	/// firing and translation are all blocked.
	/// </summary>
	private bool isTankClock;//có chạy clock

	public override void Start ()
	{		
		base.Start ();

		// Direction codes used throughout: 0 left, 1 right, 2 up, 3 down. The tank starts facing
		// up.
		direction = 2;
		tierTank = TierTank.Default;
		// The default tier's speed; each tier method sets it again, and ice entry and exit compute
		// speed from this value.
		currentTankSpeed = tankSpeed;
		anim.Stop ();

		DPad = FindObjectOfType<ETCDPad> ();
		DPad.OnPressLeft.AddListener (OnMoveLeft);
		DPad.OnPressRight.AddListener (OnMoveRight);
		DPad.OnPressUp.AddListener (OnMoveUp);
		DPad.OnPressDown.AddListener (OnMoveDown);

		DPad.onMoveEnd.AddListener (OnMoveEnd);
		DPad.onMoveStart.AddListener (OnMoveStart);

		// A saved tier of 0 (never saved) or 1 matches no branch, so the default tier stays.
		if (GameSharePref.GetTier () == 2) {
			SecondTier ();
		} else if (GameSharePref.GetTier () == 3) {
			ThirdTier ();
		} else if (GameSharePref.GetTier () == 4) {
			FourTier ();
		}
		// Plays after the tier is restored, so the animation prefix is the restored tier's.
		anim.Play (prefixAnim + "_up");

		OnHitCollisionMask = () => {
			isMove = false;
		};

		OnNotHitCollisionMask = () => {
			isMove = true;
			// Moves tankSpeed times frame time; at 1.2 units per second and 60 frames per second
			// that is 0.02 units per frame. Ice raises tankSpeed through the trigger handlers.
			if ((isMove && pressDPad && !isTankClock)) {
				if (direction == 0) {
					trans.Translate (Vector2.left * tankSpeed * Time.deltaTime);
				} else if (direction == 1) {
					trans.Translate (Vector2.right * tankSpeed * Time.deltaTime);
				} else if (direction == 2) {
					trans.Translate (Vector2.up * tankSpeed * Time.deltaTime);
				} else if (direction == 3) {
					trans.Translate (Vector2.down * tankSpeed * Time.deltaTime);
				}
			}
		};
		OnUpdate = () => {
			// Holding fire gives at most one Shoot call per fireRate seconds; Shoot also refuses
			// while a bullet from the previous volley is still active.
			if (Time.time > nextTime && isFire) {
				nextTime = Time.time + fireRate;
				Shoot ();
			}
		};
	}

	private void OnMoveDown ()
	{
		if (isTankClock) {
			return;
		}
		anim.Play (prefixAnim + "_down");
		direction = 3;
		gunTip.localPosition = gunDown;
		GameController.Instance.ActiveDown ();
	}

	private void OnMoveUp ()
	{
		if (isTankClock) {
			return;
		}
		anim.Play (prefixAnim + "_up");
		direction = 2;
		gunTip.localPosition = gunUp;
		GameController.Instance.ActiveUp ();
	}

	private void OnMoveRight ()
	{
		if (isTankClock) {
			return;
		}
		anim.Play (prefixAnim + "_right");
		direction = 1;
		gunTip.localPosition = gunRight;
		GameController.Instance.ActiveRight ();
	}

	private void OnMoveLeft ()
	{		
		if (isTankClock) {
			return;
		}
		anim.Play (prefixAnim + "_left");
		direction = 0;
		gunTip.localPosition = gunLeft;
		GameController.Instance.ActiveLeft ();
	}

	private void OnMoveStart ()
	{
		if (isTankClock) {
			return;
		}
		pressDPad = true;
	}

	private void OnMoveEnd ()
	{		
		// Cleared even while frozen, so a pad let go during the freeze does not drive afterwards.
		pressDPad = false;
		if (isTankClock) {
			return;
		}
		// Stops the track animation so an idle tank does not look like it is driving.
		anim.Stop ();
		GameController.Instance.ActiveRelease ();
	}

	public void OnFire ()
	{
		if (isTankClock) {
			return;
		}
		isFire = true;
	}

	public void OnFireUp ()
	{
		// Not blocked by the freeze, so releasing fire always stops auto-fire.
		isFire = false;
	}

	public void Shoot ()
	{
		// Pooled bullets are deactivated rather than destroyed, so the check looks at activeSelf.
		// The list is cleared before the new volley is recorded.
		if (bulletPlayers.Where (d => d.gameObject.activeSelf).Count () == 0) {
			bulletPlayers.Clear ();
			Rooster.SoundManager.Instance.PlaySound ("shoot");

			// Third and fourth tiers fire two bullets, at 0 s and 0.1 s. The callback reads
			// direction and gunTip when it runs, so a turn within that 0.1 s also turns the second
			// bullet.
			if (tierTank == TierTank.ThirdTier || tierTank == TierTank.FourTier) {
				for (int i = 0; i < 2; i++) {
					Sequence s = DOTween.Sequence ();
					s.AppendInterval (0.1f * i);
					s.AppendCallback (() => {
						BulletPlayer bullet = Rooster.PoolUtils.Spawn<BulletPlayer> ("BulletPlayer", gunTip.position, Quaternion.identity);
						bullet.Move (direction, bulletSpeed, tierTank);
						bulletPlayers.Add (bullet);
					});
				}
			} else {
				BulletPlayer bullet = Rooster.PoolUtils.Spawn<BulletPlayer> ("BulletPlayer", gunTip.position, Quaternion.identity);
				bullet.Move (direction, bulletSpeed, tierTank);
				bulletPlayers.Add (bullet);
			}
		}
	}

	/// <summary>
	/// Raises the tier one step; the fourth tier has no branch and stays as it is.
	/// </summary>
	public override void UpgradeTierTank ()
	{
		if (tierTank == TierTank.Default) {
			SecondTier ();
		} else if (tierTank == TierTank.SecondTier) {
			ThirdTier ();
		} else if (tierTank == TierTank.ThirdTier) {
			FourTier ();
		}
	}

	public override void EatBonus (Bonus bonus)
	{
		switch (bonus.bonusType) {
		case BonusType.Life:
			BonusLife ();
			break;
		case BonusType.Bomb:
			BonusBomb ();
			break;
		case BonusType.Clock:
			BonusClock ();
			break;
		case BonusType.Gun:
			BonusGun ();
			break;
		case BonusType.ProtectCastle:
			BonusProtectCastle ();
			break;
		case BonusType.ProtectTank:
			BonusProtectTank ();
			break;
		case BonusType.Ship:
			BonusShip ();
			break;
		case BonusType.Star:
			BonusStar ();
			break;
		}
		// Runs after every bonus type: the score is added and shown as floating text at the bonus.
		LevelManager.Instance.totalScore += bonus.score;
		HudText.Show (bonus.transform, bonus.score);
	}

	/// <summary>
	/// Each tier method sets bullet speed, move speed and animation prefix together, resets
	/// currentTankSpeed as the ice baseline, and saves the tier so the next tank starts with it.
	/// </summary>
	private void SecondTier ()
	{		
		tierTank = TierTank.SecondTier;
		bulletSpeed = BulletSpeedTierSecond;
		prefixAnim = tierSecondPrefix;
		tankSpeed = TankSpeedTierSecond;
		currentTankSpeed = tankSpeed;
		GameSharePref.SetTier (2);
	}

	private void ThirdTier ()
	{		
		tierTank = TierTank.ThirdTier;
		bulletSpeed = BulletSpeedTierThird;
		prefixAnim = tierThirdPrefix;
		tankSpeed = TankSpeedTierThird;
		currentTankSpeed = tankSpeed;
		GameSharePref.SetTier (3);
	}

	private void FourTier ()
	{		
		tierTank = TierTank.FourTier;
		bulletSpeed = BulletSpeedTierFour;
		prefixAnim = tierFourPrefix;
		tankSpeed = TankSpeedTierFour;
		currentTankSpeed = tankSpeed;
		GameSharePref.SetTier (4);
	}

	public override void OnTriggerEnter2D (Collider2D col)
	{
		if (col.CompareTag (Tags.Bonus)) {
			Bonus bonus = col.GetComponent<Bonus> ();
			EatBonus (bonus);
			// Despawned after EatBonus, which still reads its type, score and transform.
			Rooster.PoolUtils.Despawn (bonus.transform);
		} else if (col.CompareTag (Tags.Ice)) {			
			// The ice bonus is added to the stored tier speed, not to the current speed. At 1.2
			// this gives 1.9 on ice, and leaving ice returns to 1.2, so repeated ice triggers do
			// not stack.
			tankSpeed = currentTankSpeed + Constants.BonusIceSpeed;
		}
	}

	public override void OnTriggerExit2D (Collider2D col)
	{
		if (col.CompareTag (Tags.Ice)) {			
			tankSpeed = currentTankSpeed;
		}
	}

	#region Bonus

	private void BonusLife ()
	{		
		GameManager.Instance.UpdateLife (1);
	}

	private void BonusGun ()
	{
		Rooster.SoundManager.Instance.PlaySound ("eat_bonus");
		FourTier ();
	}

	private void BonusStar ()
	{
		Rooster.SoundManager.Instance.PlaySound ("eat_bonus");
		UpgradeTierTank ();
	}

	private void BonusBomb ()
	{
		// Despawns every enemy tank and counts each one with UpdateTotalTank. Each gets a random
		// explosion from Explosion1 to Explosion6, since the integer Random.Range excludes its
		// upper bound. Then all enemy bullets are cleared, three tanks are spawned at spawn
		// indices 0 to 2, and one more spawns at a random point 1.5 s later.
		CameraManager.Instance.ShakeCamera (0.1f);
		TankEnemy[] tanks = FindObjectsOfType<TankEnemy> ();
		if (tanks.Length > 0) {
			foreach (TankEnemy tank in tanks) {
				Rooster.SoundManager.ins.PlaySound("buzz_enemy");
				LevelManager.Instance.UpdateTotalTank ();
				Rooster.PoolUtils.Despawn (tank.trans);
				Rooster.PoolUtils.Spawn ("Explosion" + Random.Range (1, 7), tank.trans.position, Quaternion.identity);
			}
		}

		//tiêu diệt hết đạn
		BulletEnemy[] bulletEnemys = FindObjectsOfType<BulletEnemy> ();
		if (bulletEnemys.Length > 0) {
			foreach (BulletEnemy bullet in bulletEnemys) {				
				Rooster.PoolUtils.Despawn (bullet.trans);
			}
		}

		for (int i = 0; i < 3; i++) {
			LevelManager.Instance.SpawnTank (i);
		}
		Sequence s = DOTween.Sequence ();
		s.AppendInterval (1.5f);
		s.AppendCallback (() => {
			LevelManager.Instance.SpawnTankRandom ();
		});
	}

	private void BonusClock ()
	{		
		Rooster.SoundManager.Instance.PlaySound ("clock");
		// Freezes every enemy tank present at this moment; tanks spawned later are not affected.
		TankEnemy[] tanks = FindObjectsOfType<TankEnemy> ();
		if (tanks.Length > 0) {
			foreach (TankEnemy tank in tanks) {
				tank.StopTank ();
			}
		}
	}

	private void BonusProtectCastle ()
	{
		Rooster.SoundManager.Instance.PlaySound ("shovel");
		// Removes the brick castle walls and puts stone walls at each castle position. After
		// Constants.TimeProtectCastle seconds the stones are destroyed and brick walls are
		// rebuilt.
		GameObject[] brickCastles = GameObject.FindGameObjectsWithTag (Tags.BrickCastleParent);
		if (brickCastles.Length > 0) {
			foreach (GameObject brick in brickCastles) {
				Destroy (brick);
			}
		}
		foreach (Vector3 position in LevelManager.Instance.CastlePositions) {
			GameObject go = Instantiate (GameManager.Instance.stonePref, position, Quaternion.identity);
			stoneCastleList.Add (go);
		}
		// GameManager runs the timer, so the castle is rebuilt even if this tank is destroyed first.
		if (protectCastle != null) {
			GameManager.Instance.StopCoroutine (protectCastle);
		}
		// A second pickup cancels the first timer, so the countdown restarts from the full
		// duration. Stones from both pickups stay in the list and are removed together when it
		// ends.
		protectCastle = GameManager.Instance.StartCoroutine (TimeProtectCastle ());
	}

	IEnumerator TimeProtectCastle ()
	{
		yield return new WaitForSeconds (Constants.TimeProtectCastle);
		foreach (GameObject item in stoneCastleList) {
			// Stones already destroyed compare equal to null in Unity and are skipped.
			if (item != null) {
				Destroy (item);
			}
		}
		stoneCastleList.Clear ();
		foreach (Vector3 position in LevelManager.Instance.CastlePositions) {
			Instantiate (GameManager.Instance.brickcastlePref, position, Quaternion.identity);
		}
	}

	public List<GameObject> GetStoneCastle ()
	{
		// Returns the live list itself, so callers see stones added and cleared later.
		return stoneCastleList;
	}

	private void BonusProtectTank ()
	{		
		Rooster.SoundManager.Instance.PlaySound ("eat_bonus");
		ShowProtectTank ();
	}

	private void BonusShip ()
	{
		Rooster.SoundManager.Instance.PlaySound ("eat_bonus");
		ShowShip ();
	}

	#endregion

	#region Ship
	private Transform ship;

	public void ShowShip ()
	{
		// The ship is spawned once and parented to the tank at its centre. Later pickups only
		// reactivate it.
		if (ship == null) {
			ship = Rooster.PoolUtils.Spawn ("Ship", Vector3.zero, Quaternion.identity);
			ship.parent = trans;
			ship.localPosition = Vector3.zero;				
		} else {
			ship.gameObject.SetActive (true);
		}
		// ShowShip and HideShip switch the collision mask between these two values, so the ship
		// changes which layers block movement.
		collisionMask = 1792;
	}

	private void HideShip ()
	{
		if (ship != null) {
			collisionMask = 1808;
			ship.gameObject.SetActive (false);
		}
	}

	public bool IsShowShip ()
	{
		if (ship == null) {
			return false;
		}		
		return ship.gameObject.activeSelf;
	}

	#endregion

	/// <summary>
	/// Clears every player bullet, then destroys the tank directly. Because UpdateHP is bypassed,
	/// neither the shield nor the ship can prevent this.
	/// </summary>
	public void EnemyEatBomb(){
		BulletPlayer[] bullets = FindObjectsOfType<BulletPlayer> ();
		if (bullets.Length > 0) {
			foreach (BulletPlayer bullet in bullets) {
				Rooster.PoolUtils.Despawn (bullet.trans);
			}
		}
		DestroyTank ();
	}

	//Khi Enemy ăn clock
	public void EnemyEatClock ()
	{
		// Freezes the player for Constants.TimeClock seconds and shows a countdown. Restarting the
		// coroutine by name resets the count if another clock is picked up during a freeze.
		isTankClock = true;
		anim.Stop ();
		timeStop = Constants.TimeClock;
		zzz.gameObject.SetActive (true);
		zzz.Play ();		
		GameManager.Instance.txtSlient.gameObject.SetActive (true);
		GameManager.Instance.txtSlient.text = StringUtils.ConvertSecondToTimer ((int)timeStop) + "S";
		// Stopping by string works only because the coroutine is also started by its string name.
		StopCoroutine ("EnemyTimeClock");
		StartCoroutine ("EnemyTimeClock");
	}

	IEnumerator EnemyTimeClock ()
	{
		while (true) {
			yield return new WaitForSeconds (1);			
			// timeStop stays whole-numbered, so the exact comparison with 0 holds: from 8 it
			// reaches 0 after eight one-second ticks, then the freeze ends and the counter is
			// reset.
			timeStop--;
			GameManager.Instance.txtSlient.text = StringUtils.ConvertSecondToTimer ((int)timeStop) + "S";
			if (timeStop == 0) {
				isTankClock = false;
				timeStop = Constants.TimeClock;
				GameManager.Instance.txtSlient.gameObject.SetActive (false);
				zzz.Stop ();
				zzz.gameObject.SetActive (false);
				StopCoroutine ("EnemyTimeClock");
			}
		}
	}

	//stop when enemy eat gun
	public void StopTankPlayer ()
	{
		// Also removes every D-pad listener and drops the pad. Input therefore stays cut off for
		// this tank even after isTankClock is cleared.
		isTankClock = true;

		DPad.OnPressLeft.RemoveAllListeners ();
		DPad.OnPressRight.RemoveAllListeners ();
		DPad.OnPressUp.RemoveAllListeners ();
		DPad.OnPressDown.RemoveAllListeners ();

		DPad.onMoveEnd.RemoveAllListeners ();
		DPad.onMoveStart.RemoveAllListeners ();

		DPad = null;

		anim.Stop ();
	}

	private Transform protectTank;

	public void ShowProtectTank ()
	{
		if (protectTank == null) {
			protectTank = Rooster.PoolUtils.Spawn ("ProtectTank", Vector3.zero, Quaternion.identity);
			protectTank.parent = trans;
			protectTank.localPosition = Vector3.zero;
		} else {
			protectTank.gameObject.SetActive (true);
		}
		// Restarting by name gives each pickup a full Constants.TimeProtectTank seconds of shield.
		StopCoroutine ("TimeProtectTank");
		StartCoroutine ("TimeProtectTank");
	}

	IEnumerator TimeProtectTank ()
	{
		yield return new WaitForSeconds (Constants.TimeProtectTank);
		HideProtectTank ();
	}

	public void HideProtectTank ()
	{
		if (protectTank != null) {
			protectTank.gameObject.SetActive (false);
		}
	}

	public bool IsProtectTank ()
	{
		if (protectTank == null) {
			return false;
		}
		return protectTank.gameObject.activeSelf;
	}

	/// <summary>
	/// An active shield absorbs all damage. Otherwise a visible ship absorbs one hit and is hidden,
	/// and only without a ship is HP reduced. With HP 1 and power 1, HP becomes 0 and the tank is
	/// destroyed.
	/// </summary>
	public void UpdateHP (int power)
	{
		if (IsProtectTank ()) {
			return;
		}
		if (IsShowShip ()) {
			HideShip ();
		} else {
			HP -= power;
		}		
		if (HP <= 0) {			
			DestroyTank ();
		}				
	}

	/// <summary>
	/// Tier speed without the ice bonus; the ice triggers compute tankSpeed from it.
	/// </summary>
	private float currentTankSpeed;
	/// <summary>
	/// Seconds left in the current freeze, shown by the countdown text.
	/// </summary>
	private float timeStop;

	/// <summary>
	/// Saving tier 1 means the replacement tank starts at the default tier, since Start has no
	/// branch for 1. The listeners are removed before Destroy so the D-pad no longer calls into
	/// this tank. StopAllCoroutines stops the freeze and shield timers, but not the castle timer,
	/// which runs on GameManager. The freeze text is hidden here because the countdown that would
	/// hide it has been stopped.
	/// </summary>
	void DestroyTank ()
	{
		Rooster.SoundManager.Instance.PlaySound ("buzz_boss");
		GameSharePref.SetTier (1);
		GameManager.Instance.UpdateLife (-1);

		// DPad is already null after StopTankPlayer or an earlier DestroyTank.
		if (DPad != null) {
		DPad.OnPressLeft.RemoveAllListeners ();
		DPad.OnPressRight.RemoveAllListeners ();
		DPad.OnPressUp.RemoveAllListeners ();
		DPad.OnPressDown.RemoveAllListeners ();

		DPad.onMoveEnd.RemoveAllListeners ();
		DPad.onMoveStart.RemoveAllListeners ();
		}

		DPad = null;

		Rooster.PoolUtils.Spawn ("Explosion2", transform.position, Quaternion.identity);
		CameraManager.Instance.ShakeCamera (0.1f);
		LevelManager.Instance.SpawnTankPlayer ();

		StopAllCoroutines ();

		GameManager.Instance.txtSlient.gameObject.SetActive (false);
		zzz.gameObject.SetActive (false);

		Destroy (gameObject);
	}
}

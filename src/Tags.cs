using UnityEngine;

/// <summary>
/// Tag names that game objects are matched against with CompareTag. TankPlayer uses Bonus, Ice and
/// BrickCastleParent. Each string must exactly match a tag defined in the Unity project, or the
/// lookup does not match.
/// </summary>
public class Tags
{
	public const string Player = "Player";
	public const string Enemy = "Enemy";
	public const string Brick = "Brick";
	public const string BrickCastle = "BrickCastle";
	public const string Stone = "Stone";
	public const string Wall = "Wall";
	public const string BulletPlayer = "BulletPlayer";
	public const string BulletEnemy = "BulletEnemy";
	public const string Bonus = "Bonus";
	public const string BrickCastleParent = "BrickCastleParent";
	public const string BrickParent = "BrickParent";
	public const string SpawnTank = "SpawnTank";
	public const string LimitBegin = "LimitBegin";
	public const string LimitEnd = "LimitEnd";
	public const string Ice = "Ice";
	public const string Bird = "Bird";
	public const string NumEnemy = "NumEnemy";
}

using UnityEngine;

public class Constants
{	
	/// <summary>
	/// Durations below are in seconds; TimeClock is also where the player freeze countdown starts.
	/// </summary>
	public const float TimeClock = 8f;//time thằng enemy chạy sau khi get được bonus
	public const float TimeProtectTank = 10f;
	public const float TimeProtectCastle = 10f;
	public const float BonusIceSpeed = 0.7f;
	public const float TimeAppearTank = 1f;

	public const int TankGroupScore1 = 100;//score của mỗi group tank
	public const int TankGroupScore2 = 200;
	public const int TankGroupScore3 = 300;
	public const int TankGroupScore4 = 400;
	public const int TankGroupScore5 = 500;
}

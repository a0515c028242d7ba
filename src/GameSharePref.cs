/*
 * Stores player progress in Unity PlayerPrefs: the tank tier, a first-run flag, the current level,
 * a best score for each level and the highest unlocked level. Any key never written reads as 0, so
 * IsFirst is true until SetFirst runs, and GetMaxLevel starts at 0.
 */
using UnityEngine;

public class GameSharePref
{
	public static void SetTier (int star)
	{
		PlayerPrefs.SetInt ("star", star);
	}

	public static int GetTier ()
	{
		return PlayerPrefs.GetInt ("star");
	}

	public static void ClearTier ()
	{
		SetTier (1);
	}

	public static bool IsFirst ()//checkfirstrun
	{
		return PlayerPrefs.GetInt ("first") == 0;
	}

	public static void SetFirst ()
	{
		PlayerPrefs.SetInt ("first", 1);
	}

	public static void SetCurrentLevel (int level)
	{
		if (level > MapManager.MAX_LEVEL) {
			return;
		}
		PlayerPrefs.SetInt ("current_level", level);
	}

	public static int GetCurrentLevel ()
	{
		return PlayerPrefs.GetInt ("current_level");
	}

	/// <summary>
	/// Keeps only the best score: with 500 stored for a level, 300 is ignored and 700 replaces it.
	/// </summary>
	public static void SetHighScore (int level, int score)//high score
	{
		int highScore = PlayerPrefs.GetInt ("highscore" + level);
		if (score > highScore) {
			PlayerPrefs.SetInt ("highscore" + level, score);
		}
	}

	public static int GetHighScore (int level)
	{
		return PlayerPrefs.GetInt ("highscore" + level);
	}

	public static void SetMaxLevel ()
	{
		int maxLevel = PlayerPrefs.GetInt ("max_level") + 1;
		PlayerPrefs.SetInt ("max_level", maxLevel);
	}

	/// <summary>
	/// Unlocks the next level only when the level just passed is the highest unlocked one. With max
	/// 3, passing level 3 raises it to 4, but passing level 2 leaves it at 3.
	/// </summary>
	public static void Passlevel (int currentLevel)
	{
		if (currentLevel == GetMaxLevel () && GetMaxLevel () < MapManager.MAX_LEVEL) {
			SetMaxLevel ();
		}
	}

	public static int GetMaxLevel ()
	{
		return PlayerPrefs.GetInt ("max_level");
	}
}

/*
 * Checks the menu, the level map and the saved values by driving the program as a user would,
 * through text commands, host frames and timed waits. Each test starts from a fresh prefs file, so
 * any value it reads was written either by the start itself or by the test. Restart reloads the
 * prefs from that file and starts the program again, which shows what a later launch would see.
 * Printed() consumes the captured output, so a test clears it first when it wants to check only
 * the prints from its next steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Reassigning the same path still runs the setter, which drops the in-memory values, so the
    /// next read comes back from the file as it would after a real relaunch.
    /// </summary>
    static void Restart()
    {
        PlayerPrefs.Path = PlayerPrefs.Path;
        Commands.Start();
    }

    /// <summary>
    /// AudioSource.isPlaying is set by Play and cleared by Stop, so this is true only while some
    /// source's last call was Play.
    /// </summary>
    static bool MusicPlaying()
    {
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying);
    }

    [Fact]
    public void FirstStartOpensLevelOneWithMusicAndSoundOn()
    {
        // GetInt gives 0 for a key that is missing, so reading 1 for music and sound shows that
        // the first start saved them on.
        Assert.Equal(1, GameSharePref.GetMaxLevel());
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        Assert.Equal(1, PlayerPrefs.GetInt("sound"));
        Assert.Contains("txtMusic: Music: On\n", Commands.Look());
        Assert.Contains("txtSound: Sound: On\n", Commands.Look());
        Assert.Contains("[music] main_menu", Printed());
        Assert.True(MusicPlaying());
    }

    [Fact]
    public void LaterStartKeepsWhatWasSaved()
    {
        Run("click Sound");
        Restart();
        Assert.Contains("txtSound: Sound: Off\n", Commands.Look());
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
        Assert.Equal(1, GameSharePref.GetMaxLevel());
    }

    [Fact]
    public void CleaDataWipesEverySavedValueFirst()
    {
        GameSharePref.SetHighScore(1, 500);
        GameSharePref.Passlevel(1);
        Run("click Sound");
        Host.LoadScene("MenuScene");
        // A single frame is enough for the menu to act on the flag: afterwards the score set above
        // reads 0, the max level is back to 1 and sound is on again.
        Object.FindObjectOfType<MenuManager>().cleaData = true;
        Host.Frame();
        Assert.Equal(0, GameSharePref.GetHighScore(1));
        Assert.Equal(1, GameSharePref.GetMaxLevel());
        Assert.Contains("txtSound: Sound: On\n", Commands.Look());
    }

    [Fact]
    public void MusicButtonStopsTheMusicAndItStaysOffAtTheNextStart()
    {
        Run("click Music");
        Assert.Contains("txtMusic: Music: Off\n", Commands.Look());
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.False(MusicPlaying());
        // Clears the output here so that the check after Restart sees only what the restart
        // printed.
        Printed();
        Restart();
        Assert.Contains("txtMusic: Music: Off\n", Commands.Look());
        Assert.DoesNotContain("[music]", Printed());
        Assert.False(MusicPlaying());
        Run("click Music");
        Assert.Contains("txtMusic: Music: On\n", Commands.Look());
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        Assert.Contains("[music] main_menu", Printed());
    }

    [Fact]
    public void SoundButtonSilencesEverySound()
    {
        Run("click Sound");
        Assert.Contains("txtSound: Sound: Off\n", Commands.Look());
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
        // Clears the output so the check below covers only the clicks made while sound is off,
        // including the map's own start.
        Printed();
        Run("click Music", "click Play", "wait 0.5");
        Assert.DoesNotContain("[sound]", Printed());
        Run("click Back", "wait 0.5", "click Sound");
        Assert.Contains("txtSound: Sound: On\n", Commands.Look());
        Run("click Music");
        Assert.Contains("[sound] UI_button", Printed());
    }

    [Fact]
    public void PlayOpensTheMapAfterAQuarterSecond()
    {
        // The scene is still the menu after 0.2 s and is the map by 0.3 s, so the switch falls
        // between those times.
        Run("click Play", "wait 0.2");
        Assert.Equal("MenuScene", Host.SceneName);
        Run("wait 0.1");
        Assert.Equal("MapScene", Host.SceneName);
    }

    [Fact]
    public void HighScoreOpensMoreGames()
    {
        Run("click HighScore");
        Assert.Equal("MoreGameLandscape", Host.SceneName);
    }

    [Fact]
    public void EscapeQuits()
    {
        // Checks first that the wait alone does not quit, so that quitting can be put down to the
        // key.
        Run("wait 0.5");
        Assert.False(Host.HasQuit);
        Run("key escape");
        Assert.True(Host.HasQuit);
    }

    [Fact]
    public void MapShowsBestScoresUpToTheMaxLevelAndLocksTheRest()
    {
        // Passlevel(1) raises the max level to 2, so levels 1 and 2 are open: 1 shows its best
        // score, 2 shows 0 and every later level shows LOCK.
        GameSharePref.Passlevel(1);
        GameSharePref.SetHighScore(1, 700);
        Run("click Play", "wait 0.5");
        var items = Object.FindObjectsOfType<MapItem>().ToDictionary(m => m.txtLevel.text, m => m.txtHighScore.text);
        // Both sides are sorted because the order of FindObjectsOfType is not relied on; all 35
        // levels must be present.
        Assert.Equal(Enumerable.Range(1, 35).Select(i => "Level " + i).OrderBy(s => s), items.Keys.OrderBy(s => s));
        Assert.Equal("700", items["Level 1"]);
        Assert.Equal("0", items["Level 2"]);
        Assert.Equal("LOCK", items["Level 3"]);
        Assert.Equal("LOCK", items["Level 35"]);
    }

    [Fact]
    public void MapOpensAnOpenLevelAndIgnoresALockedOne()
    {
        GameSharePref.Passlevel(1);
        Run("click Play", "wait 0.5");
        Printed();
        // Level 3 is locked, so clicking it leaves the scene and the current level (0) unchanged
        // and plays no click sound.
        Run("click Level 3", "wait 0.5");
        Assert.Equal("MapScene", Host.SceneName);
        Assert.Equal(0, GameSharePref.GetCurrentLevel());
        Assert.DoesNotContain("[sound]", Printed());
        // The current level is saved at the click, while the scene changes only after 0.2–0.3 s.
        Run("click Level 2", "wait 0.2");
        Assert.Equal(2, GameSharePref.GetCurrentLevel());
        Assert.Equal("MapScene", Host.SceneName);
        Run("wait 0.1");
        Assert.Equal("MainGameScene", Host.SceneName);
        Assert.Contains("txtStage: STAGE: 2\n", Commands.Look());
    }

    [Fact]
    public void MapBackReturnsToTheMenu()
    {
        Run("click Play", "wait 0.5", "click Back", "wait 0.3");
        Assert.Equal("MenuScene", Host.SceneName);
    }

    [Fact]
    public void WinningAStageSavesItsScoreAndOpensTheNextLevel()
    {
        PlayStage(1);
        LevelManager level = LevelManager.Instance;
        // The score is 100 per kill in group 1 up to 500 in group 5, plus totalScore. With the
        // stage 1 counts shown in the victory test (5, 5, 4, 3, 3), that gives
        // 500+1000+1200+1200+1500 = 5400 plus totalScore.
        int total = 100 * level.tankGroup1 + 200 * level.tankGroup2 + 300 * level.tankGroup3
            + 400 * level.tankGroup4 + 500 * level.tankGroup5 + level.totalScore;
        // Twenty calls count off the stage's twenty enemies, which is what ends the stage as won.
        for (int i = 0; i < 20; i++)
        {
            level.UpdateTotalTank();
        }
        Run("wait 1.1");
        Assert.Equal(total, GameSharePref.GetHighScore(1));
        Assert.Equal(2, GameSharePref.GetMaxLevel());
        Run("wait 7.1");
        Assert.Equal(2, GameSharePref.GetCurrentLevel());
        Restart();
        Run("click Play", "wait 0.5");
        var items = Object.FindObjectsOfType<MapItem>().ToDictionary(m => m.txtLevel.text, m => m.txtHighScore.text);
        Assert.Equal(total.ToString(), items["Level 1"]);
        Assert.Equal("0", items["Level 2"]);
    }

    [Fact]
    public void BestScoreKeepsTheHighestAndMaxLevelMovesOnlyPastTheMax()
    {
        // SetHighScore keeps the higher of the stored and the new value: 500 and then 200 leave
        // 500, and 900 replaces it.
        GameSharePref.SetHighScore(3, 500);
        GameSharePref.SetHighScore(3, 200);
        Assert.Equal(500, GameSharePref.GetHighScore(3));
        GameSharePref.SetHighScore(3, 900);
        Assert.Equal(900, GameSharePref.GetHighScore(3));

        // Passlevel moves the max level on only when given the current max: 2 has no effect at max
        // 1, and the second Passlevel(1) has none at max 2.
        GameSharePref.Passlevel(2);
        Assert.Equal(1, GameSharePref.GetMaxLevel());
        GameSharePref.Passlevel(1);
        GameSharePref.Passlevel(1);
        Assert.Equal(2, GameSharePref.GetMaxLevel());
        // Forty steps would go well past 35, so the result shows that the max level stops at 35.
        for (int i = 0; i < 40; i++)
        {
            GameSharePref.Passlevel(GameSharePref.GetMaxLevel());
        }
        Assert.Equal(35, GameSharePref.GetMaxLevel());
    }

    [Fact]
    public void CurrentLevelStopsAt35AndTierReadsZeroUntilSaved()
    {
        GameSharePref.SetCurrentLevel(35);
        // 36 is out of range and leaves 35 in place.
        GameSharePref.SetCurrentLevel(36);
        Assert.Equal(35, GameSharePref.GetCurrentLevel());
        Assert.Equal(1, GameSharePref.GetTier());
        // After everything is deleted the tier reads 0, so the 1 above was a saved value.
        PlayerPrefs.DeleteAll();
        Assert.Equal(0, GameSharePref.GetTier());
    }
}

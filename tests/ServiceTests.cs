/*
 * Tests for the sound, sprite-switch, ads, start-up service, joystick and pooled-effect code, run
 * through the GameTest harness. Printed() returns the log text gathered since its last call, so a
 * bare Printed() call drops earlier output before the step under test. Run plays scripted clicks,
 * holds and waits, and Host.Frame advances a single frame.
 */
using System.Linq;
using GameData;
using Rooster;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
    /// <summary>
    /// Calls each AdsManager entry point once, in the same order as the five log lines expected
    /// later in this file.
    /// </summary>
    static void Ads()
    {
        AdsManager ads = AdsManager.Instance;
        ads.LoadAds();
        ads.RequestInterestitial();
        ads.ShowBanner();
        ads.ShowInterestitial();
        ads.HideBanner();
    }

    /// <summary>
    /// Single throws when no AudioSource has the name or when several do, so every lookup also
    /// checks that a track has only one source.
    /// </summary>
    static AudioSource Source(string track)
    {
        return Object.FindObjectsOfType<AudioSource>().Single(s => s.name == track);
    }

    [Fact]
    public void PlayMusicKeepsOneLoopingSourcePerTrackAndStopsTheOthersUnlessReloading()
    {
        SoundManager sound = SoundManager.Instance;
        Printed();
        sound.PlayMusic("main_music");
        // A main_menu source must already exist here, or Single would throw, yet only main_music
        // is playing.
        Assert.False(Source("main_menu").isPlaying);
        sound.PlayMusic("main_menu", true);
        sound.PlayMusic("main_menu", true);
        // Three calls produce only two log lines, so replaying a track that is already playing
        // logs nothing new.
        Assert.Equal("[music] main_music\n[music] main_menu\n", Printed());
        // Both sources still play and loop, so playing main_menu with the true flag left
        // main_music running.
        Assert.All(Object.FindObjectsOfType<AudioSource>(), s => Assert.True(s.isPlaying && s.loop));
        // The repeated main_menu call did not create a third source.
        Assert.Equal(2, Object.FindObjectsOfType<AudioSource>().Length);
        sound.StopMusic("main_music");
        // Stopping a track with no source must not throw or change the other sources.
        sound.StopMusic("none");
        Assert.True(Source("main_menu").isPlaying && !Source("main_music").isPlaying);
        sound.StopAllMusic();
        Assert.False(Source("main_menu").isPlaying);
    }

    [Fact]
    public void SpriteVariantsShowAndToggleTheSavedSwitches()
    {
        SoundManager sound = SoundManager.Instance;
        var go = new GameObject("Button");
        UISprite ng = go.AddComponent<UISprite>();
        tk2dSprite tk = go.AddComponent<tk2dSprite>();
        // Each toggle flips its saved switch from on to off: the sprite shows the off name and the
        // stored value becomes 0.
        sound.ChangeButtonMusicNGUI(ng, "on", "off");
        sound.ChangeButtonSoundToolKit2D(tk, "on", "off");
        Assert.Equal("off off 0 0", ng.spriteName + " " + tk.spriteName + " " + PlayerPrefs.GetInt("music") + " " + PlayerPrefs.GetInt("sound"));
        // The Start variants only show the saved state and do not toggle it, so both sprites stay
        // off.
        sound.ChangeStatusMusicToolKit2DStart(tk, "on", "off");
        sound.ChangeStatusSoundNGUIStart(ng, "on", "off");
        Assert.Equal("off off", ng.spriteName + " " + tk.spriteName);
        sound.ChangeButtonMusicToolKit2D(tk, "on", "off");
        sound.ChangeButtonSoundNGUI(ng, "on", "off");
        Assert.Equal("on on 1 1", ng.spriteName + " " + tk.spriteName + " " + PlayerPrefs.GetInt("music") + " " + PlayerPrefs.GetInt("sound"));
        // Blanking the names proves the Start variants write the on sprite from the saved value
        // and do not keep an old name.
        ng.spriteName = tk.spriteName = "";
        sound.ChangeStatusMusicNGUIStart(ng, "on", "off");
        sound.ChangStatusSoundToolKit2DStart(tk, "on", "off");
        Assert.Equal("on on", ng.spriteName + " " + tk.spriteName);
    }

    [Fact]
    public void AdsGoToAdMobWithoutSettingsAndToStartAppWithAdTypeOne()
    {
        Run("click Play", "wait 0.5");
        // With no Game set on the cross-ad manager, AdMob loads with its default ids.
        Assert.Contains("[AdMob] load with default ids\n", Printed());
        // adType 1 sends the later ad calls to StartApp, and no AdMob line appears.
        Singleton<RoosterCrossAdManager>.Instance.Game = new Game { adType = 1 };
        Run("click Level 1", "wait 6.5", "click Pause", "click Resume");
        string printed = Printed();
        Assert.DoesNotContain("[AdMob]", printed);
        Assert.Contains("[StartApp] banner removed\n", printed);
        Assert.Contains("[StartApp] video listener set\n", printed);
        // StartApp's load, receive, show and display lines must arrive in this order.
        Assert.Contains("[StartApp] load ad\nAd received\n[StartApp] show ad\nAd Displayed\n", printed);
    }

    [Fact]
    public void AdTypeZeroSendsEveryCallToAdMobWithTheSettingsConfig()
    {
        // adType 0 together with an AdmobConfig sends every call to AdMob with the ids from the
        // settings.
        Singleton<RoosterCrossAdManager>.Instance.Game = new Game { adType = 0, admobConfig = new AdmobConfig() };
        Printed();
        Ads();
        Assert.Equal("[AdMob] load with the settings' ids\n[AdMob] request interstitial\n[AdMob] show banner\n"
            + "[AdMob] show interstitial\n[AdMob] hide banner\n", Printed());
    }

    [Fact]
    public void StartUpInitialisesFacebookAndOneSignalAndInviteAsksBigFox()
    {
        string printed = Printed();
        Assert.Contains("[BigFox] Facebook init\n", printed);
        Assert.Contains("[OneSignal] init app 00000000-0000-0000-0000-000000000000, project 000000000000\n", printed);
        // The invite request logs a failed result here.
        RConfigManager.Instance.InviteFriend();
        Assert.Equal("[BigFox] invite friends: failed\n", Printed());
    }

    [Fact]
    public void EachStartUpServiceWaitsForItsOwnFlag()
    {
        // Three managers: one with the GCM flag and ids, one with the Facebook flag, one with no
        // flag; after one frame only the flagged ones log.
        var gcm = new GameObject("Gcm").AddComponent<RConfigManager>();
        gcm.InitGCM = true;
        gcm.oneSignalId = "app";
        gcm.googleProject = "project";
        new GameObject("Facebook").AddComponent<RConfigManager>().InitFacebook = true;
        new GameObject("None").AddComponent<RConfigManager>();
        Printed();
        Host.Frame();
        // Split leaves an empty string after the final newline, and sorting makes the check
        // independent of the order the managers start.
        Assert.Equal(new[] { "", "[BigFox] Facebook init", "[OneSignal] init app app, project project" },
            Printed().Split('\n').OrderBy(l => l));
    }

    /// <summary>
    /// Adds four child tk2dButtons named Up, Down, Left and Right, so "click Up" and the other
    /// inputs reach them, then runs one frame so the controller starts before the actions are set.
    /// </summary>
    static JoyStickController JoyStick()
    {
        var joy = new GameObject("JoyStick").AddComponent<JoyStickController>();
        tk2dButton[] buttons = new[] { "Up", "Down", "Left", "Right" }.Select(n => {
            var go = new GameObject(n);
            go.transform.parent = joy.transform;
            return go.AddComponent<tk2dButton>();
        }).ToArray();
        joy.buttonUp = buttons[0];
        joy.buttonDown = buttons[1];
        joy.buttonLeft = buttons[2];
        joy.buttonRight = buttons[3];
        Host.Frame();
        return joy;
    }

    [Fact]
    public void JoyStickButtonsCallTheirActionsExceptWhileStopped()
    {
        JoyStickController joy = JoyStick();
        string calls = "";
        joy.OnActionUp = () => calls += "U";
        joy.OnActionDown = () => calls += "D";
        joy.OnActionLeft = () => calls += "L";
        joy.OnActionRight = () => calls += "R";
        string[] clicks = { "click Up", "click Down", "click Left", "click Right" };
        Run(clicks);
        joy.StopJoyStick();
        Run(clicks);
        joy.PlayJoyStick();
        Run("click Left");
        // The second round adds nothing while stopped, and PlayJoyStick brings back the Left
        // action.
        Assert.Equal("UDLRL", calls);
    }

    [Fact]
    public void JoyStickCallsOncePerPressAndSkipsUnsetActions()
    {
        JoyStickController joy = JoyStick();
        int calls = 0;
        joy.OnActionUp = () => calls++;
        Printed();
        // Holding Up for 0.3 s gives one call, not one per frame, and Down, Left and Right have no
        // action set.
        Run("hold Up", "wait 0.3", "release Up", "click Down", "click Left", "click Right");
        joy.OnActionUp = null;
        Run("click Up");
        Assert.Equal(1, calls);
        // Skipping the unset actions prints nothing.
        Assert.Equal("", Printed());
    }

    static Transform Active(string name)
    {
        // Pooled spawns carry the "(Clone)" suffix, and the helper returns null when no active
        // object has that name.
        GameObject go = Host.ActiveObjects().FirstOrDefault(g => g.name == name + "(Clone)");
        return go == null ? null : go.transform;
    }

    [Fact]
    public void ExplosionsAndSparksReturnToThePoolAndTheScoreFloatsUp()
    {
        PlayStage(1);
        Vector3 at = Object.FindObjectOfType<TankPlayer>().transform.position;
        PoolUtils.Spawn<Bonus>("[Bonus]Bomb", at, Quaternion.identity);
        Run("click Fire", "wait 0.1");
        // After 0.1 s, four Explosion components are on screen.
        Assert.Equal(4, Object.FindObjectsOfType<Explosion>().Length);
        Assert.NotNull(Active("HitBullet"));
        Transform hud = Active("HudText");
        Assert.Equal("500", hud.GetComponent<tk2dTextMesh>().text);
        Run("wait 0.45");
        // By 0.55 s every explosion has gone back to the pool.
        Assert.Empty(Object.FindObjectsOfType<Explosion>());
        // The score text rises between 0.2 and 0.45 units above the bomb point while it fades.
        Assert.InRange(hud.position.y - at.y, 0.2f, 0.45f);
        Run("wait 0.5");
        Assert.Null(Active("HudText"));
    }

    [Fact]
    public void ReusedExplosionRunsItsFullTimeAgain()
    {
        Transform first = PoolUtils.Spawn("Explosion1", Vector3.zero, Quaternion.identity);
        Run("wait 0.6");
        Assert.Null(Active("Explosion1"));
        // The pool hands back the same transform instead of making a new one.
        Assert.Same(first, PoolUtils.Spawn("Explosion1", new Vector3(1, 1), Quaternion.identity));
        Run("wait 0.4");
        // 0.4 s after reuse it is still active and by 0.6 s it is gone, so the timer restarts on
        // reuse and does not carry over the first run's elapsed time.
        Assert.NotNull(Active("Explosion1"));
        Run("wait 0.2");
        Assert.Null(Active("Explosion1"));
    }
}

/*
 * Victory screen: computes points per group and a total, then schedules reveals one second apart,
 * advances the current level, shows an interstitial and reloads the game scene. The high score and
 * level pass are saved at once, before any reveal runs, so they use the level just completed. Each
 * delayed step is a separate sequence started at the same moment, so each one's delay is measured
 * from the call to Show.
 */
using UnityEngine;
using Rooster;
using DG.Tweening;

public class PopupVictory : SingletonGame<PopupVictory> {
    public tk2dTextMesh txtTankGroup1;
    public tk2dTextMesh txtTankGroup2;
    public tk2dTextMesh txtTankGroup3;
    public tk2dTextMesh txtTankGroup4;
    public tk2dTextMesh txtTankGroup5;

    public tk2dTextMesh txtPtsTankGroup1;
    public tk2dTextMesh txtPtsTankGroup2;
    public tk2dTextMesh txtPtsTankGroup3;
    public tk2dTextMesh txtPtsTankGroup4;
    public tk2dTextMesh txtPtsTankGroup5;

    public tk2dTextMesh txtTotalPts;

    public void Show()
    {
        SoundManager.Instance.StopAllMusic();
        // Each group's points are its fixed score constant times LevelManager's count for that
        // group; for example, a count of 3 at a score of 100 gives 300.
        int pts1 = Constants.TankGroupScore1 * LevelManager.Instance.tankGroup1;
        int pts2 = Constants.TankGroupScore2 * LevelManager.Instance.tankGroup2;
        int pts3 = Constants.TankGroupScore3 * LevelManager.Instance.tankGroup3;
        int pts4 = Constants.TankGroupScore4 * LevelManager.Instance.tankGroup4;
        int pts5 = Constants.TankGroupScore5 * LevelManager.Instance.tankGroup5;
        // The total adds LevelManager's totalScore on top of the five group sums.
        int total = pts1 + pts2 + pts3 + pts4 + pts5 + LevelManager.Instance.totalScore;

        DOTween.Sequence().AppendInterval(1f).AppendCallback(() => 
        {
            SoundManager.Instance.PlaySound("statistic");

            txtTankGroup1.text = LevelManager.Instance.tankGroup1.ToString();
            txtPtsTankGroup1.text = pts1.ToString();
        });

		DOTween.Sequence().AppendInterval(2f).AppendCallback(() => 
                                                           {
		      SoundManager.Instance.PlaySound("statistic");
        
		      txtTankGroup2.text = LevelManager.Instance.tankGroup2.ToString();
		      txtPtsTankGroup2.text = pts2.ToString();
		});
		
		DOTween.Sequence().AppendInterval(3f).AppendCallback(() => 
		                                                     {
		      SoundManager.Instance.PlaySound("statistic");
        
		      txtTankGroup3.text = LevelManager.Instance.tankGroup3.ToString();
		      txtPtsTankGroup3.text = pts3.ToString();
		});
		
		DOTween.Sequence().AppendInterval(4f).AppendCallback(() => 
		                                                     {
		      SoundManager.Instance.PlaySound("statistic");
        
		      txtTankGroup4.text = LevelManager.Instance.tankGroup4.ToString();
		      txtPtsTankGroup4.text = pts4.ToString();
		});

		DOTween.Sequence().AppendInterval(5f).AppendCallback(() => {
            SoundManager.Instance.PlaySound("statistic");

            txtTankGroup5.text = LevelManager.Instance.tankGroup5.ToString();
            txtPtsTankGroup5.text = pts5.ToString();
        });

        // At 6 s, group five is shown again along with the total.
        DOTween.Sequence().AppendInterval(6f).AppendCallback(() => {
            SoundManager.Instance.PlaySound("statistic");

            txtTankGroup5.text = LevelManager.Instance.tankGroup5.ToString();
            txtPtsTankGroup5.text = pts5.ToString();
            txtTotalPts.text = "TOTAL : " + total;
        });

        DOTween.Sequence().AppendInterval(7f).AppendCallback(() => {
            // Advancing the level at 7 s, after the save calls below have already run, makes the
            // 8.5 s reload start the next level.
            GameSharePref.SetCurrentLevel(GameSharePref.GetCurrentLevel() + 1);
        });

        // The ad appears at a random time between 7 and 8 s, before the 8.5 s reload.
        DOTween.Sequence().AppendInterval(Random.Range(7f,8f)).AppendCallback(() => {
            AdsManager.Instance.ShowInterestitial();
        });

        DOTween.Sequence().AppendInterval(8.5f).AppendCallback(() => 
        {
            Application.LoadLevel("MainGameScene");
        });

        // These run synchronously in Show, so GetCurrentLevel still returns the level just won.
        GameSharePref.SetHighScore(GameSharePref.GetCurrentLevel(), total);

        GameSharePref.Passlevel(GameSharePref.GetCurrentLevel());
        GoogleAnalyticManager.Instance.ReportEvent("LevelPassed", "Success : " + GameSharePref.GetCurrentLevel());
    }
}

/*
 * One entry of the level-select grid: it shows a level's label and saved high score, or a lock.
 * When clicked while unlocked, it stores the level and loads the game scene after a short delay.
 */
using UnityEngine;
using Rooster;
using DG.Tweening;

public class MapItem : MonoBase {
    private UISprite spriteMain;
    public UILabel txtLevel;
    public UILabel txtHighScore;

    private bool isLock;
    private int level;
	
    /// <summary>
    /// i is zero-based; the label, saved score and sprite name all use i + 1, so i = 0 shows Level
    /// 1 with sprite 1.
    /// </summary>
    public void SetLevel(int i, bool isLock)
    {
        if (spriteMain == null)
        {
            spriteMain = GetComponent<UISprite>();
        }

        txtLevel.text = "Level "+(i + 1);
        txtHighScore.text = GameSharePref.GetHighScore(i + 1).ToString();

        this.isLock = isLock;

        level = i + 1;

		if (isLock) {
			spriteMain.spriteName = "tank_lock";
			txtHighScore.text = "LOCK";
		}else {
      		spriteMain.spriteName = level.ToString();
		}
    }

    public void OnClick()
    {
        if (!isLock)
        {
            SoundManager.Instance.PlaySound("UI_button");
            GameSharePref.SetCurrentLevel(level);
            DOTween.Sequence().AppendInterval(0.25f).AppendCallback(()=> {
                Application.LoadLevel("MainGameScene");
            });
        }
    }
}

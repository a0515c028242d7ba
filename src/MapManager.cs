/*
 * Builds the level-select screen: after a 0.1 s delay it adds MAX_LEVEL items to the grid, unlocks
 * those below the saved maximum level, then repositions the grid. It also starts menu music, hides
 * the banner ad and clears the saved tier.
 */
using UnityEngine;
using DG.Tweening;
using Rooster;

public class MapManager : SingletonGame<MapManager> {
    public const int MAX_LEVEL = 35;
    public GameObject itemLevel;

    public UIGrid gridMain;
    // Use this for initialization
    void Start () {
        DOTween.Sequence().AppendInterval(0.1f).AppendCallback(() => {
            for (int i = 0; i < MAX_LEVEL; i++)
            {
                GameObject go = NGUITools.AddChild(gridMain.gameObject, itemLevel);
                MapItem mapItem = go.GetComponent<MapItem>();
                // With a saved maximum of 3, indices 0 to 2 (Levels 1 to 3) are unlocked and the
                // rest are locked.
                if (i < GameSharePref.GetMaxLevel())
                {
                    mapItem.SetLevel(i, false);
                }
                else
                {
                    mapItem.SetLevel(i, true);
                }
            }

            gridMain.Reposition();
        });

        SoundManager.Instance.PlayMusic("main_menu");
		AdsManager.Instance.HideBanner();
		GameSharePref.ClearTier();
    }
	
    public void OnClickBack()
    {
        SoundManager.Instance.PlaySound("UI_button");
        DOTween.Sequence().AppendInterval(0.25f).AppendCallback(() => {
            Application.LoadLevel("MenuScene");
        });
    }
    
}

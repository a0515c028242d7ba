/*
 * Shows the current stage number for four seconds, then loads that level's prefab, hides itself
 * and starts the game music.
 */
using UnityEngine;
using Rooster;
using DG.Tweening;

public class PopupStartGame : SingletonGame<PopupStartGame> {
    public tk2dTextMesh txtStage;

    public void Show()
    {
        txtStage.text = "STAGE " + GameSharePref.GetCurrentLevel();

        DOTween.Sequence().AppendInterval(4f).AppendCallback(() =>
        {
            PrefapUtils.LoadPrefab("Level"+ GameSharePref.GetCurrentLevel(), true);
            
            gameObject.SetActive(false);

            SoundManager.Instance.PlayMusic("main_music");
        });
    }
}

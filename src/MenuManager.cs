/*
 * Drives the main menu: on start it may wipe saved preferences, runs first-launch setup once,
 * syncs the music and sound labels, plays menu music and hides the banner. Its click handlers
 * change scenes or toggle audio, and Escape quits.
 */
using UnityEngine;
using DG.Tweening;
using Rooster;

public class MenuManager : SingletonGame <MenuManager>
{
	public UILabel txtMusic;
	public UILabel txtSound;
	public bool cleaData;

    private void Start()
    {
		// When cleaData is set in the Inspector, all PlayerPrefs keys are deleted before anything
		// below reads them.
		if(cleaData == true)
		{
			PlayerPrefs.DeleteAll();
		}
		
		// Resets time scale in case a previous scene left it at 0.
		Time.timeScale = 1;
		if(GameSharePref.IsFirst())
		{
			GameSharePref.SetMaxLevel();
			
			SoundManager.Instance.MusicOn();
			SoundManager.Instance.SoundOn();
			
			GameSharePref.SetFirst();
		}
		
		SoundManager.Instance.ChangeStatusMusicNGUIStartLabel(txtMusic, "Music: On", "Music: Off");
		SoundManager.Instance.ChangeStatusSoundNGUIStartLabel(txtSound, "Sound: On", "Sound: Off");
		
		SoundManager.Instance.PlayMusic("main_menu");
		
		AdsManager.Instance.HideBanner();
		
		GameSharePref.ClearTier();
	}

    public void OnClickPlay()
    {
        SoundManager.Instance.PlaySound("UI_button");
        DOTween.Sequence().AppendInterval(0.25f).AppendCallback(() => {
            Application.LoadLevel("MapScene");
        });
    }

	public void OnClickHighScore(){
		SoundManager.Instance.PlaySound("UI_button");
		Application.LoadLevel("MoreGameLandscape");
	}

	public void OnClickMusic()
	{
		SoundManager.Instance.PlaySound ("UI_button");
		SoundManager.Instance.ChangeButtonMusicNGUILabel(txtMusic, "Music: On", "Music: Off");
		SoundManager.Instance.PlayMusic("main_menu");
	}

	public void OnClickSound()
	{
		SoundManager.Instance.PlaySound ("UI_button");
		SoundManager.Instance.ChangeButtonSoundNGUILabel(txtSound, "Sound: On", "Sound: Off");
	}
	
	void Update(){
		if(Input.GetKeyDown(KeyCode.Escape)){
			Application.Quit();
		}
	}
}

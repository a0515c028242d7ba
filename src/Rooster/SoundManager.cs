/*
 * Plays looping background music and one-shot sounds, picked by clip name from the musics and
 * sounds lists. Both are gated by on/off flags stored in PlayerPrefs under "music" and "sound".
 * Each music clip gets its own child GameObject with an AudioSource, created on first play and
 * kept in musicList so later calls reuse it. Sounds are fire-and-forget through
 * AudioSource.PlayClipAtPoint. The UI helpers either show the stored flag on an NGUI or tk2d
 * widget at start or flip it on a press, and they all reach the flags through the static Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Rooster
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Cached instance; it is public and static, so it can be assigned directly, and Instance
        /// fills it on first use if it is empty.
        /// </summary>
        public static SoundManager ins;

        public bool debugLevel;
        public List<AudioClip> musics;
        public List<AudioClip> sounds;

        /// <summary>
        /// Default volume for the PlaySound overloads that take no volume; in the three-argument
        /// overload the parameter of the same name hides this field.
        /// </summary>
        [Range(0f, 1f)]
        public float volume = 1f;

        /// <summary>
        /// Applied only when a music source is first created; a reused source keeps the volume it
        /// was created with.
        /// </summary>
        [Range(0f, 1f)]
        public float volumeMusic = 1f;

        /// <summary>
        /// Holds one AudioSource per distinct music clip ever played; entries are never removed, so
        /// stopped tracks stay here and can be resumed.
        /// </summary>
        private List<AudioSource> musicList = new List<AudioSource>();

        public static SoundManager Instance
        {
            get
            {
                // When nothing has been assigned, the scene is searched; if no SoundManager
                // exists, null is returned.
                if (ins == null)
                {
                    ins = FindObjectOfType<SoundManager>();
                }
                return ins;
            }
        }

        //Play Music

        public void PlayMusic(string musicName)
        {
            PlayMusic(musicName, false);
        }

        /// <summary>
        /// isReload leaves other tracks running, so several can play at once. Otherwise every track
        /// is stopped before the requested one starts. Unknown names are ignored.
        /// </summary>
        public void PlayMusic(string musicName, bool isReload)
        {
            if (!IsMusicOn)
            {
                if (debugLevel)
                {
                    Debug.Log("[SoundManager.class] - Is Music Off : " + musicName);
                }
                return;
            }

            // SingleOrDefault throws if two clips share this name, so clip names in musics must be
            // unique.
            AudioClip clipMusic = musics.SingleOrDefault(d => d.name == musicName);
            if (clipMusic == null)
            {
                return;
            }

            // Stopping happens before the lookup below, so asking for the track that is already
            // playing restarts it from the beginning unless isReload is set.
            if (musicList.Count > 0 && !isReload)
            {
                foreach (AudioSource music in musicList)
                {
                    music.Stop();
                }
            }

            // A Component's name is its GameObject's name, which was set to the clip name at
            // creation, so this finds the source made for this clip.
            AudioSource existingSource = musicList.SingleOrDefault(d => d.name == clipMusic.name);
            if (existingSource != null)
            {
                if (!existingSource.isPlaying)
                {
                    existingSource.Play();
                    existingSource.loop = true;
                }
            }
            else
            {
                GameObject musicObject = new GameObject(clipMusic.name);
                musicObject.AddComponent<AudioSource>();

                // As a child of the manager, the source is destroyed along with this object.
                musicObject.transform.parent = transform;

                AudioSource source = musicObject.GetComponent<AudioSource>();
                source.clip = clipMusic;
                source.loop = true;
                source.volume = volumeMusic;
                source.Play();

                musicList.Add(source);
            }
        }

        /// <summary>
        /// Matches by clip name against sources created so far; a name that was never played is
        /// ignored.
        /// </summary>
        public void StopMusic(string music)
        {
            if (musicList.Count > 0)
            {
                AudioSource source = musicList.SingleOrDefault(d => d.name == music);

                if (source != null)
                {
                    source.Stop();
                }
            }
        }

        public void StopAllMusic()
        {
            if (musicList.Count > 0)
            {
                foreach (AudioSource music in musicList)
                {
                    music.Stop();
                }
            }
        }

        public void MusicOn()
        {
            // Only stores the flag; no track starts until PlayMusic is called again.
            PlayerPrefs.SetInt("music", 1);
        }

        public void MusicOff()
        {
            StopAllMusic();
            PlayerPrefs.SetInt("music", 0);
        }

        public bool IsMusicOn
        {
            get
            {
                // GetInt returns 0 for a missing key, so music counts as off until MusicOn has
                // been called once on this device.
                return PlayerPrefs.GetInt("music") == 1;
            }
        }

        //Play Sound

        public void PlaySound(string soundName)
        {
            // Plays at the world origin using the volume field.
            PlaySound(soundName, Vector3.zero, volume);
        }

        public void PlaySound(string soundName, float volume)
        {
            PlaySound(soundName, Vector3.zero, volume);
        }

        public void PlaySound(string soundName, Vector3 position, float volume)
        {
            if (!IsSoundOn)
            {
                if (debugLevel)
                {
                    Debug.Log("[SoundManager.class] - Is Sound Off : " + soundName);
                }
                return;
            }

            AudioClip clipSound = sounds.SingleOrDefault(d => d.name == soundName);
            if (clipSound == null)
            {
                return;
            }
            // PlayClipAtPoint creates a temporary source at the given position and removes it when
            // the clip ends, so sounds can overlap and no handle is kept to stop them.
            AudioSource.PlayClipAtPoint(clipSound, position, volume);
        }

        public void SoundOn()
        {
            PlayerPrefs.SetInt("sound", 1);
        }

        public void SoundOff()
        {
            PlayerPrefs.SetInt("sound", 0);
        }

        public bool IsSoundOn
        {
            get
            {
                // Same missing-key rule as IsMusicOn: sound stays off until SoundOn has been
                // called.
                return PlayerPrefs.GetInt("sound") == 1;
            }
        }

        /// <summary>
        /// The Start variants show the current state without changing it: the active name when on,
        /// the deactive name when off, and the flag is written back with the same value.
        /// </summary>
        public void ChangeStatusSoundNGUIStart(UISprite buttonNg, string active, string deactive)
        {
            if (Instance.IsSoundOn)
            {
                buttonNg.spriteName = active;
                Instance.SoundOn();
            }
            else
            {
                buttonNg.spriteName = deactive;
                Instance.SoundOff();
            }
        }

        public void ChangeStatusSoundNGUIStartLabel(UILabel txt, string active, string deactive)
        {
            if (Instance.IsSoundOn)
            {
                txt.text = active;
                Instance.SoundOn();
            }
            else
            {
                txt.text = deactive;
                Instance.SoundOff();
            }
        }


        public void ChangStatusSoundToolKit2DStart(tk2dSprite buttonTK, string active, string deactive)
        {
            if (Instance.IsSoundOn)
            {
                buttonTK.SetSprite(active);
                Instance.SoundOn();
            }
            else
            {
                buttonTK.SetSprite(deactive);
                Instance.SoundOff();
            }
        }

        /// <summary>
        /// The press variants toggle the state. For example, with sound on, the sprite becomes
        /// deactive and "sound" is stored as 0; with sound off, the sprite becomes active and
        /// "sound" becomes 1.
        /// </summary>
        public void ChangeButtonSoundNGUI(UISprite buttonNg, string active, string deactive)
        {
            if (Instance.IsSoundOn)
            {
                buttonNg.spriteName = deactive;
                Instance.SoundOff();
            }
            else
            {
                buttonNg.spriteName = active;
                Instance.SoundOn();
            }
        }

        public void ChangeButtonSoundNGUILabel(UILabel txt, string active, string deactive)
        {
            if (Instance.IsSoundOn)
            {
                txt.text = deactive;
                Instance.SoundOff();
            }
            else
            {
                txt.text = active;
                Instance.SoundOn();
            }
        }

        public void ChangeButtonSoundToolKit2D(tk2dSprite buttonTK, string active, string deactive)
        {
            if (Instance.IsSoundOn)
            {
                buttonTK.SetSprite(deactive);
                Instance.SoundOff();
            }
            else
            {
                buttonTK.SetSprite(active);
                Instance.SoundOn();
            }
        }


        public void ChangeStatusMusicNGUIStart(UISprite buttonNg, string active, string deactive)
        {
            if (Instance.IsMusicOn)
            {
                buttonNg.spriteName = active;
                Instance.MusicOn();
            }
            else
            {
                buttonNg.spriteName = deactive;
                // Writing the off state here also stops every music source, even though the flag
                // was already off.
                Instance.MusicOff();
            }
        }

        public void ChangeStatusMusicNGUIStartLabel(UILabel txt, string active, string deactive)
        {
            if (Instance.IsMusicOn)
            {
                txt.text = active;
                Instance.MusicOn();
            }
            else
            {
                txt.text = deactive;
                Instance.MusicOff();
            }
        }

        public void ChangeStatusMusicToolKit2DStart(tk2dSprite buttonTK, string active, string deactive)
        {
            if (Instance.IsMusicOn)
            {
                buttonTK.SetSprite(active);
                Instance.MusicOn();
            }
            else
            {
                buttonTK.SetSprite(deactive);
                Instance.MusicOff();
            }
        }

        /// <summary>
        /// Turning music on here does not start a track; only turning it off affects tracks that
        /// are playing.
        /// </summary>
        public void ChangeButtonMusicNGUI(UISprite buttonNg, string active, string deactive)
        {
            if (Instance.IsMusicOn)
            {
                buttonNg.spriteName = deactive;
                Instance.MusicOff();
            }
            else
            {
                buttonNg.spriteName = active;
                Instance.MusicOn();
            }
        }

        public void ChangeButtonMusicNGUILabel(UILabel txt, string active, string deactive)
        {
            if (Instance.IsMusicOn)
            {
                txt.text = deactive;
                Instance.MusicOff();
            }
            else
            {
                txt.text = active;
                Instance.MusicOn();
            }
        }

        public void ChangeButtonMusicToolKit2D(tk2dSprite buttonTK, string active, string deactive)
        {
            if (Instance.IsMusicOn)
            {
                buttonTK.SetSprite(deactive);
                Instance.MusicOff();
            }
            else
            {
                buttonTK.SetSprite(active);
                Instance.MusicOn();
            }
        }
    }
}

/*
 * Plays the game's background music and sound effects through the inspector-assigned AudioSources,
 * and gates every call on the music and sound flags stored in the UserData found at Awake. The
 * music methods share one rule: at most one of the intro track and the two in-game pack tracks
 * plays at a time. The last played pack id in UserData chooses the in-game track. The flags live
 * in UserData, so toggles here also change what the rest of the game reads.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets._Scripts.Data;

namespace Assets._Scripts
{

	public class AudioController : MonoBehaviour {
		[SerializeField] private AudioSource _backgroundIntroMusic;
		[SerializeField] private AudioSource _backgroundInGameMusicPack1;
		[SerializeField] private AudioSource _backgroundInGameMusicPack2;
		[SerializeField] private AudioSource _swipeSound;
		[SerializeField] private AudioSource _jumpSound;
		[SerializeField] private AudioSource _deathSound;
		[SerializeField] private AudioSource _batSound;
		[SerializeField] private AudioSource _batPassSound;
		[SerializeField] private AudioSource _firePassSound;
		[SerializeField] private AudioSource _spiderPassSound;
		private UserData _userData;

		void Awake ()
		{
			// The object survives scene loads, so music keeps playing across scenes and _userData
			// stays the same instance found here.
			DontDestroyOnLoad (gameObject);
			_userData = FindObjectOfType<UserData> ();
		}

        #region MusicMethods

        public bool IsMusicOn()
        {
            return _userData.IsMusicOn;
        }

        /// <summary>
        /// Turning music off clears the flag and stops all three tracks. Turning it on must set the
        /// flag before PlayIntroMusic, because that method returns at once while the flag is false.
        /// </summary>
        public void SwitchMusicState()
        {
            if (IsMusicOn())
            {
                StopMusic();
            }
            else
            {
                _userData.IsMusicOn = true;
                PlayIntroMusic();
            }
        }

        /// <summary>
        /// Stops both in-game tracks before looping the intro, so switching from gameplay to menus
        /// never layers two tracks.
        /// </summary>
        public void PlayIntroMusic()
        {
            if(!IsMusicOn())
                return;
            _backgroundInGameMusicPack1.Stop();
            _backgroundInGameMusicPack2.Stop();

            _backgroundIntroMusic.loop = true;
            _backgroundIntroMusic.Play();
        }

        public void PlayIngameMusic()
        {
            if (!IsMusicOn())
                return;
            _backgroundIntroMusic.Stop();
            // The last played pack's own track goes on if it plays; otherwise every track stops and
            // the pack's one starts. Ids other than 0 and 1 start no music.
            if (!(1 == _userData.LastPlayedPackId ? _backgroundInGameMusicPack2 : _backgroundInGameMusicPack1).isPlaying)
            {
                StopMusicAndSound();
                switch (_userData.LastPlayedPackId)
                {
                    case 0:
                        // Both packs play at volume 0.7 and loop until stopped by another music
                        // method.
                        _backgroundInGameMusicPack1.volume = 0.7f;
                        _backgroundInGameMusicPack1.loop = true;
                        _backgroundInGameMusicPack1.Play();
                        break;
                    case 1:
                        _backgroundInGameMusicPack2.volume = 0.7f;
                        _backgroundInGameMusicPack2.loop = true;
                        _backgroundInGameMusicPack2.Play();
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the stored flag as well as stopping playback, so later PlayIntroMusic or
        /// PlayIngameMusic calls do nothing until the flag is set again.
        /// </summary>
        public void StopMusic()
        {
            _userData.IsMusicOn = false;
            StopMusicAndSound();
        }

        /// <summary>
        /// Only stops the tracks and leaves the stored flag alone, which lets PlayIngameMusic clear
        /// the current track before starting another.
        /// </summary>
        public void StopMusicAndSound()
        {
            _backgroundIntroMusic.Stop();
            _backgroundInGameMusicPack1.Stop();
            _backgroundInGameMusicPack2.Stop();
        }

        #endregion

        #region SoundMethods

        public bool IsSoundOn()
        {
            return _userData.IsSoundOn;
        }

        /// <summary>
        /// Brings playback in line with the stored music flag, for example after settings change
        /// elsewhere. When the flag is already false, StopMusic writes false again and stops
        /// everything.
        /// </summary>
        public void ApplySettings()
        {
            if (IsMusicOn())
            {
                PlayIntroMusic();
            }
            else
            {
                StopMusic();
            }
        }

        /// <summary>
        /// The sound flag only gates future Play calls. Effects already playing or scheduled are
        /// not stopped when sound is switched off.
        /// </summary>
        public void SwitchSoundState()
        {
            if (IsSoundOn())
            {
                SetSoundOff();
            }
            else
            {
                SetSoundOn();
            }
        }

        public void SetSoundOn()
        {
            _userData.IsSoundOn = true;
        }

        public void SetSoundOff()
        {
            _userData.IsSoundOn = false;
        }

        /// <summary>
        /// The death sound starts 0.2 seconds after the call.
        /// </summary>
        public void PlayDeathSound()
        {
            if(!IsSoundOn())
                return;
            _deathSound.loop = false;
            _deathSound.PlayDelayed(0.2f);
        }

        public void PlaySwipeSound()
        {
            if (!IsSoundOn())
                return;
            _swipeSound.loop = false;
            _swipeSound.Play();
        }

        public void PlayJumpSound()
        {
            if (!IsSoundOn())
                return;
            _jumpSound.volume = 0.5f;
            _jumpSound.loop = false;
            _jumpSound.Play();
        }

        public void PlayBatSound()
        {
            if (!IsSoundOn())
                return;
            // Integer Random.Range excludes its upper bound, so this yields 0 or 1 and each bat
            // clip has an even chance. Either clip starts after a random delay between 0 and 0.7
            // seconds.
            if (Random.Range(0, 2) == 0)
            {
                _batSound.loop = false;
                _batSound.PlayDelayed(Random.Range(0, 0.7f));
            }
            else
            {
                _batPassSound.volume = 0.6f;
                _batPassSound.loop = false;
                _batPassSound.PlayDelayed(Random.Range(0, 0.7f));
            }
        }
        
        public void PlayFirePassSound()
        {
            if (!IsSoundOn())
                return;
            // A new request is dropped while the clip still plays, so rapid passes don't restart
            // or stack the sound. Each accepted play gets a random pitch between 0.92 and 1.2 for
            // variety.
            if (_firePassSound.isPlaying)
                return;
            var rand = Random.Range(0.92f, 1.2f);
            _firePassSound.pitch = rand;
            _firePassSound.volume = 0.4f;
            _firePassSound.loop = false;
            _firePassSound.Play();
        }

        /// <summary>
        /// Uses the same AudioSource as PlayFirePassSound, so while either pass sound is playing,
        /// both methods skip. Each call also resets that shared source's pitch and volume. Unlike
        /// the fire pass, playback starts after a random 0 to 0.2 second delay.
        /// </summary>
        public void PlayJugglerPassSound()
        {
            if (!IsSoundOn())
                return;
            if (_firePassSound.isPlaying)
                return;
            var rand = Random.Range(0.92f, 1.2f);
            _firePassSound.pitch = rand;
            _firePassSound.volume = 0.4f;
            _firePassSound.loop = false;
            _firePassSound.PlayDelayed(Random.Range(0f, 0.2f));
        }

        public void PlaySpiderPassSound()
        {
            if (!IsSoundOn())
                return;
            _spiderPassSound.volume = 0.7f;
            _spiderPassSound.loop = false;
            // The spider sound starts 1.9 seconds after the call.
            _spiderPassSound.PlayDelayed(1.9f);
        }

        #endregion
	}
}

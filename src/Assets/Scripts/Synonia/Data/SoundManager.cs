using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Synonia.Data
{
    /// <summary>
    /// Plays the named effects, the chain sound, the countdown ticking and the music, and keeps the
    /// player's sound and music switches in PlayerPrefs.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        private const string KeySoundEnabled = "SOUND_ENABLED";
        private const string KeyMusicEnabled = "MUSIC_ENABLED";

        // Found by name: "UIClick", "UINegativeClick", "LineDone", "MatchNewNumber", and the loops
        // "TicTac" and "Music".
        [SerializeField] private List<AudioClip> clips = new List<AudioClip>();
        // One note per chain length, rising as the chain grows; longer chains repeat the last.
        [SerializeField] private List<AudioClip> takeItemClips = new List<AudioClip>();

        private AudioSource soundSource;
        private AudioSource ticTacSource;
        private AudioSource musicSource;

        public bool IsSoundEnabled { get; private set; }
        public bool IsMusicEnabled { get; private set; }

        public event Action<bool> OnChangeEnabledSound;
        public event Action<bool> OnChangeEnabledMusic;

        private void Awake()
        {
            IsSoundEnabled = PlayerPrefs.GetInt(KeySoundEnabled, 1) == 1;
            IsMusicEnabled = PlayerPrefs.GetInt(KeyMusicEnabled, 1) == 1;

            // Separate sources, so stopping the ticking or the music never cuts an effect short.
            soundSource = gameObject.AddComponent<AudioSource>();
            ticTacSource = CreateLoopSource("TicTac");
            musicSource = CreateLoopSource("Music");

            if (IsMusicEnabled)
            {
                musicSource.Play();
            }
        }

        public void PlaySound(string soundName)
        {
            AudioClip clip = FindClip(soundName);
            if (IsSoundEnabled && clip != null)
            {
                soundSource.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// count is the chain length; 0 (a one-tile chain let go) plays nothing.
        /// </summary>
        public void PlayTakeItemSound(int count)
        {
            if (IsSoundEnabled && count > 0 && takeItemClips.Count > 0)
            {
                soundSource.PlayOneShot(takeItemClips[Math.Min(count, takeItemClips.Count) - 1]);
            }
        }

        /// <summary>
        /// Called every second of the last ten, so a loop already running is left alone.
        /// </summary>
        public void PlayTicTac()
        {
            if (IsSoundEnabled && !ticTacSource.isPlaying)
            {
                ticTacSource.Play();
            }
        }

        public void StopTicTac()
        {
            ticTacSource.Stop();
        }

        /// <summary>
        /// The settings sound button.
        /// </summary>
        public void ClickSound()
        {
            IsSoundEnabled = !IsSoundEnabled;
            PlayerPrefs.SetInt(KeySoundEnabled, IsSoundEnabled ? 1 : 0);
            PlayerPrefs.Save();

            if (!IsSoundEnabled)
            {
                StopTicTac();
            }

            if (OnChangeEnabledSound != null)
            {
                OnChangeEnabledSound(IsSoundEnabled);
            }

            PlaySound("UIClick");
        }

        /// <summary>
        /// The settings music button.
        /// </summary>
        public void ClickMusic()
        {
            IsMusicEnabled = !IsMusicEnabled;
            PlayerPrefs.SetInt(KeyMusicEnabled, IsMusicEnabled ? 1 : 0);
            PlayerPrefs.Save();

            if (IsMusicEnabled)
            {
                musicSource.Play();
            }
            else
            {
                musicSource.Stop();
            }

            if (OnChangeEnabledMusic != null)
            {
                OnChangeEnabledMusic(IsMusicEnabled);
            }

            PlaySound("UIClick");
        }

        private AudioSource CreateLoopSource(string clipName)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = FindClip(clipName);
            source.loop = true;
            return source;
        }

        private AudioClip FindClip(string clipName)
        {
            return clips.Find(clip => clip != null && clip.name == clipName);
        }
    }
}

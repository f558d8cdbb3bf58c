/*
 * Plays game audio: Init maps event ids from the DataProvider's audio event list to clips loaded
 * from Resources, and hangs all AudioSource components on one "AudioPlayer" GameObject. Source 0
 * carries background music and the later sources are a reusable pool for effects. The effects and
 * music on/off flags follow data bindings on the "gamedata" context. A music change also stops or
 * restarts source 0. Every play and stop call resolves its clip through GetEffectClip.
 */
using System;
using System.Collections.Generic;

using BrataRen.CityMerge.Data;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.Services;

using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.CityMerge.Audio
{
    public class AudioController : IProvider
    {
        /// <summary>
        /// Single GameObject that holds every AudioSource component created by CreateNewSource.
        /// </summary>
        private GameObject audioPlayer;
        /// <summary>
        /// Index 0 is the music source created in Init. Indices from 1 up are effect sources, added
        /// on demand and only cleared by Destroy.
        /// </summary>
        private List<AudioSource> audioSources;
        private Dictionary<string, AudioClip> audioEventMap;
        public static AudioController inst;
        private DataProvider dataProvider;

        private bool isSfxOn = true;
        private bool isMusicOn = true;

        private BindingObject sfxBinding = new BindingObject();
        private BindingObject musicBinding = new BindingObject();

        /// <summary>
        /// Creates and initialises the instance on first access. The DataProvider service and the
        /// "gamedata" context must already exist by then, because Init reads both.
        /// </summary>
        public static AudioController Inst
        {
            get
            {
                if (inst == null)
                {
                    inst = new AudioController();
                    inst.Init();
                }

                return inst;
            }
        }

        public void Init()
        {
            dataProvider = ServiceLocator.Instance.GetService<DataProvider>();
            AudioEventMapData eventMapData = dataProvider.GetAudioEventMap();
            audioEventMap = new Dictionary<string, AudioClip>();

            // Each clip loads from "Audio/" plus the event's filename. A missing clip is logged
            // and skipped, so its id later resolves to null. A repeated eventId makes
            // Dictionary.Add throw.
            foreach (AudioEvent eventItem in eventMapData.audioEvents)
            {
                AudioClip clip = Resources.Load<AudioClip>("Audio/" + eventItem.filename);
                if (clip != null)
                {
                    audioEventMap.Add(eventItem.eventId, clip);
                    Debug.Log(string.Format("Loaded file with eventId: {0} and name: {1}", eventItem.eventId, eventItem.filename));
                }
                else
                {
                    Debug.LogWarning(string.Format("Warning: Could not find audioclip with eventId: {0} and name: {1}", eventItem.eventId, eventItem.filename));
                }
            }

            audioPlayer = new GameObject("AudioPlayer");
            audioSources = new List<AudioSource>();

            // The first source created becomes index 0, which PlayBackgroundMusic and
            // StopBackgroundMusic read directly. It must exist before either is called.
            CreateNewSource();
            SetupBinding();
        }

        private void SetupBinding()
        {
            // "game.sfx" drives the effects flag and "game.bg" the music flag.
            sfxBinding.Init("game.sfx", ContextManager.Inst["gamedata"]);
            musicBinding.Init("game.bg", ContextManager.Inst["gamedata"]);

            sfxBinding.RegisterValueChangedListener((obj) =>
                {
                    isSfxOn = sfxBinding.GetValue<bool>();
                });

            musicBinding.RegisterValueChangedListener((obj) =>
                {
                    isMusicOn = musicBinding.GetValue<bool>();
                    // Stops or restarts whatever clip source 0 currently holds. When no source
                    // exists, GiveBackgroundSource creates one.
                    if (!isMusicOn)
                    {
                        AudioSource source = GiveBackgroundSource();
                        source.Stop();
                    }
                    else
                    {
                        AudioSource source = GiveBackgroundSource();
                        source.Play();
                    }
                });
        }

        /// <summary>
        /// Reflects only the effects flag. Music state is not considered.
        /// </summary>
        public bool IsMuted()
        {
            return !isSfxOn;
        }

        /// <summary>
        /// Flips only the local flag. The next change on the "game.sfx" binding overwrites it.
        /// </summary>
        public void ToggleAudio()
        {
            isSfxOn = !isSfxOn;
        }

        private AudioSource GiveBackgroundSource()
        {
            if (audioSources.Count > 0)
            {
                return audioSources[0];
            }

            return CreateNewSource();
        }

        private AudioSource GiveSource()
        {
            // Starts at 1 so the music source is never handed out. For example, with sources
            // [music, playing, idle], index 2 is reused. When every effect source is busy, a new
            // one is added.
            for (int it = 1; it < audioSources.Count; ++it)
            {
                if (!audioSources[it].isPlaying)
                {
                    return audioSources[it];
                }
            }

            return CreateNewSource();
        }

        private AudioSource CreateNewSource()
        {
            AudioSource audioSource = audioPlayer.AddComponent<AudioSource>();
            audioSources.Add(audioSource);
            return audioSource;
        }

        private void OnSfxSettingsChanged(object setting, object currentValue)
        {
            isSfxOn = (bool)currentValue;

            for (int it = 1; it < audioSources.Count; ++it)
            {
                if (audioSources[it].loop)
                {
                    if (isSfxOn)
                    {
                        audioSources[it].Play();
                    }
                    else
                    {
                        audioSources[it].Stop();
                    }
                }
            }
        }

        public void PlayEffect(string eventId, bool isLooping = false, float pitch = 1, float volume = 1)
        {
            // With effects off the request is dropped, not deferred, so a looping effect started
            // now will not begin when effects are turned back on.
            if (!isSfxOn)
            {
                return;
            }

            AudioClip clip = GetEffectClip(eventId);
            if (clip != null)
            {
                AudioSource source = GiveSource();
                source.volume = volume;
                source.loop = isLooping;
                source.pitch = pitch;
                source.clip = clip;
                source.Play();
            }
        }

        public void StopEffect(string eventId)
        {
            if (!isSfxOn)
            {
                return;
            }

            AudioClip clip = GetEffectClip(eventId);
            if (clip != null)
            {
                // Finds the first effect source holding this clip and stops only that one. Other
                // sources playing the same clip keep going. If no source matches, nothing happens.
                int it = 1;
                for (; it < audioSources.Count; ++it)
                {
                    if (audioSources[it].clip.Equals(clip))
                    {
                        break;
                    }
                }

                if (it >= audioSources.Count)
                {
                    return;
                }

                audioSources[it].Stop();
            }
        }

        public void PlayBackgroundMusic(string eventId, bool isLooping = true, float pitch = 1, float volume = 1)
        {
            // Source 0 is reconfigured even when music is off, so a later switch to on through the
            // binding starts this clip.
            AudioClip clip = GetEffectClip(eventId);

            if (clip != null)
            {
                AudioSource source = audioSources[0];
                source.volume = volume;
                source.loop = isLooping;
                source.pitch = pitch;
                source.clip = clip;
                if (isMusicOn)
                {
                    source.Play();
                }
            }
        }

        public void StopBackgroundMusic(string eventId, bool isLooping = true, float pitch = 1, float volume = 1)
        {
            AudioClip clip = GetEffectClip(eventId);

            if (clip != null)
            {
                // The clip and settings on source 0 are rewritten before stopping, so a later
                // music-on change restarts this clip.
                AudioSource source = audioSources[0];
                source.volume = volume;
                source.loop = isLooping;
                source.pitch = pitch;
                source.clip = clip;
                source.Stop();
            }
        }

        public void Awake()
        {

        }

        public void Start()
        {

        }

        public void Destroy()
        {
            // Destroying the GameObject also removes its AudioSource components. The static
            // instance is left set.
            audioSources.Clear();
            UnityEngine.Object.Destroy(audioPlayer);
        }

        public AudioClip GetEffectClip(string eventId)
        {
            // An unknown id logs a warning and yields null, and every caller then skips playback.
            if (!audioEventMap.ContainsKey(eventId))
            {
                Debug.LogWarning(string.Format("Warning: Audio with eventId:D {0} is not found.", eventId));
                return null;
            }

            return audioEventMap[eventId];
        }
    }
}

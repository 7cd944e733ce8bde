/*
 * Plays one-shot sound effects through a shared mixer group from a singleton, and maps a volume
 * slider to a mixer decibel parameter. Each play adds a new AudioSource to this GameObject and
 * removes it after the clip's length, so overlapping effects each get their own source.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace SoundRelated
{
    public class SoundEfxManager : MonoBehaviour
    {
        public static SoundEfxManager Instance { get; private set; }

        [SerializeField] private AudioClip[] SysSoundEfxList;
        [SerializeField] private AudioMixerGroup mixOutput;

        public float SoundExfVolume;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }
        }

        public void PlaySoundEfx(int sound_efx_code, float volume = 1f)
        {
            // The code is used as an index into SysSoundEfxList, so the order set in the inspector
            // decides which clip each code plays.
            PlaySoundEfx(SysSoundEfxList[sound_efx_code], volume);
        }

        public void PlaySoundEfx(AudioClip sound_efx_clip, float volume = 1f)
        {
            var obj = gameObject.AddComponent<AudioSource>();

            obj.clip = sound_efx_clip;
            obj.volume = volume;
            obj.outputAudioMixerGroup = mixOutput;
            obj.Play();

            Destroy(obj, sound_efx_clip.length);
        }

        public void UpdateSoundEfxVolume(float slider_volume)
        {
            SoundExfVolume = slider_volume;
            // Uses the same mapping as the music slider: 1 gives 0 dB, and 0 is clamped to -80 dB.
            float new_volume = 20 * Mathf.Log10(slider_volume);
            if (new_volume < -80)
            {
                new_volume = -80;
            }
            mixOutput.audioMixer.SetFloat("SoundEfxVolume", new_volume);
        }
    }
}

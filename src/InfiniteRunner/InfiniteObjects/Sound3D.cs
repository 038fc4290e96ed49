/*
 * Plays one assigned clip through the attached AudioSource when asked. Playback follows the audio
 * manager's SFX setting and an optional start delay. The source is paused and resumed along with
 * the game's pause event. If the AudioSource or AudioManager is missing, PlaySound does nothing.
 */
using InfiniteRunner.Game;
using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    public class Sound3D : MonoBehaviour
    {
        public AudioClip clip;
        public float sfxDelay;

        private AudioSource audioSource;
        private AudioManager audioManager;

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource != null)
                audioSource.clip = clip;

            audioManager = AudioManager.instance;
            GameManager.instance.OnPauseGame += GamePaused;
        }

        private void OnDestroy()
        {
            GameManager.instance.OnPauseGame -= GamePaused;
        }

        public void PlaySound()
        {
            if (audioManager == null || audioSource == null) return;

            if (audioManager.playAudio_SFX)
            {
                if (audioSource.clip != null)
                {
                    // sfxDelay is in seconds; PlayDelayed waits that long before the clip starts.
                    if (sfxDelay > 0f)
                        audioSource.PlayDelayed(sfxDelay);
                    else
                        audioSource.Play();
                }
            }
        }

        public bool IsPlaying()
        {
            // Reports false when there is no source or no clip.
            if (audioSource != null && audioSource.clip != null)
                return audioSource.isPlaying;

            return false;
        }

        private void GamePaused(bool paused)
        {
            if (audioSource == null) return;

            if (paused)
                audioSource.Pause();
            else
                audioSource.UnPause();
        }
    }
}

/*
 * Routes game audio through the AudioSource components on this GameObject: one for in-game music,
 * one for menu music, one for crowd noise and a pool of ten for effects, picked by their order in
 * Awake. Update walks the in-game playlist once a track ends. PlayInGameMusic and PlayMenuMusic
 * start or stop music through the FadeMaster volume ramp and keep the running fade so a later call
 * can cancel it. PlaySoundEffect takes pool sources round robin and records which source holds
 * each long or looping effect, so StopSoundEffect and ToggleSoundEffects can reach it. Mute
 * choices persist in PlayerPrefsX.
 */
using System.Collections;
using InfiniteRunner.Game.GUI;
using UnityEngine;

namespace InfiniteRunner.Game
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last AudioManager to wake is the one other code reaches.
        /// </summary>
        public static AudioManager instance;

        /// <summary>
        /// Read from PlayerPrefsX on every access, defaulting to true when nothing is stored; it is
        /// written only by ToggleSoundEffects when changePreference is true.
        /// </summary>
        public bool playAudio_SFX
        {
            get { return PlayerPrefsX.GetBool("prefs_playAudio_SFX", true); }
            set { PlayerPrefsX.SetBool("prefs_playAudio_SFX", value); }
        }

        /// <summary>
        /// Same pattern as playAudio_SFX; it is written only by ToggleMusic when changePreference
        /// is true.
        /// </summary>
        public bool playAudio_Music
        {
            get { return PlayerPrefsX.GetBool("prefs_playAudio_Music", true); }
            set { PlayerPrefsX.SetBool("prefs_playAudio_Music", value); }
        }

        /// <summary>
        /// Played in order by Update, wrapping to the start; ResetInGameMusic loads index 0, so the
        /// array needs at least one clip.
        /// </summary>
        public AudioClip[] backgroundMusic;
        public AudioClip objectHitVehicles;
        public AudioClip objectHitWood;
        public AudioClip objectHitMetal;
        public AudioClip objectHitWater;
        public AudioClip objectHitAbyssMale;
        public AudioClip objectHitAbyssFemale;
        public AudioClip coinCollection;
        public AudioClip magnetCollection;
        public AudioClip wingsCollection;
        public AudioClip doubleCoinCollection;
        public AudioClip doubleScoreCollection;
        public AudioClip skipassCollection;
        public AudioClip gameOver;

        public AudioClip guiActionButton;
        public AudioClip guiBackButton;
        public AudioClip guiNextButtonShop;
        public AudioClip guiMenuBackgroundMusic;
        public AudioClip guiButtonEquip;
        public AudioClip guiButtonBuy;
        public AudioClip powerUpUpgrade;

        public AudioClip crowdMenu;
        public AudioClip crowdGo;

        public AudioClip changeLane;
        public AudioClip joeyRampPipe;
        public AudioClip anukRampPipe;
        public AudioClip amakRampPipe;
        public AudioClip missxRampPipe;
        public AudioClip lukeRampPipe;
        public AudioClip shilaRampPipe;
        public AudioClip drenRampPipe;
        public AudioClip yetiRampPipe;

        public AudioClip jumpNormal;
        public AudioClip land;
        public AudioClip grindSnow;
        public AudioClip grindNoSnow;
        public AudioClip rampUp;
        public AudioClip ride;
        public AudioClip duck;

        public AudioClip startSceneWind;
        
        public AudioClip boardDrop;
        public AudioClip footsteps;

        public AudioClip highscoreEffect;
        public AudioClip highscoreCheering;

        /// <summary>
        /// backgroundMusicVolume is the fade-in target for both menu and in-game music;
        /// coinEffectsVolume replaces soundEffectsVolume for coin pickups only.
        /// </summary>
        public float backgroundMusicVolume;
        public float coinEffectsVolume;
        public float soundEffectsVolume;
        public float crowdMenuVolume;
        public float crowdGoVolume;

        private AudioSource inGameAudio;
        private AudioSource menuAudio;
        private AudioSource crowdAudio;
        /// <summary>
        /// Ten sources filled in Awake from components 3 to 12; PlaySoundEffect cycles through
        /// them.
        /// </summary>
        private AudioSource[] soundEffectsAudio;
        /// <summary>
        /// Index of the pool source used most recently; PlaySoundEffect advances it before use, so
        /// the first effect plays on slot 1.
        /// </summary>
        private int nextSoundEffectsAudioIndex = 0;
        /// <summary>
        /// Update increments this before picking a track, so it names the track that is playing,
        /// not the next one.
        /// </summary>
        private int currentSong = 0;
        /// <summary>
        /// While true, the next fade-in started by PlayInGameMusic waits 3.5 seconds; that start
        /// clears it and ResetInGameMusic sets it again.
        /// </summary>
        private bool isResetInGameAudio = true;
        /// <summary>
        /// Set by PlayInGameMusic(false) so Update does not start the next song while in-game music
        /// is paused.
        /// </summary>
        private bool isPauseInGameAudio = false;
        /// <summary>
        /// These five remember which pool source was last given to each tracked effect;
        /// PlaySoundEffect sets them, StopSoundEffect and ToggleSoundEffects read them. They stay
        /// set after the effect ends.
        /// </summary>
        private AudioSource grindAudio;
        private AudioSource duckAudio;
        private AudioSource rampAudio;
        private AudioSource rideAudio;
        private AudioSource startSceneWindAudio;

        /// <summary>
        /// Counts coins picked up less than 0.5 seconds apart, capped at 20; it raises the coin
        /// pitch and StopCoinGroupSound resets it.
        /// </summary>
        private int coinsCollectedInARow = 0;

        /// <summary>
        /// Handles of fades that a later call may need to stop; FadeMaster sets the matching one
        /// back to null when it finishes.
        /// </summary>
        private IEnumerator fadeMenu;
        private IEnumerator fadeInGame;

        private void Awake()
        {
            instance = this;

            // Needs at least 13 AudioSource components in this order on the GameObject; fewer
            // makes the indexing below throw.
            AudioSource[] audioSources = GetComponents<AudioSource>();
            inGameAudio = audioSources[0];
            menuAudio = audioSources[1];
            crowdAudio = audioSources[2];

            soundEffectsAudio = new AudioSource[10];
            soundEffectsAudio[0] = audioSources[3];
            soundEffectsAudio[1] = audioSources[4];
            soundEffectsAudio[2] = audioSources[5];
            soundEffectsAudio[3] = audioSources[6];
            soundEffectsAudio[4] = audioSources[7];
            soundEffectsAudio[5] = audioSources[8];
            soundEffectsAudio[6] = audioSources[9];
            soundEffectsAudio[7] = audioSources[10];
            soundEffectsAudio[8] = audioSources[11];
            soundEffectsAudio[9] = audioSources[12];

            // Menu music loops on its own, unlike in-game music, which Update advances track by
            // track.
            menuAudio.clip = guiMenuBackgroundMusic;
            menuAudio.loop = true;

            //if playerprefs say so, mute some components
            if (!playAudio_SFX) ToggleSoundEffects(false, true);
            // Passing false for changePreference keeps the stored choice as it was read. The
            // tracked effect sources are still null here, so only the crowd source, the pool and
            // the music sources get muted.
            if (!playAudio_Music) ToggleMusic(false, true);
        }

        private void Start()
        {
            // GamePaused then pauses or resumes the effect pool whenever OnPauseGame fires; the
            // handler is never removed.
            GameManager.instance.OnPauseGame += GamePaused;
        }

        private void Update()
        {
            // The next track starts only after the current in-game track has ended, menu music is
            // silent, music is not paused and the GUI reports in-game play.
            if (inGameAudio.isPlaying || menuAudio.isPlaying || isPauseInGameAudio || !GUIStateMachine.instance.IsInGame())
            {
                return;
            }

            //play next in game song if previous ends
            currentSong++;
            // With three songs, currentSong 2 becomes 3 and wraps to 0, so the first track plays
            // again.
            if (currentSong >= this.backgroundMusic.Length)
            {
                currentSong = 0;
            }

            inGameAudio.clip = backgroundMusic[currentSong];
            // Fades the new track in over 3 seconds, with no delay unless ResetInGameMusic ran
            // since the last start.
            PlayInGameMusic(true);
        }

        /// <summary>
        /// Stops in-game music and loads the first track so the next PlayInGameMusic(true) starts
        /// it after a 3.5 second silent delay; currentSong is left as is.
        /// </summary>
        public void ResetInGameMusic()
        {
            inGameAudio.Stop();
            inGameAudio.clip = backgroundMusic[0];
            isResetInGameAudio = true;
        }

        public void PlayInGameMusic(bool play)
        {
            if (!play)
            {
                isPauseInGameAudio = true;
            }
            else
            {
                isPauseInGameAudio = false;
            }

            // Pausing cancels a running fade-in so it stops raising the volume of the paused
            // source; clearing the handle lets a later start create a fresh fade.
            if (fadeInGame != null && !play)
            {
                StopCoroutine(fadeInGame);
                inGameAudio.Pause();
                fadeInGame = null;
            }

            // The fade is started before Play, and FadeMaster sets volume to 0 before its first
            // wait, so during the 3.5 second delay the track plays silently.
            if (play && !inGameAudio.isPlaying)
            {
                float delay = 0f;
                if (isResetInGameAudio)
                {
                    delay = 3.5f;
                }
                isResetInGameAudio = false;

                fadeInGame = FadeMaster(inGameAudio, 0f, backgroundMusicVolume, 3f, delay, true);
                StartCoroutine(fadeInGame);
                inGameAudio.Play();
            }
            else if (!play && inGameAudio.isPlaying)
            {
                inGameAudio.Pause();
            }
        }

        public void PlayMenuMusic(bool play)
        {
            // A menu fade still running is cancelled and the source paused first. Example:
            // PlayMenuMusic(true) during a fade-out pauses the source, isPlaying turns false, and
            // the branch below restarts it with a 10 second fade-in from 0.
            if (fadeMenu != null)
            {
                StopCoroutine(fadeMenu);
                menuAudio.Pause();
                fadeMenu = null;
            }

            if (play && !menuAudio.isPlaying)
            {
                // The fade-in handle is not kept in fadeMenu, so the cancel step above only ever
                // stops fade-outs.
                StartCoroutine(FadeMaster(menuAudio, 0f, backgroundMusicVolume, 10f, 0f, true));
                menuAudio.Play();
            }
            else if (!play && menuAudio.isPlaying)
            {
                // Fades from the current volume to 0 over 1 second; FadeMaster then pauses the
                // source because the target is below 0.01.
                fadeMenu = FadeMaster(menuAudio, menuAudio.volume, 0f, 1f, 0f, true);
                StartCoroutine(fadeMenu);
            }
        }

        //plays sound and gets next available audio source
        public void PlaySoundEffect(SoundEffects soundEffect, int pitchExtra = 0)
        {
            // Steps to the next slot and keeps stepping past busy sources. After ten steps the
            // index is back where it began, so if all ten are playing the new effect replaces the
            // one started by the previous call.
            int cnt = 0;
            do
            {
                nextSoundEffectsAudioIndex = (nextSoundEffectsAudioIndex + 1) % soundEffectsAudio.Length;
                cnt++;
                if (cnt >= 10) break;
            } while (soundEffectsAudio[nextSoundEffectsAudioIndex].isPlaying);

            AudioClip clipToPlay = null;
            // Defaults for most effects; the cases below override clip, pitch, volume or looping.
            float pitch = 1f;
            float volume = soundEffectsVolume;
            bool loop = false;

            switch (soundEffect)
            {
                case SoundEffects.ObjectHitVehicles:
                    clipToPlay = objectHitVehicles;
                    break;
                case SoundEffects.ObjectHitWood:
                    clipToPlay = objectHitWood;
                    break;
                case SoundEffects.ObjectHitMetal:
                    clipToPlay = objectHitMetal;
                    break;
                case SoundEffects.ObjectHitWater:
                    clipToPlay = objectHitWater;
                    break;
                case SoundEffects.ObjectHitAbyssMale:
                    clipToPlay = objectHitAbyssMale;
                    break;
                case SoundEffects.ObjectHitAbyssFemale:
                    clipToPlay = objectHitAbyssFemale;
                    break;
                case SoundEffects.CoinSoundEffect:
                    clipToPlay = coinCollection;
                    volume = coinEffectsVolume;
                    // Each coin within 0.5 seconds of the last raises pitch by 0.05 per earlier
                    // coin: 1.0, 1.05, 1.10 and so on, up to 2.0 once the counter reaches 20.
                    if (coinsCollectedInARow > 0)
                    {
                        // Cancelling the pending reset restarts the 0.5 second window, so a steady
                        // stream of coins keeps the chain going.
                        CancelInvoke("StopCoinGroupSound");
                        pitch = pitch + (0.05f * coinsCollectedInARow);
                    }
                    coinsCollectedInARow = Mathf.Min(coinsCollectedInARow += 1, 20);
                    Invoke("StopCoinGroupSound", 0.5f);
                    break;
                case SoundEffects.magnetCollection:
                    clipToPlay = magnetCollection;
                    break;
                case SoundEffects.wingsCollection:
                    clipToPlay = wingsCollection;
                    break;
                case SoundEffects.doubleCoinCollection:
                    clipToPlay = doubleCoinCollection;
                    break;
                case SoundEffects.doubleScoreCollection:
                    clipToPlay = doubleScoreCollection;
                    break;
                case SoundEffects.SkipassSoundEffect:
                    clipToPlay = skipassCollection;
                    break;
                case SoundEffects.GameOverSoundEffect:
                    clipToPlay = gameOver;
                    break;
                case SoundEffects.GUIButtonAction:
                    clipToPlay = guiActionButton;
                    break;
                case SoundEffects.GUIButtonBack:
                    clipToPlay = guiBackButton;
                    break;
                case SoundEffects.ChangeLane:
                    clipToPlay = changeLane;
                    break;
                case SoundEffects.JoeyRampPipe:
                    // Each ramp or pipe effect gets a random pitch between 0.7 and 0.95, so
                    // repeats sound slightly different.
                    pitch = Random.Range(0.7f, 0.95f);
                    clipToPlay = joeyRampPipe;
                    break;
                case SoundEffects.AnukRampPipe:
                    pitch = Random.Range(0.7f, 0.95f);
                    clipToPlay = anukRampPipe;
                    break;
                case SoundEffects.AmakRampPipe:
                    pitch = Random.Range(0.7f, 0.95f);
                    clipToPlay = amakRampPipe;
                    break;
                case SoundEffects.MissxRampPipe:
                    pitch = Random.Range(0.7f, 0.95f);
                    clipToPlay = missxRampPipe;
                    break;
                case SoundEffects.LukeRampPipe:
                    pitch = Random.Range(0.7f, 0.95f);
                    clipToPlay = lukeRampPipe;
                    break;
                case SoundEffects.ShilaRampPipe:
                    pitch = Random.Range(0.7f, 0.95f);
                    clipToPlay = shilaRampPipe;
                    break;
                case SoundEffects.DrenRampPipe:
                    pitch = Random.Range(0.7f, 0.95f);
                    clipToPlay = drenRampPipe;
                    volume *= 2;
                    break;
                case SoundEffects.YetiRampPipe:
                    pitch = Random.Range(0.7f, 0.95f);
                    clipToPlay = yetiRampPipe;
                    break;
                case SoundEffects.JumpNormal:
                    clipToPlay = jumpNormal;
                    break;
                case SoundEffects.Land:
                    clipToPlay = land;
                    // Landing plays at half the usual effect volume.
                    volume *= 0.5f;
                    break;
                // Both grind effects share grindAudio, so starting either one stops whichever
                // grind is playing before the new source is recorded.
                case SoundEffects.GrindSnow:
                    clipToPlay = grindSnow;
                    loop = true;
                    if (grindAudio != null)
                    {
                        StopSoundEffect(SoundEffects.GrindSnow);
                    }
                    grindAudio = soundEffectsAudio[nextSoundEffectsAudioIndex];
                    break;
                case SoundEffects.GrindNoSnow:
                    clipToPlay = grindNoSnow;
                    loop = true;
                    if (grindAudio != null)
                    {
                        StopSoundEffect(SoundEffects.GrindNoSnow);
                    }
                    grindAudio = soundEffectsAudio[nextSoundEffectsAudioIndex];
                    break;
                // RampUp does not loop but is still tracked so it can be stopped and muted.
                case SoundEffects.RampUp:
                    clipToPlay = rampUp;
                    if (rampAudio != null)
                    {
                        StopSoundEffect(SoundEffects.RampUp);
                    }
                    rampAudio = soundEffectsAudio[nextSoundEffectsAudioIndex];
                    break;
                case SoundEffects.Ride:
                    clipToPlay = ride;
                    loop = true;
                    if (rideAudio != null)
                    {
                        StopSoundEffect(SoundEffects.Ride);
                    }
                    rideAudio = soundEffectsAudio[nextSoundEffectsAudioIndex];
                    break;
                case SoundEffects.Duck:
                    clipToPlay = duck;
                    loop = true;
                    if (duckAudio != null)
                    {
                        StopSoundEffect(SoundEffects.Duck);
                    }
                    duckAudio = soundEffectsAudio[nextSoundEffectsAudioIndex];
                    break;
                case SoundEffects.StartSceneWind:
                    clipToPlay = startSceneWind;
                    // Wind uses a fixed volume of 0.8, ignoring soundEffectsVolume.
                    volume = 0.8f;
                    if (startSceneWindAudio != null)
                    {
                        StopSoundEffect(SoundEffects.StartSceneWind);
                    }
                    startSceneWindAudio = soundEffectsAudio[nextSoundEffectsAudioIndex];
                    break;
                case SoundEffects.BoardDrop:
                    clipToPlay = boardDrop;
                    break;
                case SoundEffects.Footsteps:
                    clipToPlay = footsteps;
                    break;
                case SoundEffects.GUINextButtonShop:
                    clipToPlay = guiNextButtonShop;
                    break;
                case SoundEffects.GUIMenuBackgroundMusic:
                    clipToPlay = guiMenuBackgroundMusic;
                    break;
                case SoundEffects.GUIButtonEquip:
                    clipToPlay = guiButtonEquip;
                    break;
                case SoundEffects.GUIButtonBuy:
                    clipToPlay = guiButtonBuy;
                    break;
                case SoundEffects.PowerUpUpgrade:
                    clipToPlay = powerUpUpgrade;
                    break;
                case SoundEffects.HighscoreEffect:
                    clipToPlay = highscoreEffect;
                    break;
                case SoundEffects.HighscoreCheering:
                    clipToPlay = highscoreCheering;
                    break;
                // Values with no case here, such as CrowdMenu and CrowdGo, which belong to
                // PlayCrowd, play nothing, though the pool index has already moved.
                default:
                    return;
            }

            // Every setting is assigned each time because the pooled source may still hold the
            // loop, pitch or volume of an earlier effect.
            soundEffectsAudio[nextSoundEffectsAudioIndex].clip = clipToPlay;
            soundEffectsAudio[nextSoundEffectsAudioIndex].volume = volume;
            soundEffectsAudio[nextSoundEffectsAudioIndex].pitch = pitch;
            soundEffectsAudio[nextSoundEffectsAudioIndex].loop = loop;

            // The source keeps its mute flag, so while effects are turned off the new effect plays
            // silently.
            soundEffectsAudio[nextSoundEffectsAudioIndex].Play();
        }

        /// <summary>
        /// Only the tracked effects can be stopped; any other value returns, and a tracked effect
        /// that never played finds a null source.
        /// </summary>
        public void StopSoundEffect(SoundEffects soundEffect)
        {
            AudioSource source = null;
            switch (soundEffect)
            {
                case SoundEffects.GrindSnow:
                case SoundEffects.GrindNoSnow:
                    source = grindAudio;
                    break;
                case SoundEffects.Duck:
                    source = duckAudio;
                    break;
                case SoundEffects.RampUp:
                    source = rampAudio;
                    break;
                case SoundEffects.Ride:
                    source = rideAudio;
                    break;
                case SoundEffects.StartSceneWind:
                    source = startSceneWindAudio;
                    break;
                default:
                    return;
            }

            if (source == null)
            {
                return;
            }

            source.Stop();
        }

        /// <summary>
        /// Uses the dedicated crowd source, not the pool. CrowdMenu fades in from 0 over 3 seconds
        /// and loops; CrowdGo fades from crowdMenuVolume to crowdGoVolume over 6 seconds and plays
        /// once. These fades are not stored, so one can still be running when the next begins.
        /// </summary>
        public void PlayCrowd(SoundEffects soundEffect)
        {
            AudioClip clipToPlay = null;
            bool loop = false;

            switch (soundEffect)
            {
                case SoundEffects.CrowdMenu:
                    clipToPlay = crowdMenu;
                    loop = true;
                    StartCoroutine(FadeMaster(crowdAudio, 0, crowdMenuVolume, 3, 0, true));
                    break;
                case SoundEffects.CrowdGo:
                    clipToPlay = crowdGo;
                    loop = false;
                    StartCoroutine(FadeMaster(crowdAudio, crowdMenuVolume, crowdGoVolume, 6, 0, true));
                    break;
                default:
                    return;
            }

            crowdAudio.loop = loop;
            crowdAudio.clip = clipToPlay;
            crowdAudio.Play();
        }

        /// <summary>
        /// Called by name through Invoke 0.5 seconds after the last coin, so renaming it breaks the
        /// string calls in PlaySoundEffect.
        /// </summary>
        private void StopCoinGroupSound()
        {
            coinsCollectedInARow = 0;
        }

        /// <summary>
        /// Ramps volume linearly at delta per second: 0 to 0.6 over 3 seconds gives 0.2 per second.
        /// It sets the start volume at once, waits out the delay, then adds delta times the real
        /// elapsed time at each frame end. With ignoreTimestep it uses Time.realtimeSinceStartup,
        /// which Time.timeScale does not change.
        /// </summary>
        private IEnumerator FadeMaster(AudioSource audio, float startVolume, float targetVolume, float duration, float delay, bool ignoreTimestep = true)
        {
            float delta = (targetVolume - startVolume) / duration;
            audio.volume = startVolume;

            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            float lastTime = ignoreTimestep ? Time.realtimeSinceStartup : Time.timeSinceLevelLoad;

            // Runs until the volume reaches or passes the target; when start equals target, delta
            // is 0 and the loop is skipped.
            while ((delta > 0 && (audio.volume < targetVolume)) || (delta < 0 && (audio.volume > targetVolume)))
            {
                float currentTime = ignoreTimestep ? Time.realtimeSinceStartup : Time.timeSinceLevelLoad;
                float deltaTime = currentTime - lastTime;

                audio.volume = Mathf.Clamp01(audio.volume + (delta * deltaTime));

                lastTime = currentTime;
                yield return wait;
            }

            // Snaps to the exact target because the last step can overshoot it or stop short when
            // clamped to 0..1.
            audio.volume = targetVolume;
            // A fade to near 0 also pauses the source, so isPlaying turns false; for menu music
            // this lets Update start in-game tracks.
            if (System.Math.Abs(targetVolume) < 0.01f)
            {
                audio.Pause();
            }

            // Clears only the handle that belongs to this source; crowd fades have no handle to
            // clear.
            if (audio.GetInstanceID() == menuAudio.GetInstanceID())
            {
                fadeMenu = null;
            }
            else if (audio.GetInstanceID() == inGameAudio.GetInstanceID())
            {
                fadeInGame = null;
            }
        }

        /// <summary>
        /// On pause every pool source is paused except those holding the action or back button
        /// clip, so menu clicks still sound while paused; on resume every source is unpaused.
        /// </summary>
        private void GamePaused(bool paused)
        {
            if (paused)
            {
                foreach (AudioSource source in soundEffectsAudio)
                {
                    if (source != null && source.clip != null && source.clip.GetInstanceID() != guiActionButton.GetInstanceID() && source.clip.GetInstanceID() != guiBackButton.GetInstanceID())
                    {
                        source.Pause();
                    }
                }
            }
            else
            {
                foreach (AudioSource source in soundEffectsAudio)
                {
                    source.UnPause();
                }
            }
        }

        /// <summary>
        /// Mutes or unmutes the crowd source, the tracked effect sources and every pool source, and
        /// saves the choice when changePreference is true. The tracked sources belong to the pool,
        /// so they are set twice. Music sources are untouched.
        /// </summary>
        public void ToggleSoundEffects(bool play, bool changePreference = true)
        {
            if (!play)
            {
                if (crowdAudio != null) crowdAudio.mute = true;
                if (grindAudio != null) grindAudio.mute = true;
                if (duckAudio != null) duckAudio.mute = true;
                if (rampAudio != null) rampAudio.mute = true;
                if (rideAudio != null) rideAudio.mute = true;
                if (startSceneWindAudio != null) startSceneWindAudio.mute = true;
            }
            else
            {
                if (crowdAudio != null) crowdAudio.mute = false;
                if (grindAudio != null) grindAudio.mute = false;
                if (duckAudio != null) duckAudio.mute = false;
                if (rampAudio != null) rampAudio.mute = false;
                if (rideAudio != null) rideAudio.mute = false;
                if (startSceneWindAudio != null) startSceneWindAudio.mute = false;
            }

            if (changePreference) playAudio_SFX = play;

            foreach (AudioSource source in soundEffectsAudio)
            {
                if (!play)
                {
                    source.mute = true;
                }
                else
                {
                    source.mute = false;
                }
            }
        }

        /// <summary>
        /// Muting does not stop playback: muted tracks keep playing and still count as playing in
        /// Update.
        /// </summary>
        public void ToggleMusic(bool play, bool changePreference = true)
        {
            if (!play)
            {
                menuAudio.mute = true;
                inGameAudio.mute = true;
            }
            else
            {
                menuAudio.mute = false;
                inGameAudio.mute = false;
            }

            if (changePreference) playAudio_Music = play;
        }

        /// <summary>
        /// Sets and saves both preferences in one call.
        /// </summary>
        public void ToggleBothMusicAndSFX(bool play)
        {
            ToggleSoundEffects(play, true);
            ToggleMusic(play, true);
        }
    }

}

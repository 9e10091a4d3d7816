/*
 * Plays the looping menu or game music clip through AudioController by name, each with a
 * half-second fade-in; the two Is* checks ask whether that clip is currently playing.
 */
using UnityEngine;

public class AudioManager : Singleton<AudioManager> {
    public AudioManager() {
    }
    
    public void Initialize() {
        PlayMenu();
    }

    public bool IsMenuMusic() {
        return AudioController.IsPlaying("Music_MenuLoop1");
    }

    public bool IsGameMusic() {
        return AudioController.IsPlaying("Music_GameLoop1");
    }

    public void PlayMenu() {
        AudioController.PlayMusic("Music_MenuLoop1").FadeIn(0.5f);
    }

    public void PlayeGame() {
        AudioController.PlayMusic("Music_GameLoop1").FadeIn(0.5f);
    }
}

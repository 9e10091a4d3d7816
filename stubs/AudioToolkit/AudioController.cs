// Stand-in for ClockStone's Audio Toolkit (AudioController): not the library; nothing is heard.
// It keeps which sounds play, by name and category, and which categories are paused. A sound plays from Play until it is stopped (Stop, StopAll, AudioObject.Stop, a
// stopping FadeOut, or PlayMusic replacing the music); fades and delays take no time.
// Categories: PlayMusic and names starting "Music_" -> "Music"; names holding "AmbianceLoop" ->
// "Ambiance"; any other name -> "SFX".
using System.Collections.Generic;
using UnityEngine;

public static class AudioController {
    private const string MUSIC = "Music";

    private static readonly List<AudioObject> _playing = new List<AudioObject>();
    private static readonly HashSet<string> _pausedCategories = new HashSet<string>();

    static AudioController() {
        Engine.Resetting += OnResetting;
    }

    // true while a sound of that name plays and its category is not paused
    public static bool IsPlaying(string audioID) {
        foreach (AudioObject audioObject in _playing) {
            if (audioObject.audioID == audioID && !_pausedCategories.Contains(audioObject.category)) {
                return true;
            }
        }
        return false;
    }

    public static AudioObject Play(string audioID) {
        return Start(audioID, CategoryOf(audioID));
    }

    public static AudioObject Play(string audioID, Transform parentObj) {
        return Play(audioID);
    }

    public static AudioObject Play(string audioID, Vector3 worldPosition) {
        return Play(audioID);
    }

    public static AudioObject Play(string audioID, float volume, float delay, float startTime = 0f) {
        return Play(audioID);
    }

    public static AudioObject Play(string audioID, Transform parentObj, float volume, float delay, float startTime) {
        return Play(audioID);
    }

    // the music plays alone: whatever music played before stops
    public static AudioObject PlayMusic(string audioID) {
        StopWhere(audioObject => audioObject.category == MUSIC);
        return Start(audioID, MUSIC);
    }

    public static void Stop(string audioID) {
        StopWhere(audioObject => audioObject.audioID == audioID);
    }

    public static void Stop(string audioID, float fadeOutLength) {
        Stop(audioID);
    }

    public static void StopAll(float fadeOutLength) {
        StopWhere(audioObject => true);
    }

    public static void PauseCategory(string categoryName) {
        _pausedCategories.Add(categoryName);
    }

    public static void UnpauseCategory(string categoryName) {
        _pausedCategories.Remove(categoryName);
    }

    // nothing is heard, so a volume changes nothing
    public static void SetCategoryVolume(string categoryName, float volume) {
    }

    internal static void Remove(AudioObject audioObject) {
        _playing.Remove(audioObject);
    }

    private static AudioObject Start(string audioID, string category) {
        AudioObject audioObject = new AudioObject(audioID, category);
        _playing.Add(audioObject);
        return audioObject;
    }

    private static string CategoryOf(string audioID) {
        if (audioID.StartsWith("Music_")) {
            return MUSIC;
        }
        return audioID.Contains("AmbianceLoop") ? "Ambiance" : "SFX";
    }

    private static void StopWhere(System.Predicate<AudioObject> match) {
        foreach (AudioObject audioObject in _playing.FindAll(match)) {
            audioObject.Stop();
        }
    }

    private static void OnResetting() {
        StopWhere(audioObject => true);
        _pausedCategories.Clear();
    }
}

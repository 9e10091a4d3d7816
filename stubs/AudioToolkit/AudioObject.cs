// Stand-in for ClockStone's Audio Toolkit (AudioObject): not the library; one playing sound as
// AudioController keeps it (nothing is heard). Fades take no time.
public class AudioObject {
    internal readonly string audioID;
    internal readonly string category;
    internal bool stopped;

    internal AudioObject(string audioID, string category) {
        this.audioID = audioID;
        this.category = category;
    }

    public void FadeIn(float fadeInTime) {
    }

    // with stopAfterFadeOut false the sound goes on (silent) until stopped
    public void FadeOut(float fadeOutLength, bool stopAfterFadeOut, float startToFadeTime) {
        if (stopAfterFadeOut) {
            Stop();
        }
    }

    public void Stop() {
        if (!stopped) {
            stopped = true;
            AudioController.Remove(this);
        }
    }
}

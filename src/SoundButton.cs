/*
 * Plays a click sound when the attached Button is pressed. The chosen SoundList name is passed as
 * the sound identifier.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour
{
    private const float TIME_BETWEEN_PLAY = 0.1f;

    private enum SoundList
    {
        UI_ButtonPress,
        UI_ButtonPressSpecial
    }

    private Button _button;
    [SerializeField]
    private SoundList _playableSound;
    private float _lastTimePlayed;

    private void Awake()
    {
        if (_button == null)
        {
            _button = GetComponent<Button>();
        }
        _button.onClick.AddListener(PlaySound);
        _lastTimePlayed = 0;
    }

    private void PlaySound()
    {
        // Presses closer together than 0.1 unscaled seconds are ignored. Because the last-play
        // time starts at 0, no press plays until that much time has passed since startup.
        if (Time.unscaledTime - _lastTimePlayed >= TIME_BETWEEN_PLAY)
        {
            AudioController.Play(_playableSound.ToString());
            _lastTimePlayed = Time.unscaledTime;
        }
    }
}

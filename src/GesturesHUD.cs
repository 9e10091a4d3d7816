/*
 * Shows one gesture animation at a time from a fixed set of animation objects, and keeps a
 * registry of gesture panels keyed by their runtime type. DisplayGesture maps each Gesture value
 * to a fixed slot in _gestureAnimations, toggles that object and its circle timer, and records the
 * slot in _activeGestureIndex. HideCurrentGesture and UpdateShownTimeCircleSize then act on that
 * recorded slot. Panels are deactivated and registered in Awake, so GetGesture works only after
 * that. Finish deactivates every animation and finishes every panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Visual representation of the gesture combos
/// </summary>
public class GesturesHUD : PanelBase
{
    /// <summary>
    /// Slot order matters: DisplayGesture indexes slots 0 to 8 in the order of its switch cases,
    /// from SwipeLeft at 0 to SwipeRight_TopRight at 8.
    /// </summary>
    [SerializeField] GestureAnimationHUD[] _gestureAnimations;
    [SerializeField] PanelBase[] _gesturesPanels;

    /// <summary>
    /// Null when no gesture is shown; DisplayGesture sets it, and HideCurrentGesture or any hide
    /// through DisplayGesture clears it.
    /// </summary>
    int? _activeGestureIndex;
    Dictionary<Type, PanelBase> _gestures = new Dictionary<Type, PanelBase>();



    private void Awake()
    {
        //initialize gesture panels
        foreach (PanelBase gesturePanel in _gesturesPanels)
        {
            gesturePanel.gameObject.SetActive(false);
            // Keyed by the concrete runtime type, so two panels of the same class make
            // Dictionary.Add throw an ArgumentException.
            _gestures.Add(gesturePanel.GetType(), gesturePanel);
        }
    }
    public T GetGesture<T>() where T : PanelBase
    {
        // Looks up by exact type T. A type not registered in Awake throws KeyNotFoundException,
        // and a base type will not match a derived panel.
        return (T)_gestures[typeof(T)];
    }
    public void ShowGesture(Gesture gesture, bool showCircleTimer = false)
    {
        DisplayGesture(gesture, true, showCircleTimer);
    }
    public void HideGesture(Gesture gesture)
    {
        DisplayGesture(gesture, false, false);
    }
    public void HideCurrentGesture()
    {
        if (_activeGestureIndex == null)
        {
            Debug.LogError("Gesture index is null");
            return;
        }

        // Turns the timer off before deactivating the object, then clears the index so that a
        // second call only logs an error.
        _gestureAnimations[_activeGestureIndex.Value].HideCircleTimer();
        _gestureAnimations[_activeGestureIndex.Value].gameObject.SetActive(false);
        _activeGestureIndex = null;
    }
    /// <summary>
    /// A Gesture value with no case here changes nothing, including the index.
    /// </summary>
    public void DisplayGesture(Gesture gesture, bool showGesture, bool showCircleTimer)
    {
        switch (gesture)
        {
            case Gesture.SwipeLeft:

                // Showing records slot 0, while hiding clears the index whichever slot was active.
                // Each case changes only its own animation and leaves other slots as they are.
                if (showGesture) _activeGestureIndex = 0;
                else _activeGestureIndex = null;

                _gestureAnimations[0].DisplayCircleTimer(showCircleTimer);
                _gestureAnimations[0].gameObject.SetActive(showGesture);
                break;

            case Gesture.SwipeRight:

                if (showGesture) _activeGestureIndex = 1;
                else _activeGestureIndex = null;

                _gestureAnimations[1].DisplayCircleTimer(showCircleTimer);
                _gestureAnimations[1].gameObject.SetActive(showGesture);
                break;

            case Gesture.SwipeDown:

                if (showGesture) _activeGestureIndex = 2;
                else _activeGestureIndex = null;

                _gestureAnimations[2].DisplayCircleTimer(showCircleTimer);
                _gestureAnimations[2].gameObject.SetActive(showGesture);
                break;

            case Gesture.SwipeUp:

                if (showGesture) _activeGestureIndex = 3;
                else _activeGestureIndex = null;

                _gestureAnimations[3].DisplayCircleTimer(showCircleTimer);
                _gestureAnimations[3].gameObject.SetActive(showGesture);
                break;

            case Gesture.HoldRight:

                if (showGesture) _activeGestureIndex = 4;
                else _activeGestureIndex = null;

                _gestureAnimations[4].DisplayCircleTimer(showCircleTimer);
                _gestureAnimations[4].gameObject.SetActive(showGesture);
                break;

            case Gesture.HoldLeft:

                if (showGesture) _activeGestureIndex = 5;
                else _activeGestureIndex = null;

                _gestureAnimations[5].DisplayCircleTimer(showCircleTimer);
                _gestureAnimations[5].gameObject.SetActive(showGesture);
                break;
            case Gesture.SwipeLeftStraight:

                if (showGesture) _activeGestureIndex = 6;
                else _activeGestureIndex = null;

                _gestureAnimations[6].DisplayCircleTimer(showCircleTimer);
                _gestureAnimations[6].gameObject.SetActive(showGesture);
                break;
            case Gesture.SwipeRightStraight:
                if (showGesture) _activeGestureIndex = 7;
                else _activeGestureIndex = null;

                _gestureAnimations[7].DisplayCircleTimer(showCircleTimer);
                _gestureAnimations[7].gameObject.SetActive(showGesture);
                break;

            case Gesture.SwipeRight_TopRight:
                if (showGesture) _activeGestureIndex = 8;
                else _activeGestureIndex = null;

                _gestureAnimations[8].DisplayCircleTimer(showCircleTimer);
                _gestureAnimations[8].gameObject.SetActive(showGesture);
                break;
        }
    }
    public void UpdateShownTimeCircleSize(float normalisedVal)
    {
        if (_activeGestureIndex == null)
        {
            Debug.LogError("Gesture index is null");
            return;
        }

        // normalisedVal is passed unchanged to the active slot's timer; with no gesture shown this
        // only logs an error.
        _gestureAnimations[_activeGestureIndex.Value].SetCircleTimerSize(normalisedVal);
    }
    public override void Finish()
    {
        base.Finish();

        // Does not reset _activeGestureIndex; every animation object is deactivated and each
        // gesture panel gets its own Finish call.
        foreach (var animation in _gestureAnimations)
        {
            animation.gameObject.SetActive(false);
        }

        foreach (var panel in _gesturesPanels)
        {
            panel.Finish();
        }
    }
}

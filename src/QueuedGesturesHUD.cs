/*
 * Shows a queue of gesture prompts under one shared countdown and steps through them in order.
 * Initialize builds one prefab instance per recognised gesture and must run before Show, which
 * highlights the first prompt. HideCurrentGesture advances to the next prompt, and UpdateGestures,
 * called each frame by the owner, drains the timer and hides the whole panel at zero. Hide
 * destroys every instance, so a new queue needs a new Initialize.
 */
using UnityEngine;
using System.Collections.Generic;

public class QueuedGesturesHUD : PanelBase
{

    [SerializeField] GameObject[] _gestures;
    /// <summary>
    /// Holds the instantiated prompts in queue order; _pos indexes into it as the current gesture.
    /// </summary>
    private List<GestureAnimationHUD> _gesturesList = new List<GestureAnimationHUD> ();
    private float _totalTime;
    private float _currentTime;
    private bool _showing;
    private bool _affetedByTimeScale;
    private int _pos;

    public void Initialize(Gesture[] queue, float timer, bool affetedByTimeScale = false){
        _pos = 0;
		_affetedByTimeScale = affetedByTimeScale;
        _totalTime = timer;
        _currentTime = timer;
        _showing = false;
        _gesturesList.Clear();
        // Gestures that FindGesture doesn't map are skipped, so the list can be shorter than the
        // queue and _pos counts only the prompts actually built.
        for (int i = 0; i < queue.Length; i++) {
            GestureAnimationHUD gestureHUD = FindGesture (queue [i]);
			if (gestureHUD != null) {
				gestureHUD.transform.SetParent(transform, false);
				_gesturesList.Add (gestureHUD);
			}
		}
	}

	public override void Show(){
		base.Show ();
        _showing = true;
        for (int i = 0; i < _gesturesList.Count; i++) {
            _gesturesList[i].Show();
        }
		_gesturesList [0].Highlight (true);
	}	

	public override void Hide(){
        _totalTime = 0;
        _showing = false;
        for (int i = 0; i < _gesturesList.Count; i++) {
            _gesturesList[i].Hide();
            Destroy(_gesturesList[i].gameObject);
        }
        _gesturesList.Clear();
		base.Hide ();
	}

    /// <summary>
    /// Once the last prompt is hidden, _pos equals the list count and further calls do nothing.
    /// </summary>
    public void HideCurrentGesture()
    {
        if (_pos < _gesturesList.Count)
        {
            _gesturesList[_pos].SpecialHide();
            _pos++;
            if (_pos < _gesturesList.Count)
            {
                _gesturesList[_pos].Highlight(true);
            }

        }
    }

    public void UpdateGestures() {
        if (_showing) {
			if (_affetedByTimeScale) {
				_currentTime -= Time.deltaTime;
			} else {
				if (Time.timeScale != 0) {
					_currentTime -= Time.deltaTime/Time.timeScale;
				}
			}
            // part falls from 1 towards 0 as the timer drains, e.g. 1.5 s left of 3 gives 0.5, and
            // every prompt receives the same value.
            float part = _currentTime / _totalTime;
            for (int i = 0; i < _gesturesList.Count; i++)
            {
                _gesturesList[i].UpdateTime(part);
            }
            if (_currentTime <= 0) {
                Hide();
			}
		}
	}

	public Gesture GetCurrentGesture(){
        return _gesturesList[_pos].gesture;
	}

	private GestureAnimationHUD FindGesture(Gesture gesture){

		// Each gesture maps to a fixed slot of _gestures, so the inspector array must hold the
		// prefabs in exactly this order.
		switch (gesture) {
			case Gesture.SwipeDown:				
				return GameObject.Instantiate (_gestures [0]).GetComponent<GestureAnimationHUD> ();
			case Gesture.SwipeLeft:				
				return GameObject.Instantiate (_gestures [1]).GetComponent<GestureAnimationHUD> ();
			case Gesture.SwipeLeft_TopLeft:				
				return GameObject.Instantiate (_gestures [2]).GetComponent<GestureAnimationHUD> ();
			case Gesture.SwipeLeftStraight:				
				return GameObject.Instantiate (_gestures [3]).GetComponent<GestureAnimationHUD> ();
			case Gesture.SwipeRight:				
				return GameObject.Instantiate (_gestures [4]).GetComponent<GestureAnimationHUD> ();
			case Gesture.SwipeRight_TopRight:				
				return GameObject.Instantiate (_gestures [5]).GetComponent<GestureAnimationHUD> ();
			case Gesture.SwipeRightStraight:				
				return GameObject.Instantiate (_gestures [6]).GetComponent<GestureAnimationHUD> ();
			case Gesture.SwipeUp:				
				return GameObject.Instantiate (_gestures [7]).GetComponent<GestureAnimationHUD> ();
		}
		return null;
	}
}

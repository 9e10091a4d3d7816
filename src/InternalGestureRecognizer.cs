/*
 * Recognises a chain of swipes from one touch stream. A TouchKit any-touch recogniser over a
 * screen rectangle passes each move to the current InternalSwipe, which answers in progress,
 * completed or failed. A completed step hands its end point to the next step as that step's start
 * point and raises gestureStateCompleted. The last step raises gestureCompleteEvent and rewinds to
 * the first step, and any failure raises gestureFailedEvent. IsNeededTouchBetweenGestures decides
 * whether a new touch is needed before matching again, and IsListOfGestures keeps the reached step
 * across failures and lifted fingers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InternalGestureRecognizer {


	private TKAnyTouchRecognizer _anyTouch;
	private List<InternalSwipe>  _gestureList = new List<InternalSwipe>();

	/// <summary>
	/// Index of the step being matched; CompleteState only advances it while it is below the last
	/// index, so it stays inside _gestureList.
	/// </summary>
	private int     _currentGesture     = 0;
	private bool    _gestureInProgress  = false;
	private bool    _isListOfGestures   = false;
	/// <summary>
	/// UpdateGesture ignores moves while this is false, which is how a finished or failed gesture
	/// waits for a fresh touch.
	/// </summary>
	private bool    _touched            = false;
	private Vector3 _startLocation      = Vector3.zero;
	private Vector3 _endLocation        = Vector3.zero;
	private bool    _isNeededTouchBetweenGestures   = true;


	public event Action<InternalGestureRecognizer> gestureStateCompleted;
	public event Action<InternalGestureRecognizer> gestureCompleteEvent;
	public event Action<InternalGestureRecognizer> gestureFailedEvent;

	public InternalGestureRecognizer(InternalSwipeParameters[] list, TKRect rect) {
		_anyTouch = new TKAnyTouchRecognizer(rect);
		_anyTouch.onEnteredEvent += TouchStarted;
		_anyTouch.onMovedEvent += TouchMoved;
		_anyTouch.onExitedEvent += TouchEnded;
		TouchKit.addGestureRecognizer(_anyTouch);
		for(int i = 0; i < list.Length; i++) {
			_gestureList.Add(new InternalSwipe(list[i].direction, list[i].distance, list[i].variance));
		}
	}

	/// <summary>
	/// Listens over the whole screen, from (0,0) to Screen.width by Screen.height.
	/// </summary>
	public InternalGestureRecognizer(InternalSwipeParameters[] list)
		: this(list, new TKRect(0, 0, Screen.width, Screen.height)) {	}

	public Vector3 StartLocation	{ get { return _startLocation; } }
	public Vector3 EndLocation		{ get { return _endLocation; } }

	public bool IsNeededTouchBetweenGestures {
		get { return _isNeededTouchBetweenGestures; }
		set { _isNeededTouchBetweenGestures = value; }
	}

	public bool IsListOfGestures {
		get { return _isListOfGestures; }
		set { _isListOfGestures = value; }
	}

	#region Logic


	private void InitGesture() {
		_gestureInProgress = true;
		if(_gestureList.Count > _currentGesture) {
			_gestureList[_currentGesture].StartPoint = _startLocation;
		}
	}


	private void CompleteState() {
		// With three steps, completing step 0 or 1 advances to the next step, and completing step
		// 2 finishes the whole gesture.
		if(_currentGesture < _gestureList.Count - 1) {
			_currentGesture++;
			_gestureList[_currentGesture].StartPoint = _gestureList[_currentGesture - 1].LastPoint;
			if(gestureStateCompleted != null) {
				gestureStateCompleted(this);
			}
		} else {
			CompleteGesture();
		}
	}

	private void CompleteGesture() {
		_gestureInProgress = false;
		_endLocation = _gestureList[_currentGesture].LastPoint;
		if(gestureCompleteEvent != null) { gestureCompleteEvent(this); }

		_currentGesture = 0;

		if(_isNeededTouchBetweenGestures) {
			_touched = false;
		} else {
			// Without a required touch, matching restarts at once from where the gesture ended, so
			// a single stroke can repeat the gesture.
			_startLocation = _endLocation;
			InitGesture();
		}
	}

	private void FailedGesture() {
		if(_gestureInProgress) {
			_gestureInProgress = false;
			_endLocation = _gestureList[_currentGesture].LastPoint;
			if(gestureFailedEvent != null) { gestureFailedEvent(this); }

			// In list mode the reached step is kept, so the next attempt resumes from it instead
			// of from step 0.
			if(!_isListOfGestures) { _currentGesture = 0; }

			if(_isNeededTouchBetweenGestures) {
				_touched = false;
			} else {
				_startLocation = _endLocation;
				InitGesture();
			}
		}
	}

	void TouchStarted(TKAnyTouchRecognizer anyTouch) {
		_touched = true;
		_startLocation = anyTouch.touchLocation();
		InitGesture();
	}

	void TouchMoved(TKAnyTouchRecognizer anyTouch) {
		UpdateGesture();
	}

	void TouchEnded(TKAnyTouchRecognizer anyTouch) {
		_touched = false;
		// Lifting the finger fails a single gesture that is in progress, but in list mode progress
		// survives the lift.
		if(!_isListOfGestures) { FailedGesture(); }
	}


	void UpdateGesture() {
		if(_gestureList.Count > 0 && _touched) {
			InternalSwipe.InternalGestureState result = _gestureList[_currentGesture].UpdateGesture(_anyTouch.touchLocation());

			if(result == InternalSwipe.InternalGestureState.completed) {
				CompleteState();
			}
			else if(result == InternalSwipe.InternalGestureState.failed) {
				FailedGesture();
			}
		}
	}

	#endregion
}

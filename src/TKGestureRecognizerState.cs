/*
 * Gesture recognizer states with explicit values 0 to 4; FailedOrEnded covers both outcomes in one
 * state.
 */
using UnityEngine;

public enum TKGestureRecognizerState
{
	Possible = 0,
	Began = 1,
	FailedOrEnded = 2,
	RecognizedAndStillRecognizing = 3,
	Recognized = 4,
}

/*
 * Judges one swipe step from its start point and the latest touch position, answering in progress,
 * completed or failed. Pixel offsets are divided by TouchKit's ScreenPixelsPerCm, so distance and
 * the straight-direction variance share that unit. Straight directions test one axis against
 * distance and the other axis against variance. Diagonals wait until the scaled stroke length
 * passes distance, then check the quadrant and the angle to 45 degrees. Once a result is decided,
 * the position is kept as LastPoint so the caller can chain it into the next step.
 */
using UnityEngine;


/// <summary>
/// Plain holder for one step's settings; InternalGestureRecognizer's constructor copies these
/// values into new InternalSwipe instances.
/// </summary>
public class InternalSwipeParameters {
	public InternalSwipe.InternalSwipeDirection direction;
	public float distance;
	public float variance;

	public InternalSwipeParameters(InternalSwipe.InternalSwipeDirection direction, float distance, float variance) {
		this.direction = direction;
		this.distance = distance;
		this.variance = variance;
	}
}


public class InternalSwipe {

	public enum InternalGestureState {
		inProgress  = 0,
		completed   = 1,
		failed      = 2
	}

	public enum InternalSwipeDirection {
		Left        = 0, 
		Right       = 1,
		Up          = 3, 
		Down        = 4,
		UpLeft      = 5,
		UpRight     = 6,
		DownLeft    = 7,
		DownRight   = 8
	}

	private InternalSwipeParameters _swipeParameters;
	private Vector3 _startPoint = Vector3.zero;
	private Vector3 _lastPoint = Vector3.zero;

	public InternalSwipe(InternalSwipeDirection direction, float distance, float variance) {
		_swipeParameters = new InternalSwipeParameters(direction, distance, variance);
	}

	public Vector3 StartPoint {
		get { return _startPoint; }
		set { _startPoint = value; }
	}
	public Vector3 LastPoint  { get { return _lastPoint; } }

	public InternalSwipeDirection Direction { get { return _swipeParameters.direction; } }

	#region Logic
	/// <summary>
	/// Completion is tested before failure, so a stroke that already covers distance in the right
	/// sign completes even if it drifted past variance on the other axis. Example for Left with
	/// distance 2, variance 0.5 and 100 px per cm: start x 500 and current x 200 give 3 &gt; 2
	/// leftwards, so the step completes; a 60 px rightward move gives 0.6 &gt; 0.5, so it fails.
	/// </summary>
	private InternalGestureState CheckForSwipeCompletion(Vector3 currentPosition) {
		float distXAxisMM = Mathf.Abs(_startPoint.x - currentPosition.x) / TouchKit.instance.ScreenPixelsPerCm;
		float distYAxisMM = Mathf.Abs(_startPoint.y - currentPosition.y) / TouchKit.instance.ScreenPixelsPerCm;
		InternalGestureState result = InternalGestureState.inProgress;

		Vector3 director = Vector3.zero;

		switch(_swipeParameters.direction) {
			case InternalSwipeDirection.Left:
				if(distXAxisMM > _swipeParameters.distance && _startPoint.x > currentPosition.x) { result = InternalGestureState.completed; }
				else if(distYAxisMM > _swipeParameters.variance || (distXAxisMM > _swipeParameters.variance && _startPoint.x < currentPosition.x)) { result = InternalGestureState.failed; }
				break;
			case InternalSwipeDirection.Right:
				if(distXAxisMM > _swipeParameters.distance && _startPoint.x < currentPosition.x) { result = InternalGestureState.completed; }
				else if(distYAxisMM > _swipeParameters.variance || (distXAxisMM > _swipeParameters.variance && _startPoint.x > currentPosition.x)) { result = InternalGestureState.failed; }
				break;
			case InternalSwipeDirection.Up:
				if(distYAxisMM > _swipeParameters.distance && _startPoint.y < currentPosition.y) { result = InternalGestureState.completed; }
				else if(distXAxisMM > _swipeParameters.variance || (distYAxisMM > _swipeParameters.variance && _startPoint.y > currentPosition.y)) { result = InternalGestureState.failed; }
				break;
			case InternalSwipeDirection.Down:
				if(distYAxisMM > _swipeParameters.distance && _startPoint.y > currentPosition.y) { result = InternalGestureState.completed; }
				else if(distXAxisMM > _swipeParameters.variance || (distYAxisMM > _swipeParameters.variance && _startPoint.y < currentPosition.y)) { result = InternalGestureState.failed; }
				break;
			// Diagonals stay in progress until director.magnitude * 0.75 divided by pixels per cm
			// exceeds distance; after that the step either completes or fails. Example: dx 300 and
			// dy 100 px at 100 px per cm give 316 * 0.75 / 100 = 2.37.
			case InternalSwipeDirection.UpLeft:
				director = CalculateCurrentDirector(currentPosition);						// Director

				if((director.magnitude * 0.75f) / TouchKit.instance.ScreenPixelsPerCm > _swipeParameters.distance) {					// Distance deadzone
					if(_startPoint.x > currentPosition.x && _startPoint.y < currentPosition.y &&
						CalculateDiagonalVariance(director)) {									// direcction deadzone
						result = InternalGestureState.completed;							// Finalize with variance and distance
					} else {
						result = InternalGestureState.failed;
					}
				}
				break;
			case InternalSwipeDirection.UpRight:
				director = CalculateCurrentDirector(currentPosition);						// Director

				if((director.magnitude * 0.75f) / TouchKit.instance.ScreenPixelsPerCm > _swipeParameters.distance) {					// Distance deadzone
					if(_startPoint.x < currentPosition.x && _startPoint.y < currentPosition.y &&
						CalculateDiagonalVariance(director)) {									// direcction deadzone
						result = InternalGestureState.completed;				// Finalize with variance and distance
					} else {
						result = InternalGestureState.failed;
					}
				}
				break;
			case InternalSwipeDirection.DownLeft:
				director = CalculateCurrentDirector(currentPosition);						// Director

				if((director.magnitude * 0.75f) / TouchKit.instance.ScreenPixelsPerCm > _swipeParameters.distance) {					// Distance deadzone
					if(_startPoint.x > currentPosition.x && _startPoint.y > currentPosition.y &&
						CalculateDiagonalVariance(director)) {									// direcction deadzone
						result = InternalGestureState.completed;				// Finalize with variance and distance
					} else {
						result = InternalGestureState.failed;
					}
				}
				break;
			case InternalSwipeDirection.DownRight:
				director = CalculateCurrentDirector(currentPosition);						// Director

				if((director.magnitude * 0.75f) / TouchKit.instance.ScreenPixelsPerCm > _swipeParameters.distance) {					// Distance deadzone
					if(_startPoint.x < currentPosition.x && _startPoint.y > currentPosition.y &&
						CalculateDiagonalVariance(director)) {									// direcction deadzone
						result = InternalGestureState.completed;				// Finalize with variance and distance
					} else {
						result = InternalGestureState.failed;
					}
				}
				break;
		}

		// Only a decided result moves _lastPoint, so LastPoint holds the position that completed
		// or failed the step.
		if(result != InternalGestureState.inProgress) { _lastPoint = currentPosition; }

		return result;
	}


	/// <summary>
	/// Can be called on every touch move; StartPoint must be set first, as
	/// InternalGestureRecognizer does.
	/// </summary>
	public InternalGestureState UpdateGesture(Vector3 currentPosition) {
		return CheckForSwipeCompletion(currentPosition);
	}
	#endregion

	#region - Auxiliars
	/// <summary>
	/// Offsets are absolute per axis, so the result always lies in the positive quadrant and the
	/// sign checks in CheckForSwipeCompletion carry the direction.
	/// </summary>
	private Vector3 CalculateCurrentDirector(Vector3 currentPosition) {
		return new Vector3(
			Mathf.Abs(StartPoint.x - currentPosition.x),
			Mathf.Abs(StartPoint.y - currentPosition.y),
			Mathf.Abs(StartPoint.z - currentPosition.z)
			);
	}

	/// <summary>
	/// Vector2.Angle returns degrees, so for diagonals variance is a maximum angle, not a distance.
	/// The normalised director loses z on conversion and is compared with the 45-degree unit
	/// vector; both components are non-negative, so the angle lies between 0 and 45. Example: dx
	/// 300 and dy 100 sit 26.6 degrees off the diagonal, which is accepted when variance is 30.
	/// </summary>
	private bool CalculateDiagonalVariance(Vector3 director) {
		Vector2 normalizedDirection = director.normalized;
		Vector2 desiredDir = new Vector2(1.0f * Mathf.Cos((Mathf.PI) / 4), 1.0f * Mathf.Cos((Mathf.PI) / 4));
		float angle = Vector2.Angle(normalizedDirection, desiredDir);
		if(angle > _swipeParameters.variance) { return false; }
		return true;
	}
	#endregion
}

/*
 * Tap recogniser that raises OnTouchBegan as soon as a touch starts, then runs normal tap
 * recognition.
 */
using System;
using System.Collections.Generic;

public class FastTapRecogniser : TKTapRecognizer {
	

	public event Action OnTouchBegan;

	internal override bool touchesBegan (List<TKTouch> touches) {
		if(OnTouchBegan != null) { OnTouchBegan(); }
		return base.touchesBegan(touches);
	}
}

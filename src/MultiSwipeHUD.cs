/*
 * Shows a queue of four directional swipes and steps through them one at a time. Initialize maps
 * each gesture to a Direction and prepares every swipe element. Show starts at the first swipe
 * with only its timer visible. HideCurrentGesture hides the current swipe and passes the timer to
 * the next, until the last one hides the whole HUD.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiSwipeHUD : PanelBase
{
    [SerializeField] Swipe[] _swipeHUDS;

    int _currentSwipe = -1;
    Direction[] _directions;
    Gesture[] _gestures;

    public void Initialize(Gesture[] queue, float timer)
    {
        // Any queue not exactly four long is ignored and the previous state is kept; the loop
        // reads queue[i] for every swipe element.
        if (queue.Length != 4) return;

        _currentSwipe = -1;

        _directions = new Direction[_swipeHUDS.Length];
        _gestures = queue;

        for (int i = 0; i < _swipeHUDS.Length; i++)
        {
            Direction direction;
            switch (queue[i])
            {
                case Gesture.SwipeDown:
                    direction = Direction.Down;
                    break;
                case Gesture.SwipeUp:
                    direction = Direction.Up;
                    break;
                case Gesture.SwipeLeftStraight:
                    direction = Direction.Left;
                    break;
                case Gesture.SwipeRightStraight:
                    direction = Direction.Right;
                    break;
                // Unmapped gestures fall back to Up and log an error.
                default:
                    direction = Direction.Up;
                    Debug.LogError("MultiSwipeHUD.Initialize() - Direction " + queue[i] + " not found");
                    break;
            }

            _directions[i] = direction;
            _swipeHUDS[i].SetDirection(direction);
            _swipeHUDS[i].SetTimeout(timer);
            _swipeHUDS[i].Init();
            _swipeHUDS[i].Hide();
        }
      
    }

    public override void Show()
    {
        base.Show();

        _currentSwipe = 0;

        for (int i = 0; i < _swipeHUDS.Length; i++)
        {
            if (i != 0) _swipeHUDS[i].showTimer = false;
            _swipeHUDS[i].Show(_directions[i]);
        }
    }

    public void HideCurrentGesture(bool success)
    {
        if (_currentSwipe == -1) return;

        _swipeHUDS[_currentSwipe].Hide(success);

        if (_currentSwipe < _swipeHUDS.Length - 1)
        {
            _currentSwipe++;
            _swipeHUDS[_currentSwipe].showTimer = true;
        }
        else
        {
            // After the last swipe the index returns to -1, so later calls do nothing until Show.
            _currentSwipe = -1;
            Hide();
        }
        
    }

    public Gesture GetCurrentGesture()
    {
        if (_currentSwipe != -1)
        {
            return _gestures[_currentSwipe];
        }

        // With no swipe in progress this returns SwipeDown, the same value as a real SwipeDown
        // entry.
        return Gesture.SwipeDown;
    }
}

/*
 * Swipe hint that orients the inherited swipe graphic for an up or down gesture and, while shown,
 * sweeps _rotateSquare back and forth through a 140-degree arc at 125 degrees per second.
 * SetDirection stores the direction that Show(bool) and Update both read, so it must run before
 * Show. Show(bool) snaps the square to its start angle and arms rotation, Update advances it each
 * frame, and Hide disarms it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CurvedSwipeLeft : Swipe 
{
    #region Constants
    // Up to down
    const float MAX_VALUE = 70;
    // Down to up
    const float MIN_VALUE = 290;
    #endregion

    #region Variables
    // Local rotation speed in degrees
    const float ROT_SPEED = 125;
    bool _rotate;
    [SerializeField] Transform _rotateSquare;
    /// <summary>
    /// Count means no direction yet: neither branch in Show or Update matches it, so the square
    /// gets no start angle and Update rotates by zero.
    /// </summary>
    private Direction _direction = Direction.Count;
    #endregion

    #region Public methods
    public void Show(bool rotate)
    {
        // Calls Swipe.Show directly; calling Show() here would loop back through the override
        // below.
        base.Show();

        if(_direction == Direction.Down)
        {
            _rotateSquare.localEulerAngles = new Vector3(0, 0, MAX_VALUE);
        }
        else if (_direction == Direction.Up)
        {
            _rotateSquare.localEulerAngles = new Vector3(0, 0, MIN_VALUE);
        }

        _rotate = rotate;
    }
    #endregion

    #region Override methods
    public override void Show()
    {
        Show(true);
    }

    public override void Hide()
    {
        base.Hide();
        _rotate = false;
    }

    public override void SetDirection(Direction direction)
    {
        _direction = direction;
        switch (direction)
        {
            case Direction.Up:
                // Up mirrors the graphic horizontally without rotation, while Down keeps normal
                // scale and turns it 270 degrees.
                _swipeTransform.localScale = new Vector3(-1, 1, 1);
                _swipeTransform.localEulerAngles = Vector3.zero;
                break;
            case Direction.Down:
                _swipeTransform.localEulerAngles = new Vector3(0, 0, 270);
                _swipeTransform.localScale = new Vector3(1, 1, 1);
                break;
        }
    }
    #endregion

    #region Update
    void Update()
    {
        if (!_rotate)
            return;

        float dir = 0;

        if (_direction == Direction.Down)
        {
            dir = -1;

            // Euler angles read back in 0–360, so the Down sweep from 70 runs down through 0 to
            // 290; one frame below 290 it lands inside [70, 290] and snaps back to 70, about 1.1 s
            // per sweep.
            if (_rotateSquare.localEulerAngles.z >= MAX_VALUE)
            {
                if(_rotateSquare.localEulerAngles.z <= MIN_VALUE)
                {
                    _rotateSquare.localEulerAngles = new Vector3(0, 0, MAX_VALUE);
                }
            }
        }
        else if (_direction == Direction.Up)
        {
            dir = 1;

            // Up is the mirror case: it starts at 290, climbs through 360 and 0 to 70, and once
            // past 70 falls inside the band and snaps back to 290.
            if (_rotateSquare.localEulerAngles.z >= MAX_VALUE)
            {
                if (_rotateSquare.localEulerAngles.z <= MIN_VALUE)
                {
                    _rotateSquare.localEulerAngles = new Vector3(0, 0, MIN_VALUE);
                }
            }
        }

        _rotateSquare.Rotate(new Vector3(0, 0, ROT_SPEED * Time.deltaTime * dir));
    }
    #endregion
}

/*
 * Swipe hint for the opposite side of the screen: SetDirection mirrors or rotates the inherited
 * swipe graphic and stores the direction, Show(bool) snaps _rotateSquare to a start angle and arms
 * rotation, Update sweeps it through a 140-degree arc at 125 degrees per second, and Hide disarms
 * it. SetDirection must run before Show, since with the initial Direction.Count neither Show nor
 * Update picks a start angle or a turning sign.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CurvedSwipeRight : Swipe 
{
    #region Constants
    /// <summary>
    /// The two bounds are swapped relative to the left-hand hint, so Down starts at 290 and Up at
    /// 70.
    /// </summary>
    const float MAX_VALUE = 290;
    const float MIN_VALUE = 70;
    #endregion

    #region Variables
    // Local rotation speed in degrees
    const float ROT_SPEED = 125;
    bool _rotate;
    [SerializeField] Transform _rotateSquare;
    private Direction _direction = Direction.Count;
    #endregion

    #region Public methods
    public void Show(bool rotate)
    {
        // Calls Swipe.Show directly so the parameterless override below does not recurse.
        base.Show();

        if (_direction == Direction.Down)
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
                _swipeTransform.localScale = Vector3.one;
                _swipeTransform.localEulerAngles = Vector3.zero;
                break;
            case Direction.Down:
                // Down mirrors the graphic horizontally and turns it 90 degrees; Up restores
                // normal scale and zero rotation.
                _swipeTransform.localScale = new Vector3(-1, 1, 1);
                _swipeTransform.localEulerAngles = new Vector3(0, 0, 90);
                break;
        }
    }
    #endregion

    #region Update
    void Update()
    {
        if (_rotate)
        {
            float dir = 0;
            if (_direction == Direction.Down)
            {
                dir = 1;

                // Down turns positively from 290 through 360 and 0 up to 70; the first frame past
                // 70 is inside [70, 290] and snaps back to 290.
                if (_rotateSquare.localEulerAngles.z >= MIN_VALUE)
                {
                    if (_rotateSquare.localEulerAngles.z <= MAX_VALUE)
                    {
                        _rotateSquare.localEulerAngles = new Vector3(0, 0, MAX_VALUE);
                    }
                }
            }
            else if (_direction == Direction.Up)
            {
                dir = -1;
                // Up turns negatively from 70 through 0 down to 290; the first frame below 290 is
                // inside the band and snaps back to 70.
                if (_rotateSquare.localEulerAngles.z >= MIN_VALUE)
                {
                    if (_rotateSquare.localEulerAngles.z <= MAX_VALUE)
                    {
                        _rotateSquare.localEulerAngles = new Vector3(0, 0, MIN_VALUE);
                    }
                }
            }

            _rotateSquare.Rotate(new Vector3(0, 0, ROT_SPEED * Time.deltaTime * dir));
        }
    }
    #endregion
}

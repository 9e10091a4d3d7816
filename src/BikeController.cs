using UnityEngine;

/// <summary>
/// Bike controller.
/// </summary>
public class BikeController : UnitBehaviour
{
    /// <summary>
    /// The animator.
    /// </summary>
    private Animator _animator;

    /// <summary>
    /// The move hash key.
    /// </summary>
    private readonly int _moveHash = Animator.StringToHash("Move");

    /// <summary>
    /// The aux hash key.
    /// </summary>
    private readonly int _auxHash = Animator.StringToHash("Aux");

    /// <summary>
    /// Gets the animator, looking it up in the children on first use.
    /// </summary>
    private Animator Animator
    {
        get
        {
            if (_animator == null)
            {
                // The lookup runs again while no child Animator is found, and is cached once one
                // is.
                _animator = GetComponentInChildren<Animator>();
            }
            return _animator;
        }
    }

    /// <summary>
    /// Move the specified speed.
    /// </summary>
    /// <param name="speed">Speed.</param>
    public void Move(float speed)
	{
		Animator.SetFloat (_moveHash, speed);
	}

    /// <summary>
    /// Sets the aux.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetAux(int value)
	{
		// Aux values used here: 0 reset, 1 win, 2 lose, 3 left, 4 right; they must match the
		// animator's transitions.
		Animator.SetInteger (_auxHash, value);
	}

    /// <summary>
    /// Sets the win.
    /// </summary>
    public void SetWin()
    {
        SetAux(1);
    }

    /// <summary>
    /// Sets the lose.
    /// </summary>
    public void SetLose()
    {
        SetAux(2);
    }

    /// <summary>
    /// Switchs the left.
    /// </summary>
    public void SwitchLeft()
    {
        SetAux(3);
    }

    /// <summary>
    /// Switchs the right.
    /// </summary>
    public void SwitchRight()
    {
        SetAux(4);
    }

    /// <summary>
    /// Resets the aux.
    /// </summary>
    public void ResetAux()
    {
        SetAux(0);
    }
}

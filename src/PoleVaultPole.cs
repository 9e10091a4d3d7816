/*
 * The pole object animates alongside the avatar. Awake wraps the Animator on the same GameObject,
 * and every GoTo or speed call forwards to that wrapper.
 */
using UnityEngine;

public class PoleVaultPole : UnitBehaviour
{
    /// <summary>
    /// Base for every pole vault phase. It keeps the PoleVault instance that created it, so
    /// subclasses can drive animation, UI and scoring.
    /// </summary>
    [SerializeField] Transform _model;

	PoleVaultPoleAnimator _animMgr;

	private void Awake()
	{
		_animMgr = new PoleVaultPoleAnimator();
		_animMgr.Init(GetComponent<Animator>());
	}

    public void Reset()
    {
        // Re-parents the pole under _model and zeroes its local pose, so it moves with the model
        // from the start of the round.
        transform.SetParent(_model);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }


    public void GoToIdle()
    {
		_animMgr.GoToIdle();
    }

    public void GoToPrepareMove()
    {
        _animMgr.GoToPrepareMove();
    }

    public void GoToMove()
    {
        _animMgr.GoToMove();
    }

    public void GoToJump()
    {
        _animMgr.GoToJump();
    }

	public void GoToBendAndSpring()
	{
        _animMgr.GoToBendAndSpring();
	}

    public void SetMoveSpeed(float speed)
    {
        _animMgr.SetMoveSpeed(speed);
    }
}

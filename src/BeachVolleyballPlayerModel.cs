/*
 * Wraps one court avatar. Reset builds its animation controller, and Update watches the current
 * animator state to play a landing sound and emit 20 dust particles once in each pass through Jump
 * or Spike.
 */
using UnityEngine;

public class BeachVolleyballPlayerModel : PlayerModel
{

	[SerializeField] private ParticleSystem _dirtyParticles;
	
	private BeachVolleyballAnimationController _modelAnimator;

	public BeachVolleyballAnimationController ModelAnimator
	{
		get { return _modelAnimator;}
	}

	/// <summary>
	/// Jump and Spike share these flags; both reset whenever either state is below its threshold,
	/// so each pass fires once.
	/// </summary>
	private bool _audioOn  = false;
	private bool _emitted = false;
	
	public readonly int JumpHash = Animator.StringToHash("Jump");
	public readonly int SpikeHash = Animator.StringToHash("Spike");

	public override void Reset()
	{
		base.Reset();
		// Every Reset builds a new controller bound to this model's Avatar.
		_modelAnimator = new BeachVolleyballAnimationController();
		_modelAnimator.Initialize(Avatar);
		_modelAnimator.SetAnimSpeed(1);
	}

	public void EmitDirtyParticles(){
		_dirtyParticles.Emit(20);
	}

	private void Update()
	{
		AnimatorStateInfo stateInfo = _modelAnimator.GetCurrentState();
		if(stateInfo.shortNameHash == JumpHash)
		{
			// Landing effects fire from 0.45 of Jump, and from 0.48 of Spike below.
			if(stateInfo.normalizedTime >= .45f) {
				if(!_audioOn){
					AudioController.Play("Shared_JumpLand", transform );
					_audioOn = true;
				}

				if(!_emitted) {
					EmitDirtyParticles();
					_emitted = true;
				}
			
			}
			else {
				_audioOn = false;
				_emitted = false;
			}
		}
		else if(stateInfo.shortNameHash == SpikeHash)
		{
			if(stateInfo.normalizedTime>=.48f){
				if(!_audioOn){
					AudioController.Play("Shared_JumpLand", transform );
					_audioOn = true;
				}

				if(!_emitted) {
					EmitDirtyParticles();
					_emitted = true;
				}
			
			}
			else {
				_audioOn = false;
				_emitted = false;
			}
		}
	}

}

/*
 * Animates a skinned mesh by sweeping the weights of its first five blend shapes together from 0
 * to 100 and back, at _speed weight units per second.
 */
using UnityEngine;

public class WinSocksAnimation : MonoBehaviour {

	#region Private data

	private const float MAX_VAL = 100f;

	private SkinnedMeshRenderer _sock;

	private float _currentVal;
	private float _accum = 0; 	

	#endregion
	#region Inspector variables

	[SerializeField]
	private float _speed = 560;

    #endregion
    #region Mono methods

    protected void Awake()
	{
		_sock = GetComponent<SkinnedMeshRenderer> ();
	}

	protected void Update()
	{
		UpdateAnimation ();
	}

    #endregion
    #region Public methods

    public void UpdateAnimation()
	{
		_accum += Time.deltaTime * _speed;
		// With speed 560 a full 0 to 100 to 0 cycle takes 200/560 ≈ 0.36 s.
		_currentVal = Mathf.PingPong( _accum, MAX_VAL );

		for (int i = 0; i < 5; ++i) {
			_sock.SetBlendShapeWeight (i, _currentVal);
		}
	}

    #endregion
}

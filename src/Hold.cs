/*
 * Panel that hides itself after a timeout: Show loads the countdown from _timeOut, Update
 * subtracts frame time every frame, and Hide is called once it reaches zero.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Hold : PanelBase 
{
	#region Constants
	private const float DefaultTimeout = 1F;
	#endregion
    #region Variables
    float _timeOut;
    float _timer;
    #endregion
    #region Override methods
    public override void Init()
    {
        _timeOut = DefaultTimeout;
        base.Init();
	}

	public override void Show()
    {
        _timer = _timeOut;
		base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }
    #endregion

    #region Public methods
    public void SetTimeout(float timeout = DefaultTimeout)
    {
        // Read only by Show, so SetTimeout(2) followed by Show hides the panel about 2 s later.
        _timeOut = timeout;
    }
    #endregion

    #region Update
    void Update()
    {
        _timer -= Time.deltaTime;

        if (_timer <= 0)
            Hide();
    }
    #endregion
}

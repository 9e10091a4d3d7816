/*
 * Runs IState objects, updating each active one per Update call until its UpdateState returns
 * true, then finishing it. Finishing a state first runs the finish actions and then sends the
 * waiting states registered for its runtime type. Each of those lists is used once and then
 * dropped. Registrations are keyed by type, not instance, so any finishing state of that type
 * triggers them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StateMachine
{
	#region Private members

	/// <summary>
	/// Key is the type of the state that must finish first; values are states to send when it does.
	/// </summary>
	private Dictionary<Type, List<IState>> _waitingStates;
	/// <summary>
	/// Key is the type of the state whose finish runs these actions.
	/// </summary>
	private Dictionary<Type, List<Action>> _onFinishStates;
	private List<IState> _activeStates;
	private IState _activeState;

	#endregion
	#region Public Methods

	public StateMachine ()
	{
		_waitingStates = new Dictionary<Type, List<IState>> ();
		_onFinishStates = new Dictionary<Type, List<Action>> ();
		_activeStates = new List<IState> ();
	}

	public void Update ()
	{
		int length = _activeStates.Count;

		if (length == 0)
			return;

		// Iterates backwards over a copy, because a finishing state, and states its finish actions
		// finish, are removed from the list during the loop; a state removed so is not updated.
		var states = _activeStates.ToArray ();
		for (int i = length - 1; i >= 0; i--) {
			var state = states [i];
			
			if (HasState (state) && state.UpdateState ())
				FinishRunningState (state);
		}

		if (_activeState != null) {
			if (_activeState.UpdateState ())
				FinishRunningState (_activeState);
		}

	}

	public bool HasState (IState state)
	{
		return _activeStates.Contains (state);
	}

	public bool HasAppendedStates ()
	{
		return _waitingStates.Count > 0;
	}

	/// <summary>
	/// Returns false, without calling InitState again, if this instance is already active.
	/// </summary>
	public bool SendState (IState state)
	{
		if (!HasState (state)) {
			_activeStates.Add (state);
			state.InitState ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// stateB starts on the first finish of any state with stateA's type, even a different
	/// instance.
	/// </summary>
	public void AppendState (IState stateA, IState stateB)
	{
		var stateType = stateA.GetType ();
		List<IState> states;

		if (!_waitingStates.TryGetValue (stateType, out states)) {
			states = new List<IState> ();
			_waitingStates [stateType] = states;
		}

		states.Add (stateB);
	}

	public void AddStateFinishEvent (IState state, Action action)
	{
		var stateType = state.GetType ();
		List<Action> actions;

		if (!_onFinishStates.TryGetValue (stateType, out actions)) {
			actions = new List<Action> ();
			_onFinishStates [stateType] = actions;
		}

		actions.Add (action);
	}

	public void FinishState (IState state)
	{
		if (HasState (state))
			FinishRunningState (state);
	}

	/// <summary>
	/// Calls FinishState on each active state but runs no finish actions and sends no waiting
	/// states; both registries are discarded.
	/// </summary>
	public void FinishAllStates ()
	{
		for (int i = 0; i < _activeStates.Count; ++i) {
			_activeStates [i].FinishState ();
		}
		_activeStates.Clear ();

		_waitingStates.Clear ();
		_onFinishStates.Clear ();
	}

	#endregion

	#region Private Methdos

	private void SendAwaitingStates (Type stateType)
	{
		List<IState> states;
		if (_waitingStates.TryGetValue (stateType, out states)) {

			foreach (var state in states)
				SendState (state);

			_waitingStates.Remove (stateType);
		}
	}

	private void OnFinishStates (Type stateType)
	{
		List<Action> actions;
		
		if (_onFinishStates.TryGetValue (stateType, out actions)) {
			
			foreach (var action in actions) {
				// Null actions are skipped rather than throwing.
				if (action != null)
					action ();
			}
			
			_onFinishStates.Remove (stateType);
		}
	}

	/// <summary>
	/// Removal comes before the callbacks, so HasState is false inside them and the same instance
	/// can be sent again.
	/// </summary>
	private void FinishRunningState (IState state)
	{
		var stateType = state.GetType ();
		
		_activeStates.Remove (state);
		state.FinishState ();
		
		OnFinishStates (stateType);
		SendAwaitingStates (stateType);
	}

	#endregion

}

/*
 * Runs IState objects one at a time in FIFO order. Adding a state to an idle machine starts it at
 * once through InitState. On each Update the active state's UpdateState runs, and a true result
 * calls FinishState and then initializes the next queued state. A state that is already active or
 * queued is rejected with a warning.
 */
using System.Collections.Generic;
using UnityEngine;

public class SequentialStateMachine
{
    private Queue<IState> _queuedStates;
    private IState _activeState;

    public bool IsActive { get { return _activeState != null; } }

    public SequentialStateMachine()
    {
        _queuedStates = new Queue<IState>();
    }

    public SequentialStateMachine(Queue<IState> statesQueue)
    {
        _queuedStates = statesQueue;
        // The given queue is used directly as the machine's queue, and its first state starts
        // immediately.
        SwitchToNextStateInQueue();
    }

    public void AddToQueue(IState[] states)
    {
        foreach (var state in states)
        {
            AddToQueue(state);
        }
    }

    public void AddToQueue(IState state)
    {
        if (StateIsQueuedOrActive(state))
        {
            Debug.LogWarning("Discarded a state since it was already active or in the queue. type: " + state.GetType().ToString());
            return;
        }

        _queuedStates.Enqueue(state);

        if (_activeState == null) //Check that there is not another state active already.
        {
            SwitchToNextStateInQueue();
        }
    }


    public void SwitchToNextStateInQueue()
    {
        // The active state is cleared first, so an empty queue leaves the machine idle and
        // IsActive false.
        _activeState = null;

        if (_queuedStates.Count == 0)
        {
            return;
        }

        _activeState = _queuedStates.Dequeue();
        _activeState.InitState();
    }


    public bool StateIsQueuedOrActive(IState state)
    {
        return _activeState == state || _queuedStates.Contains(state);
    }


    public void Update()
    {
        if (_activeState == null)
        {
            return;
        }

        if (_activeState.UpdateState())
        {
            FinishCurrentState();
        }
    }

    public void FinishCurrentState()
    {
        // Requires an active state, because FinishState is called on it unconditionally.
        _activeState.FinishState();

        SwitchToNextStateInQueue();
    }
}

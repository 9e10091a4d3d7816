/*
 * State lifecycle: InitState, then repeated UpdateState calls returning bool, then FinishState.
 */
using UnityEngine;

public interface IState  {

    void InitState();
    bool UpdateState();
    void FinishState();
}

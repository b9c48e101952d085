/*
 * Contracts for objects that expose a state machine, and for identified states with enter, update
 * and exit steps.
 */
using UnityEngine;

namespace com.norronor
{
    public interface IStateable
    {
        StateMachine StateMachine { get;}
    }

    public interface IState
    {
        string Id { get;}
        void Enter();
        void Update();
        void Exit();
    }
}

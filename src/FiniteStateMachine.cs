/*
 * Generic state machine whose transitions wait on promises. Advance checks that the target is
 * allowed, fires Leaving and calls Exit on the current state. Only after Exit's promise continues
 * does it switch CurrentState, fire InTransition and call Enter, and after that promise it fires
 * Entered. tempState carries the pending state between these steps.
 */
using System;

namespace PELSALIA.AoK
{
    public class FiniteStateMachine<TState> where TState : FiniteStateMachine<TState>.State
    {
        public TState CurrentState { get; private set; }
        /// <summary>
        /// Holds the target while the current state exits, then holds the previous state until
        /// Entered fires, and is null after that.
        /// </summary>
        private TState tempState;

        public event Action<TState, TState> Leaving;
        public event Action<TState, TState> InTransition;
        public event Action<TState, TState> Entered;

        public void Advance(TState nextState)
        {
            tempState = nextState;

            if (CurrentState != null)
            {
                if (!AllowsTransitionTo(nextState))
                {
                    throw new StateMachineException("State transition from '" + CurrentState.GetType() + "' to '" + nextState.GetType() + "' not allowed!");
                }

                Leaving?.Invoke(CurrentState, nextState);
                CurrentState.Exit(nextState).Then(() =>
                {
                    ContinueWithTransition();
                });
            }
            else
            {
                ContinueWithTransition();
            }
        }

        private void ContinueWithTransition()
        {
            // The swap leaves tempState holding the outgoing state, so InTransition and Entered
            // can report it as their first argument.
            var previousState = CurrentState;

            CurrentState = tempState;
            tempState = previousState;

            InTransition?.Invoke(tempState, CurrentState);
            CurrentState.Enter(previousState).Then(() =>
            {
                ContinueWithEnter();
            });
        }

        private void ContinueWithEnter()
        {
            Entered?.Invoke(tempState, CurrentState);
            tempState = null;
        }

        /// <summary>
        /// The transition is allowed when there is no current state or the target accepts any
        /// source. Otherwise the target's exact runtime type must be listed by the current state,
        /// so a subclass of a listed type is refused.
        /// </summary>
        private bool AllowsTransitionTo(TState state)
        {
            if (CurrentState == null || state.IsAccessibleFromAnyState)
            {
                return true;
            }

            foreach (var t in CurrentState.ValidTransitionStates)
            {
                if (t == state.GetType())
                {
                    return true;
                }
            }

            return false;
        }


        public abstract class State
        {
            public abstract Type[] ValidTransitionStates { get; }
            public abstract bool IsAccessibleFromAnyState { get; }

            public abstract Promise Enter(TState previousState);
            public abstract Promise Exit(TState nextState);
        }
        
        class StateMachineException : Exception
        {
            public StateMachineException(string message) : base(message)
            {
            }
        }
    }

}

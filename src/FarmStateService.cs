/*
 * Static entry point for the farm view: tap and click queries go straight to BehaviourModel, while
 * the GoTo methods drive one shared state machine. On each transition the outgoing state exits,
 * OnTransition then syncs the UI panels to the incoming state's UsedPanels, and finally the
 * incoming state enters. Listeners added here are told after entering finishes.
 */
using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public static class FarmStateService
    {
        /// <summary>
        /// One machine for the whole process. Every GoTo call and every listener registration goes
        /// through this instance, so CurrentState is global farm state.
        /// </summary>
        private static readonly FarmStateMachine Fsm = new FarmStateMachine();

        public static bool IsOutskirtClicksActivated()
        {
            return BehaviourModel.IsOutskirtClicksActive;
        }
        
        public static bool IsFenceClicksActive()
        {
            return BehaviourModel.IsFenceClicksActive;
        }
        
        public static void ExecuteBuildingClickBehaviour(IsoBuildingComponent clickedBuilding)
        {
            BehaviourModel.ExecuteActiveTapBehaviour(clickedBuilding);
        }
        
        public static void ExecuteBuildingLongTapBehaviour(IsoBuildingComponent clickedBuilding)
        {
            BehaviourModel.ExecuteActiveLongTapBehaviour(clickedBuilding);
        }
        
        public static void ExecuteLockedExpansionTapBehavior(int expansionId)
        {
            BehaviourModel.ExecuteActiveLockedExpansionTapBehavior(expansionId);
        }
        
        /// <summary>
        /// Each GoTo builds a fresh state object, so no per-instance data carries over between
        /// visits. Advance throws StateMachineException when the current state does not allow the
        /// target.
        /// </summary>
        public static void GoToDefaultState()
        {
            Fsm.Advance(new DefaultFarmState());
        }

        public static void GoToContextMenuState()
        {
            Fsm.Advance(new ContextMenuFarmState());
        }

        public static void GoToPlacementState()
        {
            Fsm.Advance(new PlacementFarmState());
        }

        public static void GoToMovementState()
        {
            Fsm.Advance(new MovementFarmState());
        }

        public static void GoToOtherPlayerFarmState()
        {
            Fsm.Advance(new OtherPlayerFarmState());
        }

        /// <summary>
        /// Listeners receive (previous, current) once the new state's Enter promise has reached its
        /// Then callback; previous is null on the first transition.
        /// </summary>
        public static void AddStateEnteredListener(Action<AFarmState, AFarmState> listener)
        {
            Fsm.Entered += listener;
        }

        public static void RemoveStateEnteredListener(Action<AFarmState, AFarmState> listener)
        {
            Fsm.Entered -= listener;
        }

        /// <summary>
        /// During InTransition and Enter this already returns the incoming state, because the
        /// machine switches CurrentState before either of them runs.
        /// </summary>
        public static AFarmState GetCurrentState()
        {
            return Fsm.CurrentState;
        }
        
        /// <summary>
        /// Base Enter and Exit create a promise, run the register or unregister hook and return the
        /// promise unresolved. The shown subclasses resolve it themselves, and the machine
        /// continues only from that promise's Then callback.
        /// </summary>
        public abstract class AFarmState : FiniteStateMachine<AFarmState>.State
        {
            public abstract IEnumerable<PanelData> UsedPanels { get; }

            public override Promise Enter(AFarmState previousState)
            {
                var promise = new Promise();
                RegisterBehaviours();
                return promise;
            }

            public override Promise Exit(AFarmState nextState)
            {
                var promise = new Promise();
                UnregisterBehaviours();
                return promise;
            }

            protected abstract void RegisterBehaviours();
            protected abstract void UnregisterBehaviours();
            
            public abstract bool HasLongTapBehavior { get; }
        }

        private sealed class FarmStateMachine : FiniteStateMachine<AFarmState>
        {
            public FarmStateMachine()
            {
                InTransition += OnTransition;
            }

            ~FarmStateMachine()
            {
                InTransition -= OnTransition;
            }

            /// <summary>
            /// Keeps the open panels whose ScreenId appears in the next state's UsedPanels, closes
            /// the rest, then opens whatever is left. Example: with A and B open and the next state
            /// using B and C, B matches and is dropped from the list, A is closed and C is opened.
            /// </summary>
            private static void OnTransition(AFarmState previousState, AFarmState nextState)
            {
                var openPanels = UIService.GetOpenPanels();
                var panelsToOpen = new List<PanelData>(nextState.UsedPanels);

                // check if open panels need to be closed
                foreach (var openPanel in openPanels)
                {
                    bool close = true;
                    for (var i = panelsToOpen.Count - 1; i >= 0; i--)
                    {
                        var panelData = panelsToOpen[i];
                        if (panelData.ScreenId == openPanel.ScreenId)
                        {
                            close = false;
                            // Removing the match means one used entry keeps at most one open
                            // panel. A second open panel with the same ScreenId then finds no
                            // match and is closed.
                            panelsToOpen.Remove(panelData);
                            break;
                        }
                    }

                    if (close)
                    {
                        UIService.ClosePanel(openPanel.ScreenId);
                    }
                }

                // ... and finally open remaining panels
                foreach (var panelData in panelsToOpen)
                {
                    UIService.OpenPanel(new OpenPanelVO(panelData.ScreenId, panelData.PanelType, panelData.Properties));
                }
            }
        }
    }
}

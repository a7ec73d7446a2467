
/*
 * Routes every app state change through one shared finite state machine, which the static
 * constructor creates and ties to application quit so that quitting moves into the shutdown state.
 * Each GoTo method builds a new state object and passes it to Fsm.Advance. The battle-intro,
 * exploration-map and home iso states also get a new Promise made here, which only the state
 * keeps. Callers can read the current state and add or remove listeners on the machine's Entered
 * event.
 */
using PELSALIA.AoK.Generated.Balancing;



namespace PELSALIA.AoK

{

    public static class AppStateService

    {

        public abstract class AAppState : FiniteStateMachine<AAppState>.State

        {

        }

   

        private sealed class AppStateMachine : FiniteStateMachine<AAppState>

        {

        }



        /// <summary>
        /// The one machine that every static method here uses; it is assigned only in the static
        /// constructor.
        /// </summary>
        private static readonly AppStateMachine Fsm;



        static AppStateService()

        {

            Fsm = new AppStateMachine();

            // Quitting calls OnQuit, which advances into a new ShutdownState.
            UnityEventHook.Quitting += OnQuit;

        }



        private static void OnQuit()

        {

            GoToShutdown();

        }



        public static void GoToInit()

        {

            Fsm.Advance(new InitState());

        }



        public static void GoToConnectState()

        {

            Fsm.Advance(new ConnectState());

        }



        private static void GoToShutdown()

        {

            Fsm.Advance(new ShutdownState());

        }



        public static void GoToIsoGameState()

        {

            // Uses the farm type stored on FarmModel, so the target depends on where the player
            // last was.
            GoToIsoGameState(FarmModel.LastVisitedFarmType);

        }



        public static void GoToFetchDataState()

        {

            Fsm.Advance(new FetchDataState());

        }



        public static void GoToBattleIntroState()

        {

            var stateChangePromise = new Promise();

            Fsm.Advance(new BattleIntroGameState(stateChangePromise));

        }



        public static void GoToExplorationMapState()

        {

            var stateChangePromise = new Promise();

            Fsm.Advance(new ExplorationMapGameState(stateChangePromise));

        }



        public static void GoToIsoGameState(FarmsType farmType)

        {

            // Nothing here holds on to this promise after the call; only the new state keeps it.
            var promise = new Promise();



            switch (farmType)

            {

                case FarmsType.MainFarm:

                    // True when the machine is in FetchDataState or BattleIntroGameState, for
                    // example right after fetching data. The third argument is true whenever some
                    // scene other than None is loaded.
                    var isComeFromContentLoad = Fsm.CurrentState is FetchDataState || Fsm.CurrentState is BattleIntroGameState;

                    Fsm.Advance(new HomeIsoGameState(promise, isComeFromContentLoad, LoadingService.CurrentScene != SceneType.None));

                    break;



                // Any farm type other than MainFarm only logs a warning and leaves the current
                // state unchanged.
                default:

                    GGLog.LogWarning("MobileFarmState - Requested unknown farm type state", LogMessageType.GamePlay);

                    break;

            }

        }



        public static AAppState CurrentState()

        {

            return Fsm.CurrentState;

        }



        /// <summary>

        /// A listener which gets called whenever we're switching from one state into another state. Returns the previous and

        /// current state.

        /// </summary>

        /// <param name="onLeaveState">The listener.</param>

        public static void AddListenerToEnterState(System.Action<AAppState, AAppState> onLeaveState)

        {

            // Adding the same delegate twice subscribes it twice, and each removal takes off one
            // copy.
            Fsm.Entered += onLeaveState;

        }



        /// <summary>

        /// Remove a listener from a previously subscribed <see cref="AddListenerToEnterState"/> method call.

        /// </summary>

        /// <param name="onLeaveState">The listener.</param>

        public static void RemoveListenerToEnterState(System.Action<AAppState, AAppState> onLeaveState)

        {

            Fsm.Entered -= onLeaveState;

        }



    }

}

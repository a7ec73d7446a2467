/*
 * Static access to the scene's LockController. The controller is looked up through
 * SceneInfoService on first use and cached. Initialize does the lookup during startup and rejects
 * when none is registered, and the other methods forward to the cached controller.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class LockService
    {
        private static LockController lockController;

        /// <summary>
        /// Repeats the lookup on each access while nothing is cached, so a controller registered
        /// after Initialize is still found.
        /// </summary>
        private static LockController LockController
        {
            get
            {
                if (lockController == null)
                {
                    lockController = SceneInfoService.Get<LockController>();
                }

                return lockController;
            }
        }

        public static IPromise Initialize()
        {
            LoadingService.SetCurrentState(InitializationStep.Lock);
            Promise returnPromise = new Promise();
            GetLockController();
            if (lockController == null)
            {
                // Rejects with a null reason, so handlers receive no exception object.
                returnPromise.Reject(null);
                return returnPromise;
            }

            returnPromise.Resolve();
            return returnPromise;
        }

        private static void GetLockController()
        {
            if (lockController == null)
            {
                lockController = SceneInfoService.Get<LockController>();
            }
        }

        public static void AddLock(int commandId)
        {
            LockController.AddLock(commandId);
        }

        public static void RemoveLock(int commandId)
        {
            LockController.RemoveLock(commandId);
        }

        public static void ClearLocks()
        {
            LockController.ClearLocks();
        }

        public static void ShowLockDialog()
        {
            LockController.ShowLockDialog();
        }
    }
}

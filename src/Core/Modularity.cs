using System;
using Core.Commons.Modularity;

namespace Core
{
    /// <summary>
    /// Entry point to the framework's module manager and the services its modules register.
    /// The manager needs no set-up of its own, so the core counts as ready from the first call.
    /// </summary>
    public static class Modularity
    {
        private static ModuleManager moduleManager;

        public static IModuleManager GetModuleManager()
        {
            return moduleManager ?? (moduleManager = new ModuleManager());
        }

        /// <summary>
        /// Null until an initialized module has registered a service of that type.
        /// </summary>
        public static T GetService<T>() where T : class
        {
            return GetModuleManager().GetService<T>();
        }

        /// <summary>
        /// Runs the callback at once, because the core is ready as soon as the manager exists.
        /// </summary>
        public static void AddOnReadyCallback(Action callback)
        {
            GetModuleManager();
            callback?.Invoke();
        }
    }
}

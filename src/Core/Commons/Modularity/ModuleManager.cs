/*
 * Registry holding one instance per module type and one service per type key. Modules are
 * installed first and then initialized at most once each. During Initialize a module can register
 * services, which other code looks up by type.
 */
using System;
using System.Collections.Generic;

namespace Core.Commons.Modularity
{
    public interface IModuleManager
    {
        /// <summary>
        /// Creates the module once; a second call returns the installed instance.
        /// </summary>
        T Install<T>() where T : class, IModule, new();

        /// <summary>
        /// Lets an installed module register its services; runs once per module.
        /// </summary>
        void InitializeModule<T>() where T : class, IModule;

        T GetService<T>() where T : class;

        void RegisterService<T>(T service) where T : class;
    }

    public interface IModule
    {
        void Initialize(IModuleManager moduleManager);
    }

    internal sealed class ModuleManager : IModuleManager
    {
        private readonly Dictionary<Type, IModule> modules = new Dictionary<Type, IModule>();
        private readonly HashSet<Type> initializedModules = new HashSet<Type>();
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public T Install<T>() where T : class, IModule, new()
        {
            // The key is typeof(T), so installing the same type again returns the first instance
            // rather than a new one.
            if (!modules.TryGetValue(typeof(T), out IModule module))
            {
                module = new T();
                modules[typeof(T)] = module;
            }

            return (T) module;
        }

        public void InitializeModule<T>() where T : class, IModule
        {
            if (!modules.TryGetValue(typeof(T), out IModule module))
            {
                // InitializeModule needs a prior Install of the same type; it never creates the
                // module itself.
                throw new InvalidOperationException("Module " + typeof(T).Name + " is not installed");
            }

            // HashSet.Add returns false for a type already present, so repeated calls skip
            // Initialize.
            if (initializedModules.Add(typeof(T)))
            {
                module.Initialize(this);
            }
        }

        public T GetService<T>() where T : class
        {
            // Returns null when nothing is registered under T. The lookup uses the exact type
            // argument, so a service registered under its class is not found under an interface it
            // implements, and the reverse.
            return services.TryGetValue(typeof(T), out object service) ? (T) service : null;
        }

        public void RegisterService<T>(T service) where T : class
        {
            // Registering again under the same T replaces the earlier service without notice.
            services[typeof(T)] = service;
        }
    }
}

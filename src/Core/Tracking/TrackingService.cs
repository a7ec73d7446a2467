using Core.Commons.Modularity;

namespace Core.Tracking
{
    public interface ITrackingService
    {
        /// <summary>
        /// A new, empty event of the given type to fill and pass to Track.
        /// </summary>
        T GetEvent<T>() where T : new();

        void Track(object trackingEvent);
    }

    /// <summary>
    /// Registers ITrackingService. No tracking endpoint is configured, so events are accepted and
    /// dropped.
    /// </summary>
    public sealed class CoreTrackingModule : IModule
    {
        public void Initialize(IModuleManager moduleManager)
        {
            moduleManager.RegisterService<ITrackingService>(new TrackingService());
        }

        private sealed class TrackingService : ITrackingService
        {
            public T GetEvent<T>() where T : new()
            {
                return new T();
            }

            public void Track(object trackingEvent)
            {
            }
        }
    }
}

using System;
using System.Collections.Generic;
using Sticky.Utils.Services.Internal;

namespace Sticky.Utils.Services
{
    /// <summary>
    /// Builds each service once, through the IServiceFactory that the code defines for it, else with its
    /// parameterless constructor, and starts the runnable ones unless the caller starts them itself.
    /// </summary>
    public class ServiceLocator : IServiceLocator
    {
        private static ServiceLocator instance;

        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static ServiceLocator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ServiceLocator();
                }

                return instance;
            }
        }

        public T Get<T>()
        {
            return this.Get<T>(true);
        }

        public T Get<T>(bool start)
        {
            object service;
            if (!this.services.TryGetValue(typeof(T), out service))
            {
                var factory = ServiceFactories.Find<T>();
                service = factory != null ? factory.Construct(this) : Activator.CreateInstance(typeof(T));
                this.services[typeof(T)] = service;

                var runnable = service as BasicRunnableService;
                if (runnable != null && start)
                {
                    runnable.Start();
                }
            }

            return (T)service;
        }
    }
}

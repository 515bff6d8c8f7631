using System;
using System.Linq;

namespace Sticky.Utils.Services.Internal
{
    /// <summary>
    /// Finds the factory of a service among the types of the game: nothing registers them.
    /// </summary>
    public static class ServiceFactories
    {
        public static IServiceFactory<T> Find<T>()
        {
            var factoryType = typeof(ServiceFactories).Assembly.GetTypes()
                .FirstOrDefault(t => !t.IsAbstract && typeof(IServiceFactory<T>).IsAssignableFrom(t));

            return factoryType == null ? null : (IServiceFactory<T>)Activator.CreateInstance(factoryType);
        }
    }
}

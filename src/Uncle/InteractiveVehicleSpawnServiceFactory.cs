/*
 * Builds the spawn service by loading the asset named InteractiveVehicleSpawnService from a
 * Resources folder, and throws if none is found; the locator is not used.
 */
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    public class InteractiveVehicleSpawnServiceFactory : IServiceFactory<InteractiveVehicleSpawnService>
    {
        public InteractiveVehicleSpawnService Construct(IServiceLocator serviceLocator)
        {
            var service = Resources.Load<InteractiveVehicleSpawnService>("InteractiveVehicleSpawnService");
            if (service == null)
            {
                throw new System.Exception("Can't find a '" + typeof(InteractiveVehicleSpawnService) + "' in any resource folder");
            }

            return service;
        }
    }
}

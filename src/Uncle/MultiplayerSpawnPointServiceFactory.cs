/*
 * Supplies the service locator with the spawn point asset, loaded from a Resources folder by its
 * type name, and fails loudly when no such asset exists.
 */
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    public class MultiplayerSpawnPointServiceFactory : IServiceFactory<MultiplayerSpawnPointService>
    {
        public MultiplayerSpawnPointService Construct(IServiceLocator serviceLocator)
        {
            var service = Resources.Load<MultiplayerSpawnPointService>("MultiplayerSpawnPointService");
            if (service == null)
            {
                // Throwing here stops construction, instead of letting callers get a null service.
                throw new System.Exception("Can't find a '" + typeof(MultiplayerSpawnPointService) + "' in any resource folder");
            }

            return service;
        }
    }
}

/*
 * Builds the UnlockableService by loading the asset from a Resources folder by the type's short
 * name. It falls back to any instance already loaded and throws when none exists.
 */
using Sticky.Utils.Services;

namespace Uncle
{
    public class UnlockableServiceFactory : IServiceFactory<UnlockableService>
    {
        public UnlockableService Construct(IServiceLocator serviceLocator)
        {
            return LoadScriptableObject();
        }

        private UnlockableService LoadScriptableObject()
        {
            // "Uncle.UnlockableService" splits to its last segment, "UnlockableService", which is
            // the name looked up.
            string[] split = typeof(UnlockableService).ToString().Split('.');
			string name = split[split.Length-1];
			UnlockableService service = UnityEngine.Resources.Load(name, typeof(UnlockableService)) as UnlockableService;
			
			if(service == null)
			{
				UnlockableService[] foundMgrs = UnityEngine.Resources.FindObjectsOfTypeAll<UnlockableService>();
				
				if(foundMgrs.Length == 0)
				{
					throw new System.Exception("Can't find a '" + typeof(UnlockableService).ToString() + "' in any resource folder");
				}
				
				// If several instances are loaded, the first one returned is used.
				service = foundMgrs[0];
			}
			
			return service;
        }
    }
}

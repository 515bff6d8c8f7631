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
            string[] split = typeof(UnlockableService).ToString().Split('.');
			string name = split[split.Length-1];
			UnlockableService udmgHandler = UnityEngine.Resources.Load(name, typeof(UnlockableService)) as UnlockableService;
			
			if(udmgHandler == null)
			{
				UnlockableService[] foundMgrs = UnityEngine.Resources.FindObjectsOfTypeAll<UnlockableService>();
				
				if(foundMgrs.Length == 0)
				{
					throw new System.Exception("Can't find a '" + typeof(UnlockableService).ToString() + "' in any resource folder");
				}
				
				udmgHandler = foundMgrs[0];
			}
			
			return udmgHandler;
        }
    }
}

/*
 * Creates the ConfigurationService and passes it to the ConfigurationLoader, which applies the
 * asset and disk configurations before Construct returns.
 */
namespace Sticky.Utils
{
    using Sticky.Utils.Services;

    public class ConfigurationFactory : IServiceFactory<ConfigurationService>
    {
        #region Service Creation
        public ConfigurationService Construct( IServiceLocator serviceLocator ) {

            var coroutineService = serviceLocator.Get<CoroutineService>();

            ConfigurationService instance = new ConfigurationService();

            var configurationLoader = serviceLocator.Get<ConfigurationLoader>();
            // The web fetch only starts here, so its values reach the returned service instance
            // later.
            configurationLoader.Load( instance, coroutineService );

            return instance;
        }
        #endregion
    }
}

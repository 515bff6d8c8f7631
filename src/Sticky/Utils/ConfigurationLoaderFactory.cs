/*
 * Finds the ConfigurationLoader asset, first by its short type name in a Resources folder and then
 * among all loaded objects of that type; if neither search finds one, it throws.
 */
namespace Sticky.Utils
{
    using Sticky.Utils.Services;
    using UnityEngine;

    /// <summary>
    /// Should retrieve the configuration from Resource directory.
    /// </summary>
    public class ConfigurationLoaderFactory : IServiceFactory<ConfigurationLoader>
    {
        #region Service Creation
        public ConfigurationLoader Construct( IServiceLocator serviceLocator ) {
            return LoadConfig();
        }

        private ConfigurationLoader LoadConfig() {

            // "Sticky.Utils.ConfigurationLoader" splits into three parts, and the last one,
            // "ConfigurationLoader", is the asset name Resources.Load looks for.
            string[] path = typeof( ConfigurationLoader ).ToString().Split(new char[]{'.'});
            string loadName = path[ path.Length - 1 ]; // Last part in namespace
            ConfigurationLoader service = Resources.Load( loadName, typeof( ConfigurationLoader ) ) as ConfigurationLoader;
            if( service == null ) {
                // FindObjectsOfTypeAll also returns loaded assets that are outside Resources
                // folders; when several exist, the first element of the returned array is used.
                ConfigurationLoader[] globalConfiguration = Resources.FindObjectsOfTypeAll<ConfigurationLoader>();

                if( globalConfiguration.Length == 0 ) {
                    throw new System.Exception( "Can't find a '" + typeof( ConfigurationLoader ).ToString() + "' in any resource folder" );
                }

                service = globalConfiguration[ 0 ];
            }

            return service;
        }
        #endregion
    }
}

/*
 * Keeps one configuration object per runtime type, created on first request with the type's
 * parameterless constructor. Updates copy field values into that cached object instead of
 * replacing it, so an object a caller got earlier reflects later loads.
 */
namespace Sticky.Utils
{
    using System;
    using System.Collections.Generic;
    using Sticky.Utils.Services;

    public class ConfigurationService : IService
    {
        private Dictionary<Type, IConfiguration> configurations = new Dictionary<Type, IConfiguration>();

        public T GetConfiguration<T>() where T : IConfiguration {
            return (T)this.GetConfiguration( typeof( T ) );
        }

        public IConfiguration GetConfiguration( Type type ) {

            IConfiguration configuration;
            if( !this.configurations.TryGetValue( type, out configuration ) ) {
                // Activator.CreateInstance needs a public parameterless constructor; a type
                // without one throws here and nothing is cached.
                configuration = (IConfiguration)Activator.CreateInstance( type );
                this.configurations[ type ] = configuration;
            }

            return configuration;
        }

        public void UpdateConfiguration( IConfiguration configuration ) {
            // Keyed by the runtime type of the incoming object, so a subclass instance updates its
            // own entry, not the entry of its base type.
            IConfiguration oldConfiguration = this.GetConfiguration( configuration.GetType() );
            CopyValues( configuration.GetType(), configuration, oldConfiguration );
        }

        private void CopyValues( Type type, IConfiguration source, IConfiguration destination ) {

            // Returns the type's public and private instance fields, plus inherited public and
            // protected ones; private fields declared in base classes are not returned and stay
            // unchanged.
            var fields = type.GetFields( System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance );

            foreach( var field in fields ) {
                field.SetValue( destination, field.GetValue( source ) );
            }
        }
    }
}

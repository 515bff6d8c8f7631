/*
 * Holds one IConfiguration in a form JSON can round-trip. The live object is skipped by both Unity
 * and JSON serialization, so its runtime type name and its own JSON text are kept as strings
 * instead. OnSerialize fills those strings before saving. OnDeserialize rebuilds the object after
 * loading, but only when both strings are set and the named type implements IConfiguration.
 */
namespace Sticky.Utils
{
    using System;

    [Serializable]
    public class ConfigurationCollection
    {
        public bool ExternalData;

        [NonSerialized]
        [JsonIgnore]
        public IConfiguration Configuration;

        public string JsonType = string.Empty;

        public string JsonData = string.Empty;

        public ConfigurationCollection() {
            // Field initializers leave both strings empty at this point, so plain construction
            // does nothing here; ConfigurationLoader calls OnDeserialize again after the JSON
            // parser has filled the fields.
            OnDeserialize();
        }

        public void OnSerialize() {
            if( this.Configuration != null ) {
                this.JsonType = this.Configuration.GetType().FullName;
                this.JsonData = JSON.ToJson( this.Configuration, false );
            }
        }

        public void OnDeserialize() {
            if( !string.IsNullOrEmpty( this.JsonType ) && !string.IsNullOrEmpty( this.JsonData ) ) {
                // JsonType is a full name with no assembly part, and Type.GetType resolves such
                // names only in the calling assembly or mscorlib; a name it cannot resolve leaves
                // Configuration untouched.
                var type = Type.GetType( this.JsonType );
                if( type != null && typeof( IConfiguration ).IsAssignableFrom( type ) ) {
                    this.Configuration = (IConfiguration)JSON.ToObject( this.JsonData, type );
                }
            }
        }
    }
}

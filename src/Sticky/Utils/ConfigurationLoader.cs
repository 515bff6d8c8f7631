/*
 * Fills a ConfigurationService in three layers. The first is configurations embedded as plain JSON
 * in this asset, the second an encrypted copy cached under the persistent data path, and the third
 * an encrypted copy downloaded from webUrl in a coroutine. Each layer is parsed into
 * ConfigurationCollection entries, and the later layers replace only entries flagged ExternalData
 * whose configuration has the same runtime type. After each layer every non-null configuration is
 * pushed into the service, and a successful download is saved to disk unchanged so the next start
 * reads it from storage.
 */
namespace Sticky.Utils
{
    using System;
    using System.IO;
    using System.Collections;
    using UnityEngine;
    using Sticky.Utils.Services;

    public class ConfigurationLoader : ScriptableObject, IService
    {
        [SerializeField]
        private string webUrl;

        [SerializeField]
        private string webUrlForWebBuild;

        /// <summary>
        /// Parsed without decryption, unlike the storage and web data, so it must hold plain JSON
        /// for an array of ConfigurationCollection.
        /// </summary>
        [SerializeField]
        private string jsonConfiguration;

        /// <summary>
        /// The base list that the storage and web data patch; after LoadScriptableObject it is at
        /// least an empty array, which ReplaceConfiguration and UpdateConfigurations rely on.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        private ConfigurationCollection[] configurations;

        private string localPath { get { return Application.persistentDataPath + "/gameconfigs/"; } }

        /// <summary>
        /// Last path segment of webUrl, used as the cache file name: "a/b/config.json" gives
        /// LastIndexOf 3, and removing the first 4 characters leaves "config.json". Without both a
        /// '.' and a '/' the result is empty, so the storage path is the folder itself and
        /// File.Exists finds no file there.
        /// </summary>
        private string fileName {
            get {
                if( ( !string.IsNullOrEmpty( this.webUrl ) ) &&
                    ( this.webUrl.Contains( "." ) ) &&
                    ( this.webUrl.Contains( "/" ) ) ) {
                    var nameLocation = this.webUrl.LastIndexOf( "/" );
                    return this.webUrl.Remove( 0, nameLocation + 1 );
                }

                return string.Empty;
            }
        }

        private CoroutineService coroutineService;

        /// <summary>
        /// Order matters. LoadScriptableObject builds the base array before storage data is merged
        /// into it. Storage is applied synchronously, before the slower web request can override
        /// it.
        /// </summary>
        public void Load( ConfigurationService service, CoroutineService coroutineService ) {
            this.LoadScriptableObject( service );

            this.LoadFromStorage( service );

            this.coroutineService = coroutineService;
            // Stops any coroutine already running under this loader as context, so a repeated Load
            // does not leave two web fetches writing to the same service and file.
            this.coroutineService.StopContext( this );
            this.coroutineService.StartCoroutine( this.LoadFromWeb( service ), this );
        }

        private void LoadScriptableObject( ConfigurationService service ) {
            if( !string.IsNullOrEmpty( this.jsonConfiguration ) ) {
                try {
                    var webConfigurations = JSON.ToObject<ConfigurationCollection[]>( this.jsonConfiguration );
                    if( webConfigurations != null ) {
                        for( int i = 0; i < webConfigurations.Length; i++ ) {
                            webConfigurations[ i ].OnDeserialize();
                        }

                        this.configurations = webConfigurations;
                    }

                    this.UpdateConfigurations( service );
                }
                catch( Exception e ) {
                    Debug.Log( "[ConfigurationLoader] Could not load config. " + e );
                }
            }

            if (this.configurations == null) {
                this.configurations = new ConfigurationCollection[0];
            }
        }

        private void LoadFromStorage( ConfigurationService service ) {
            ConfigurationCollection[] storageConfigurations;
            // Storage entries can only patch the base array through ReplaceConfiguration; they
            // cannot add configuration types that the embedded asset lacks.
            if( this.TryLoadFromStorage( this.fileName, out storageConfigurations ) ) {
                this.ReplaceConfiguration( storageConfigurations );
                this.UpdateConfigurations( service );
            }
        }

        private bool TryLoadFromStorage( string location, out ConfigurationCollection[] storageConfigurations ) {
            storageConfigurations = null;

            location = this.localPath + location;
            // A missing file and an empty file both leave rawData empty, which skips parsing and
            // makes the method return false.
            string rawData = File.Exists( location ) ? File.ReadAllText( location ) : string.Empty;
            
            if( !string.IsNullOrEmpty( rawData ) ) {
                // The key is this loader's full type name, the same key used for web data, which
                // is stored on disk exactly as downloaded.
                rawData = StringDecrypter.Decrypt( rawData, this.GetType().ToString() );

                try {
                    storageConfigurations = JSON.ToObject<ConfigurationCollection[]>( rawData );
                    if( storageConfigurations != null ) {
                        for( int i = 0; i < storageConfigurations.Length; i++ ) {
                            storageConfigurations[ i ].OnDeserialize();
                        }
                    }
                }
                catch( Exception e ) {
                    Debug.Log( "[ConfigurationLoader] Could not load the configuration from storage. " + e );
                }
            }

            // True whenever parsing produced an array, even if an entry's type could not be
            // resolved; such entries keep a null Configuration and ReplaceConfiguration skips
            // them.
            return storageConfigurations != null;
        }

        private IEnumerator LoadFromWeb( ConfigurationService service ) {

            string path = string.Empty;
            try {
                path = webUrl;
            }
            catch( Exception e ) {
                Debug.Log( "[ConfigurationLoader] Could not combine path. " + e );
            }

            if( string.IsNullOrEmpty( path ) ) {
                yield break;
            }

            WWW wwwWebLocation = new WWW( path );
            // Yielding the WWW object suspends the coroutine until the request completes, after
            // which error and text can be read.
            yield return wwwWebLocation;

            if( !string.IsNullOrEmpty( wwwWebLocation.error ) ) {
                Debug.Log( "[ConfigurationLoader] Could not load from web. error: " + wwwWebLocation.error );
                yield break;
            }

            var body = wwwWebLocation.text;
            if( string.IsNullOrEmpty( body ) ) {
                Debug.Log( "[ConfigurationLoader] Could not load from web. body: " + body );
                yield break;
            }

            // The body is decrypted only for parsing; the still-encrypted body is what gets saved,
            // which matches the decryption TryLoadFromStorage applies on read.
            var jsonBody = StringDecrypter.Decrypt( body, this.GetType().ToString() );
            try {
                var webConfigurations = JSON.ToObject<ConfigurationCollection[]>( jsonBody );
                for( int i = 0; i < webConfigurations.Length; i ++ ) {
                    webConfigurations[ i ].OnDeserialize();
                }

                this.ReplaceConfiguration( webConfigurations );
                this.UpdateConfigurations( service );

                // Reached only if parsing and applying succeeded, because an exception there jumps
                // to the catch; CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory( this.localPath );
                File.WriteAllText( this.localPath + fileName, body );
            }
            catch( Exception e ) {
                Debug.Log( "[ConfigurationLoader] Could not save the configuration file to disk. " + e );
            }

            if( this.coroutineService != null ) {
                // Stops this loader's context and drops the reference once the download has been
                // handled.
                this.coroutineService.StopContext( this );
                this.coroutineService = null;
            }
        }

        /// <summary>
        /// For each replacement that has a configuration, finds the first base entry flagged
        /// ExternalData with the same runtime type and swaps in the new object. Example: base [A
        /// external, B not external] with replacements [A2, B2] ends as [A2, B]. Replacements whose
        /// type is not in the base are dropped.
        /// </summary>
        private void ReplaceConfiguration( ConfigurationCollection[] replacementConfigurations  ) {
            for( int i = 0; i < replacementConfigurations.Length; i ++ ) {
                if( replacementConfigurations[ i ].Configuration == null ) {
                    continue;
                }        

                for( int j = 0; j < this.configurations.Length; j ++ ) {
                    bool sameType = this.configurations[ j ].Configuration != null && ( this.configurations[ j ].Configuration.GetType() == replacementConfigurations[ i ].Configuration.GetType() );
                    if( this.configurations[ j ].ExternalData && sameType ) {
                        this.configurations[ j ].Configuration = replacementConfigurations[ i ].Configuration;
                        break;
                    }    
                }
            }
        }

        /// <summary>
        /// Hands each non-null configuration to the service, which copies its fields into the
        /// instance it already caches rather than swapping the reference.
        /// </summary>
        private void UpdateConfigurations( ConfigurationService service ) {
            for( int i = 0; i < this.configurations.Length; i ++ ) {
                if( this.configurations[ i ].Configuration != null ) {
                    service.UpdateConfiguration( configurations[ i ].Configuration );
                }
            }
        }
    }
}

using System;
using Sticky.Utils.Services;
using UnityEngine;

namespace Sticky.Utils.Version
{
    /// <summary>
    /// The version of the game, read from the text resource "Version". Only players of the same multiplayer
    /// version meet on the server.
    /// </summary>
    public class VersionService : IService
    {
        private const string VERSION_RESOURCE_PATH = "Version";

        private string version;

        public string MultiplayerVersion
        {
            get
            {
                if (this.version == null)
                {
                    var asset = Resources.Load<TextAsset>(VERSION_RESOURCE_PATH);
                    if (asset == null)
                    {
                        throw new Exception("[VersionService] Can't find the text resource '" + VERSION_RESOURCE_PATH + "'");
                    }

                    this.version = asset.text.Trim();
                }

                return this.version;
            }
        }
    }
}

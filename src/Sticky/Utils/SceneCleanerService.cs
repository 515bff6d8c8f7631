using Sticky.Utils.Services;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Frees what a level left behind once the game that used it has stopped.
    /// </summary>
    public class SceneCleanerService : IService
    {
        public void CleanSceneData()
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}

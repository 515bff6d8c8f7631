using System.Collections.Generic;
using System.Linq;
using Sticky.Utils.Services;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Lets several parts of the game slow time down at once, each under its own key; the slowest asked for wins.
    /// </summary>
    public class TimeManagerService : IService
    {
        private readonly Dictionary<object, float> timeScales = new Dictionary<object, float>();

        public void Add(object key, float timeScale)
        {
            this.timeScales[key] = timeScale;
            this.Apply();
        }

        public void Remove(object key)
        {
            this.timeScales.Remove(key);
            this.Apply();
        }

        private void Apply()
        {
            Time.timeScale = this.timeScales.Count > 0 ? this.timeScales.Values.Min() : 1f;
        }
    }
}

using System;
using System.IO;
using System.Reflection;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Scripts.Tests
{
    /// <summary>
    /// Each test starts on an empty engine, with fresh services, events and saved data.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", this.DataPath);
            EngineHost.Reset();
            PhotonNetwork.StandInReset();
            typeof(ServiceLocator).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(GlobalEvents).GetField("dispatcher", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new EventDispatcher());
        }

        public void Dispose()
        {
            EngineHost.Reset();
        }

        protected static T Get<T>()
        {
            return ServiceLocator.Instance.Get<T>();
        }
    }
}

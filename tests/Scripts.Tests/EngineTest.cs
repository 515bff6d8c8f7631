using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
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

        /// <summary>
        /// Writes an asset (single quotes for double) under Resources/Tests and returns its resource name.
        /// </summary>
        protected static string Write(string json)
        {
            var name = "Tests/" + (uint)json.GetHashCode();
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, json.Replace('\'', '"'));
            return name;
        }

        protected static GameObject Spawn(string prefab)
        {
            return (GameObject)UnityEngine.Object.Instantiate(Resources.Load(Write("{'prefab': " + prefab + "}")));
        }

        /// <summary>
        /// Steps frames until work on a socket or a thread is done, for at most half a minute.
        /// </summary>
        protected static void StepUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < 30)
            {
                EngineHost.Step(0.02f);
                Thread.Sleep(5);
            }
        }

        protected static T Get<T>()
        {
            return ServiceLocator.Instance.Get<T>();
        }
    }
}

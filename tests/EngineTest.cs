using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts on an empty scene with its own persistent-data folder.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath;

        protected EngineTest()
        {
            Engine.Reset();
            DataPath = Path.Combine(Path.GetTempPath(), "app-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(DataPath, "cache"));
        }

        /// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 10)
        {
            Assert.True(Engine.RunUntil(condition, seconds), "timed out waiting for the engine");
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}

using System;
using System.IO;
using System.Reflection;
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
            ForgetStaticHandlers();
            DataPath = Path.Combine(Path.GetTempPath(), "app-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(DataPath, "cache"));
        }

        /// <summary>
        /// A new process starts with no handlers on the app's static events; an earlier test's handlers
        /// (on objects now destroyed) are dropped.
        /// </summary>
        private static void ForgetStaticHandlers()
        {
            foreach (var type in typeof(Garroza.Tiptoi.Common.DataService).Assembly.GetTypes())
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsLiteral && !field.IsInitOnly && !type.ContainsGenericParameters)
                    field.SetValue(null, null);
            }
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

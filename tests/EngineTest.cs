using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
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

        /// <summary>The repository's root, where the stand-ins' scripts and data are.</summary>
        protected static readonly string Root = FindRoot();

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

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "stubs/pen/plug"))) dir = dir.Parent;
            return dir?.FullName ?? throw new InvalidOperationException("repository root not found");
        }

        /// <summary>Runs a pen stand-in script (stubs/pen/plug or unplug); fails the test when it fails.</summary>
        protected static void PenScript(string name, params string[] args)
        {
            var info = new ProcessStartInfo(Path.Combine(Root, "stubs/pen", name)) { RedirectStandardError = true, RedirectStandardOutput = true };
            foreach (var arg in args) info.ArgumentList.Add(arg);
            using var process = Process.Start(info);
            var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, $"{name} {string.Join(' ', args)} failed: {output}");
        }

        /// <summary>
        /// The app takes the first pen that it finds among all drives, so two runs of the tests on one machine
        /// would find each other's pens: a pen is plugged only while holding this lock.
        /// </summary>
        protected static FileStream TakeMachineLock()
        {
            var path = Path.Combine(Path.GetTempPath(), "pen-stand-in.lock");
            for (var deadline = DateTime.UtcNow.AddMinutes(10); ; System.Threading.Thread.Sleep(200))
            {
                try { return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
                catch (IOException) when (DateTime.UtcNow < deadline) { }
            }
        }

        /// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 10)
        {
            Assert.True(Engine.RunUntil(condition, seconds), "timed out waiting for the engine");
        }

        /// <summary>Starts a job and runs frames until it completes; fails on its error.</summary>
        protected static T Run<T>(Action<OnComplete<T>, OnError> job, float seconds = 20)
        {
            var done = false;
            T result = default;
            Exception error = null;
            job(r => { result = r; done = true; }, e => error ??= e);
            RunUntil(() => done || error != null, seconds);
            Assert.True(error == null, "job failed: " + error);
            return result;
        }

        /// <summary>Starts a job that must fail and returns its error.</summary>
        protected static Exception Fails<T>(Action<OnComplete<T>, OnError> job, float seconds = 20)
        {
            var done = false;
            Exception error = null;
            job(r => done = true, e => error ??= e);
            RunUntil(() => done || error != null, seconds);
            Assert.False(done, "job completed but should have failed");
            return error;
        }

        protected static UserRegistration Registration(string mail) =>
            new UserRegistration { Mail = mail, Name = "Anna", Lastname = "Berg", Gender = "f", RegisterForNewsletter = false };

        protected static string NewMail() => $"user-{Guid.NewGuid():N}@example.org";

        /// <summary>Registers a new user at the backend stand-in (not logged in) and returns the mail address.</summary>
        protected static string RegisterNewUser()
        {
            var mail = NewMail();
            Run<User>((ok, err) => UserService.Instance.RegisterUser(Registration(mail), ok, err));
            return mail;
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

/*
 * Runs the backend as a child dotnet process per BackendProcess instance and shares one such
 * process across a test collection. The constructor clears inherited BACKEND_ variables, sets a
 * free port, a fresh store folder and the credentials, lays the caller's settings over them, and
 * then blocks until the process prints its listening URL. Every stdout and stderr line is queued,
 * and Requests filters the request log out of that queue. BackendFixture points BACKEND_URL at the
 * shared process, Use redirects it for a while, and disposing the fixture restores the earlier
 * value and kills the process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One run of the backend stand-in (stubs/Backend, built through the test project's reference): started with
    /// `dotnet Backend.dll` on a free port and a fresh store folder, killed on dispose. Its request log (one line a
    /// request, "GET /api/v2/... -> 200") is kept.
    /// </summary>
    public sealed class BackendProcess : IDisposable
    {
        /// <summary>
        /// These values are passed to the backend and also used by the tests for the client
        /// credentials and logins.
        /// </summary>
        public const string ClientId = "manager-client";
        public const string ClientSecret = "manager-secret";
        public const string DefaultPassword = "password";

        private readonly Process _process;
        /// <summary>
        /// Concurrent because the output handlers run on other threads while the tests read the
        /// log.
        /// </summary>
        private readonly ConcurrentQueue<string> _output = new ConcurrentQueue<string>();

        /// <summary>Base address, e.g. http://127.0.0.1:41234.</summary>
        public string Url { get; }

        /// <summary>The store folder (users.json, pens.json).</summary>
        public string Store { get; }

        public BackendProcess(IDictionary<string, string> settings = null)
        {
            // Each process gets its own store folder, so users.json and pens.json start empty.
            Store = Path.Combine(Path.GetTempPath(), "backend-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Store);
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            start.ArgumentList.Add(FindBackendDll());
            // Inherited BACKEND_ variables, such as the BACKEND_URL that the fixture sets in this
            // process, are removed so that they do not reach the child.
            foreach (var key in start.Environment.Keys.Where(k => k.StartsWith("BACKEND_")).ToList()) start.Environment.Remove(key);
            // Port 0 lets the OS pick a free port. The real address is read from the process's
            // first listening line.
            start.Environment["BACKEND_PORT"] = "0";
            start.Environment["BACKEND_STORE"] = Store;
            start.Environment["BACKEND_CLIENT_ID"] = ClientId;
            start.Environment["BACKEND_CLIENT_SECRET"] = ClientSecret;
            start.Environment["BACKEND_DEFAULT_PASSWORD"] = DefaultPassword;
            // Applied last, so the caller's settings override the defaults above.
            foreach (var setting in settings ?? new Dictionary<string, string>()) start.Environment[setting.Key] = setting.Value;

            var listening = new ManualResetEventSlim();
            string url = null;
            _process = new Process { StartInfo = start };
            _process.OutputDataReceived += (_, e) =>
            {
                if (e.Data == null) return;
                _output.Enqueue(e.Data);
                var match = Regex.Match(e.Data, @"^backend stand-in listening on (http://\S+)");
                // Only the first listening line sets the URL and releases the wait.
                if (match.Success && url == null)
                {
                    url = match.Groups[1].Value;
                    listening.Set();
                }
            };
            // The "stderr: " prefix keeps these lines from matching the request pattern.
            _process.ErrorDataReceived += (_, e) => { if (e.Data != null) _output.Enqueue("stderr: " + e.Data); };
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // If the process does not announce its URL within 60 s, it is killed and its output so
            // far goes into the exception.
            if (!listening.Wait(TimeSpan.FromSeconds(60)))
            {
                Dispose();
                throw new InvalidOperationException("backend stand-in did not start:\n" + string.Join("\n", _output));
            }
            Url = url;
        }

        /// <summary>The requests served so far, "METHOD /path -> status".</summary>
        public List<string> Requests => _output.Where(l => Regex.IsMatch(l, @"^(GET|POST|PUT|DELETE|HEAD) /")).ToList();

        /// <summary>
        /// The trailing space makes the match exact, so "GET /api/v2/user/1" does not also count
        /// "GET /api/v2/user/12".
        /// </summary>
        public int CountRequests(string methodAndPath) => Requests.Count(r => r.StartsWith(methodAndPath + " ", StringComparison.Ordinal));

        /// <summary>Backend.dll of the configuration that this test assembly was built in.</summary>
        private static string FindBackendDll()
        {
            // Uses the build configuration of this test assembly, or Debug if the attribute is
            // absent.
            var configuration = typeof(BackendProcess).Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration ?? "Debug";
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (!File.Exists(Path.Combine(dir.FullName, "Tiptoi.slnx"))) continue;
                var bin = Path.Combine(dir.FullName, "stubs", "Backend", "bin");
                var dll = Path.Combine(bin, configuration, "net10.0", "Backend.dll");
                if (File.Exists(dll)) return dll;
                // The first folder upward that holds the solution file decides: if the DLL is
                // missing there, this throws instead of searching further up.
                throw new FileNotFoundException("the backend stand-in is not built (tests/Tests.csproj references it)", dll);
            }
            throw new DirectoryNotFoundException("no Tiptoi.slnx above " + AppContext.BaseDirectory);
        }

        public void Dispose()
        {
            try
            {
                // Kills the whole process tree. InvalidOperationException, which Process throws
                // when no process is associated, is ignored.
                if (!_process.HasExited) _process.Kill(true);
                _process.WaitForExit(10000);
            }
            catch (InvalidOperationException)
            {
            }
            _process.Dispose();
            try
            {
                // A store folder that is still locked is left behind rather than failing the
                // dispose.
                Directory.Delete(Store, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// The backend stand-in shared by a test collection, with BACKEND_URL pointing the app's *.backend.example
    /// hosts at it (the engine stand-in reads it on every request).
    /// </summary>
    public sealed class BackendFixture : IDisposable
    {
        /// <summary>
        /// Read before the constructor body replaces the value, so Dispose can put it back.
        /// </summary>
        private readonly string _previousUrl = Environment.GetEnvironmentVariable("BACKEND_URL");

        /// <summary>
        /// The field initializer starts the process before the constructor body runs, so Url is
        /// already set there.
        /// </summary>
        public BackendProcess Backend { get; } = new BackendProcess();

        public BackendFixture()
        {
            Environment.SetEnvironmentVariable("BACKEND_URL", Backend.Url);
        }

        /// <summary>Points the app at another backend until the returned value is disposed.</summary>
        public IDisposable Use(BackendProcess other)
        {
            Environment.SetEnvironmentVariable("BACKEND_URL", other.Url);
            // Disposing the result points the app back at the shared backend, not at whatever
            // value was set before the call.
            return new Restore(() => Environment.SetEnvironmentVariable("BACKEND_URL", Backend.Url));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("BACKEND_URL", _previousUrl);
            Backend.Dispose();
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _action;
            public Restore(Action action) => _action = action;
            public void Dispose() => _action();
        }
    }

    [CollectionDefinition(Name)]
    public sealed class BackendCollection : ICollectionFixture<BackendFixture>
    {
        /// <summary>
        /// The collection name that the test classes name in their Collection attribute.
        /// </summary>
        public const string Name = "Backend";
    }
}

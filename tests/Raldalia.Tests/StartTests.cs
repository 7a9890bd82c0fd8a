using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The start, as the README runs it: stubs/Android.Host starts the app (MainApplication, SplashScreen → Setup →
    /// AppStartupView → StartupNavigationWorkflow.OnStart) against the cloud stand-in on a free loopback port and,
    /// signed out, shows the login screen. Both run as child processes, so the app's UDP ports, timers and global
    /// IoC end with the test.
    /// </summary>
    [Collection("Mvx")]
    public sealed class StartTests : IDisposable
    {
        private readonly string _dataDir = Directory.CreateTempSubdirectory("raldalia-start-tests").FullName;
        private readonly List<Process> _processes = new List<Process>();

        [Fact]
        public void SignedOutTheAppStartsOnTheLoginScreenWithEmailAndPassword()
        {
            string cloud = Run("CloudApi", null, "--urls", "http://127.0.0.1:0", "--data", Path.Combine(_dataDir, "cloud"))
                .Wait(lines => lines.FirstOrDefault(l => l.StartsWith("Now listening on: ", StringComparison.Ordinal)));
            Assert.NotNull(cloud);
            var host = Run("Android.Host", new Dictionary<string, string>
            {
                ["RALDALIA_API_URL"] = cloud.Substring("Now listening on: ".Length).Trim(),
                ["RALDALIA_DISCOVERY_ADDRESS"] = "127.0.0.1",
                ["RALDALIA_DATA_DIR"] = Path.Combine(_dataDir, "app"),
            });

            string screen = host.Wait(lines =>
            {
                if (!host.Process.HasExited)
                {
                    host.Process.StandardInput.WriteLine("wait 1");
                }
                int top = lines.FindLastIndex(l => l.StartsWith("== ", StringComparison.Ordinal));
                var last = top < 0 ? new List<string>() : lines.Skip(top).ToList();
                return last.FirstOrDefault()?.StartsWith("== LoginView", StringComparison.Ordinal) == true
                    && last.Any(l => l.Trim().StartsWith("password EditText", StringComparison.Ordinal)) ? string.Join("\n", last) : null;
            });
            if (!host.Process.HasExited)
            {
                host.Process.StandardInput.WriteLine("quit");
            }

            Assert.True(screen != null, "no login screen; the host printed:\n" + string.Join("\n", host.Lines));
            Assert.Matches(@"(?m)^\s*email EditText .*hint ""Email\.""", screen);
            Assert.Matches(@"(?m)^\s*password EditText .*hint ""Password\.""", screen);
        }

        public void Dispose()
        {
            foreach (var process in _processes)
            {
                if (!process.WaitForExit(5000))
                {
                    process.Kill(true);
                    process.WaitForExit(5000);
                }
                process.Dispose();
            }
            try
            {
                Directory.Delete(_dataDir, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>Starts a stub's program as built beside this test's configuration (stubs/NAME/bin/CONFIG/TFM/NAME.dll).</summary>
        private Child Run(string name, IDictionary<string, string> environment, params string[] args)
        {
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var root = output;
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs", name)))
            {
                root = root.Parent;
            }
            var start = new ProcessStartInfo(System.Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Path.Combine(root.FullName, "stubs", name, "bin", output.Parent.Name, output.Name, name + ".dll"));
            args.ToList().ForEach(start.ArgumentList.Add);
            foreach (var setting in environment ?? new Dictionary<string, string>())
            {
                start.Environment[setting.Key] = setting.Value;
            }
            var child = new Child(Process.Start(start));
            _processes.Add(child.Process);
            return child;
        }

        /// <summary>A child process whose output lines are collected.</summary>
        private sealed class Child
        {
            private readonly List<string> _lines = new List<string>();

            public Child(Process process)
            {
                Process = process;
                process.OutputDataReceived += (sender, e) => { lock (_lines) { if (e.Data != null) { _lines.Add(e.Data); } } };
                process.ErrorDataReceived += (sender, e) => { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            public Process Process { get; }

            public List<string> Lines { get { lock (_lines) { return _lines.ToList(); } } }

            /// <summary>Checks the output once a second (for at most 60 s, while the process runs) until the check finds something.</summary>
            public string Wait(Func<List<string>, string> check)
            {
                for (int second = 0; second < 60 && !Process.HasExited; second++)
                {
                    string found = check(Lines);
                    if (found != null)
                    {
                        return found;
                    }
                    Thread.Sleep(1000);
                }
                return check(Lines);
            }
        }
    }
}

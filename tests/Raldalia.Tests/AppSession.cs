using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The program as the README runs it: one cloud stand-in (stubs/CloudApi) for the whole run, on a free loopback
    /// port; tests register their own accounts on it, so they don't see each other's data.
    /// </summary>
    public sealed class CloudServer : IDisposable
    {
        private static int _accounts;

        public CloudServer() : this(new string[0])
        {
        }

        private CloudServer(string[] options)
        {
            DataDir = Directory.CreateTempSubdirectory("raldalia-jobs").FullName;
            Process = ChildProcess.Start("CloudApi", null, new[] { "--urls", "http://127.0.0.1:0", "--data", Path.Combine(DataDir, "cloud") }.Concat(options).ToArray());
            string line = Process.WaitFor(l => l.StartsWith("Now listening on: ", StringComparison.Ordinal), 60);
            Assert.True(line != null, "the cloud stand-in did not start:\n" + Process.Output);
            Url = line.Substring("Now listening on: ".Length).Trim();
        }

        public string Url { get; }

        public string DataDir { get; }

        public ChildProcess Process { get; }

        /// <summary>A cloud of a test's own, started with further options (e.g. "--country", "cn").</summary>
        public static CloudServer StartWith(params string[] options) => new CloudServer(options);

        /// <summary>Makes a new e-mail address for a test's own account.</summary>
        public static string NewEmail(string who = "user") => $"{who}{Interlocked.Increment(ref _accounts)}.{Guid.NewGuid():N}@example.com";

        /// <summary>Registers an account on the cloud, as another phone would have done.</summary>
        public void Register(string email, string password = "secret123", string firstName = "Ann", string lastName = "Lee")
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, Url + "/v1/user")
            {
                Content = new StringContent($"{{\"email\":\"{email}\",\"password\":\"{password}\",\"first_name\":\"{firstName}\",\"last_name\":\"{lastName}\"}}", Encoding.UTF8, "application/json"),
            };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("id:secret")));
            var response = http.Send(request);
            Assert.True(response.IsSuccessStatusCode, "registration refused: " + response.StatusCode);
        }

        /// <summary>Sends a request as the account's user (signed in with its password) and returns the body.</summary>
        public string Send(string email, HttpMethod method, string path, string json = null)
        {
            using var http = new HttpClient();
            var token = new HttpRequestMessage(HttpMethod.Post, Url + "/v1/auth/token")
            {
                Content = new StringContent($"{{\"grant_type\":\"password\",\"username\":\"{email}\",\"password\":\"secret123\"}}", Encoding.UTF8, "application/json"),
            };
            token.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("id:secret")));
            var request = new HttpRequestMessage(method, Url + path)
            {
                Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json"),
            };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", (string)JObject.Parse(http.Send(token).Content.ReadAsStringAsync().Result)["access_token"]);
            var response = http.Send(request);
            Assert.True(response.IsSuccessStatusCode, path + " refused: " + response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Links a music service to the account, as its sign-in page does.</summary>
        public void Link(string email, string service)
        {
            string url = (string)JObject.Parse(Send(email, HttpMethod.Post, $"/v1/user/services/{service}/authorize"))["authorize_url"];
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            Assert.Contains("result=success", http.Send(new HttpRequestMessage(HttpMethod.Get, url + "&username=ann&password=pw")).Headers.Location?.ToString());
        }

        public void Dispose()
        {
            Process.Process.Kill(true);
            Process.Dispose();
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>Tests that run the whole program share one cloud stand-in.</summary>
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<CloudServer>
    {
    }

    /// <summary>
    /// The app started by stubs/Android.Host as a child process (so its UDP ports, timers and IoC end with the session),
    /// pointed at the cloud stand-in, driven with the host's commands; each command gives back the screen it printed.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly ChildProcess _host;
        private readonly string _dataDir;

        private AppSession(CloudServer cloud, IDictionary<string, string> settings)
        {
            _dataDir = Directory.CreateTempSubdirectory("raldalia-app").FullName;
            var environment = new Dictionary<string, string>
            {
                ["RALDALIA_API_URL"] = cloud.Url,
                ["RALDALIA_DISCOVERY_ADDRESS"] = "127.0.0.1",
                ["RALDALIA_SETUP_ADDRESS"] = "127.0.0.9",
                ["RALDALIA_DATA_DIR"] = _dataDir,
            };
            foreach (var setting in settings ?? new Dictionary<string, string>())
            {
                environment[setting.Key] = setting.Value;
            }

            _host = ChildProcess.Start("Android.Host", environment);
            Screen = Read(0, 60);
        }

        /// <summary>The screen printed last.</summary>
        public string Screen { get; private set; }

        /// <summary>Everything the host printed so far.</summary>
        public string Output => _host.Output;

        /// <summary>Starts the app signed out (or as its stored data says); the first screen is read.</summary>
        public static AppSession Start(CloudServer cloud, IDictionary<string, string> settings = null) => new AppSession(cloud, settings);

        /// <summary>Starts the app and signs in with e-mail and password from the login screen: home is shown.</summary>
        public static AppSession SignedIn(CloudServer cloud, string email, string password = "secret123", IDictionary<string, string> settings = null)
        {
            var app = Start(cloud, settings);
            app.Until(s => s.Contains("== LoginView"));
            app.Do("tap signin");
            app.Do("type email " + email);
            app.Do("type password " + password);
            app.Do("tap submit_button");
            app.Until(s => s.Contains("== MainContainerView"));
            return app;
        }

        /// <summary>Runs one host command and returns the screen printed after it.</summary>
        public string Do(string command)
        {
            int from = _host.Lines.Count;
            _host.Process.StandardInput.WriteLine(command);
            return Screen = Read(from, 60, "> " + command);
        }

        /// <summary>Lets the app run (a second at a time) until the screen passes the check.</summary>
        public string Until(Func<string, bool> check, int seconds = 20)
        {
            for (int i = 0; i < seconds && !check(Screen); i++)
            {
                Do("wait 1");
            }

            Assert.True(check(Screen), "the screen never got there; the host printed:\n" + Tail());
            return Screen;
        }

        /// <summary>A view's line and the lines indented under it.</summary>
        public static string Block(string screen, string id)
        {
            var lines = screen.Split('\n');
            int at = Array.FindIndex(lines, l => l.TrimStart().StartsWith(id + " ", StringComparison.Ordinal));
            if (at < 0)
            {
                return string.Empty;
            }

            int indent = lines[at].Length - lines[at].TrimStart().Length;
            return string.Join("\n", lines.Skip(at).TakeWhile((l, i) => i == 0 || l.Length - l.TrimStart().Length > indent));
        }

        /// <summary>The view's line on the screen (id name first), or null.</summary>
        public string Line(string id) => Screen.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(id + " ", StringComparison.Ordinal));

        public void Dispose()
        {
            if (!_host.Process.HasExited)
            {
                _host.Process.StandardInput.WriteLine("quit");
            }

            _host.Dispose();
            try
            {
                Directory.Delete(_dataDir, true);
            }
            catch (IOException)
            {
            }
        }

        private string Tail() => string.Join("\n", _host.Lines.TakeLast(80));

        /// <summary>Reads the screen that follows the echo of a command (or the first one): it is printed in one piece.</summary>
        private string Read(int from, int seconds, string echo = null)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < deadline && !_host.Process.HasExited)
            {
                var lines = _host.Lines;
                int start = echo == null ? from : lines.FindIndex(from, l => l == echo);
                int top = start < 0 ? -1 : lines.FindIndex(start, l => l.StartsWith("== ", StringComparison.Ordinal));
                if (top >= 0)
                {
                    Thread.Sleep(150);
                    lines = _host.Lines;
                    int end = lines.FindIndex(top + 1, l => l.StartsWith("> ", StringComparison.Ordinal));
                    return string.Join("\n", lines.Skip(start).Take((end < 0 ? lines.Count : end) - start));
                }

                Thread.Sleep(20);
            }

            throw new TimeoutException("no screen after " + (echo ?? "the start") + "; the host printed:\n" + Tail());
        }
    }

    /// <summary>A program of stubs/ (built beside the tests) run as a child process, its output lines collected.</summary>
    public sealed class ChildProcess : IDisposable
    {
        private readonly List<string> _lines = new List<string>();

        private ChildProcess(Process process)
        {
            Process = process;
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) { lock (_lines) { _lines.Add(e.Data); } } };
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public Process Process { get; }

        public List<string> Lines { get { lock (_lines) { return _lines.ToList(); } } }

        public string Output => string.Join("\n", Lines);

        public static ChildProcess Start(string name, IDictionary<string, string> environment, params string[] args)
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

            return new ChildProcess(Process.Start(start));
        }

        /// <summary>Waits for an output line that passes the check.</summary>
        public string WaitFor(Func<string, bool> check, int seconds)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < deadline && !Process.HasExited)
            {
                string found = Lines.LastOrDefault(check);
                if (found != null)
                {
                    return found;
                }

                Thread.Sleep(50);
            }

            return Lines.LastOrDefault(check);
        }

        /// <summary>The last value the pattern's first group takes in the output (e.g. a code the cloud sent).</summary>
        public string Last(string pattern) => Lines.Select(l => Regex.Match(l, pattern)).Where(m => m.Success).Select(m => m.Groups[1].Value).LastOrDefault();

        public void Dispose()
        {
            if (!Process.WaitForExit(3000))
            {
                Process.Kill(true);
                Process.WaitForExit(5000);
            }

            Process.Dispose();
        }
    }
}

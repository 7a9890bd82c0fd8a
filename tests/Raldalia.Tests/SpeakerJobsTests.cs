/*
 * Starts the speaker part of the app inside the test process and checks finding, losing, volume,
 * treble and grouping against speaker programs run as child processes on their own loopback
 * addresses. SpeakerApp is the collection fixture: its constructor sets environment variables,
 * fills the static Mvx container, sets the device filter and then calls Manager.Initialise. Its
 * Dispose stops the receivers and discovery. Tests wait with SpeakerApp.Until, which polls a probe
 * and, on timeout, puts the speaker's captured output into the exception. SpeakerProcess finds the
 * solution root, runs the built Speaker.dll from the folder matching the test build, and captures
 * its output for that message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.Messenger;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;
using Teltetec.Core.Domain.DeltaModule.Droid.Model.Messaging;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Messaging;
using Teltetec.Core.Infrastructure.Api;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The speaker jobs (find, lose, volume, a Raldalia tone setting, grouping) through Teltetec.Core.Domain.DeltaModule's classes, wired as
    /// DependencyRegister wires them, against stand-in speakers on 127.0.0.x. Each test uses its own addresses.
    /// </summary>
    [Collection("Speaker")]
    public class SpeakerJobsTests
    {
        /// <summary>
        /// One fixture instance is shared by all tests of the collection, including the app's
        /// device list.
        /// </summary>
        private readonly SpeakerApp _app;

        public SpeakerJobsTests(SpeakerApp app)
        {
            _app = app;
        }

        [Fact]
        public async Task SpeakerIsFoundFromItsHeartbeatAndLostWhenItSaysByebye()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.2", "Kitchen_0903101");

            // The name passed as Kitchen_0903101 must come back split into a display name and a
            // serial number.
            var device = await _app.Found(speaker);
            Assert.Equal("Kitchen", device.DisplayName);
            Assert.Equal("0903101", device.SerialNumber);

            // Stop lets the speaker send its byebye; the probe turns true once Listed finds no
            // device at the address.
            speaker.Stop();
            await SpeakerApp.Until(() => _app.Listed("127.0.0.2") == null, "the speaker to leave the list", speaker);
        }

        [Fact]
        public async Task VolumeIsReadSetAndTheSpeakersReportReachesTheApp()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.3", "Lounge_0905102", "--volume", "31");
            var device = await _app.Found(speaker);
            // The starting volume of 31 must first be read by the app, so a later 44 can only come
            // from the change.
            await SpeakerApp.Until(() => device.Volume == 31, "the speaker's volume to be read", speaker);
            var reports = new List<int>();
            // Messages arrive off the test thread, so reports is filled and read under a lock.
            // Disposing the token at the end of the test unsubscribes.
            using var token = _app.Messenger.Subscribe<VolumeMessage>(m => { if (m.Device == device) lock (reports) reports.Add(m.Volume); });

            // The volume is passed to the command as the string "44".
            _app.Manager.SendCommand(new SetVolumeDeviceCommand("44"), device);

            await SpeakerApp.Until(() => device.Volume == 44, "the new volume to be reported", speaker);
            // The messenger must have carried 44 too, not only the device property.
            lock (reports) Assert.Contains(44, reports);
        }

        [Fact]
        public async Task TrebleIsSetThenPushedAndReadBack()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.4", "Study_0901103");
            var device = await _app.Found(speaker);
            // The first wait makes sure the starting treble has been read before any change is
            // sent.
            await SpeakerApp.Until(() => device.Treble == 6, "the speaker's treble to be read", speaker);

            // The Set reply carries no value: only the pushed TrebleChange on 3333 can bring 9.
            _app.Manager.SendCommand(new SetTrebleCommand(9), device);
            await SpeakerApp.Until(() => device.Treble == 9, "the treble change to be pushed", speaker);

            // RunContinuationsAsynchronously keeps the awaiting test from running inside
            // TrySetResult on the messenger's thread. TrySetResult ignores any later messages.
            var readBack = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            using var token = _app.Messenger.Subscribe<TrebleMessage>(m => { if (m.Device == device) readBack.TrySetResult(m.Treble); });
            _app.Manager.SendCommand(new GetTrebleCommand(), device);
            // WaitAsync throws a TimeoutException if no TrebleMessage for this device arrives
            // within 5 s.
            Assert.Equal(9, await readBack.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public async Task TwoSpeakersAreGroupedAndUngrouped()
        {
            using var first = SpeakerProcess.Start("127.0.0.5", "Den_0907104");
            using var second = SpeakerProcess.Start("127.0.0.6", "Hall_0903105");
            var master = await _app.Found(first);
            var member = await _app.Found(second);
            // One 10 s token bounds both Link and Unlink.
            using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(10));

            // Link returns the zone name, which both devices must then carry with the Grouped
            // state.
            var zone = await _app.Manager.Link(master, new[] { member }, null, cancel.Token);

            Assert.StartsWith("LINK Den_0907104-1003_", zone);
            Assert.All(new[] { master, member }, d => Assert.Equal((GroupState.Grouped, zone), (d.GroupState, d.Zone)));
            var listed = _app.Snapshot();
            // While grouped, the list shows one SoundSpace named after the zone instead of the two
            // devices.
            Assert.Contains(listed, d => d is SoundSpace && d.Name == zone);
            Assert.DoesNotContain(listed, d => d == master || d == member);

            await _app.Manager.Unlink(new[] { master, member }, cancel.Token);

            // A cancelled token would mean Unlink returned only because the deadline ran out.
            Assert.False(cancel.IsCancellationRequested, "Unlink waited until it was cancelled");
            Assert.All(new[] { master, member }, d => Assert.Equal(GroupState.Free, d.GroupState));
            listed = _app.Snapshot();
            Assert.DoesNotContain(listed, d => d is SoundSpace && d.Name == zone);
            // Compared by name, since the devices listed after ungrouping are not required to be
            // the same objects.
            Assert.Contains(listed, d => d.Name == master.Name);
            Assert.Contains(listed, d => d.Name == member.Name);
        }
    }

    /// <summary>
    /// Runs the speaker tests one after another and alone: they bind the app's fixed ports (7778, 3333, 1800) and
    /// wire the static Mvx container.
    /// </summary>
    [CollectionDefinition("Speaker", DisableParallelization = true)]
    public class SpeakerCollection : ICollectionFixture<SpeakerApp>
    {
    }

    /// <summary>
    /// The speaker side of the app, registered in Mvx as DependencyRegister registers it (App then calls
    /// OnlyRaldalia), with discovery on loopback and the cloud replaced by an API that is always offline.
    /// </summary>
    public sealed class SpeakerApp : IDisposable
    {
        /// <summary>
        /// A fresh temporary directory per fixture, removed again in Dispose.
        /// </summary>
        private readonly string _dataDir = Directory.CreateTempSubdirectory("raldalia-speaker-tests").FullName;

        public SpeakerApp()
        {
            System.Environment.SetEnvironmentVariable("RALDALIA_DISCOVERY_ADDRESS", "127.0.0.1");
            System.Environment.SetEnvironmentVariable("RALDALIA_SETUP_ADDRESS", "127.0.0.9");
            System.Environment.SetEnvironmentVariable("RALDALIA_DATA_DIR", _dataDir);
            // A new container replaces any earlier static one, so the registrations below start
            // from empty.
            Mvx.IocProvider = new MvxSimpleIoCContainer();
            Mvx.RegisterSingleton<IApi>(new OfflineApi());
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceFilter, AudioDeviceFilter>();
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceManager, AudioDeviceManager>();
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceCommandSender, AudioDeviceCommandSender>();
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceMessageReceiver, AudioDeviceMessageReceiver>();
            Mvx.LazyConstructAndRegisterSingleton<IStateChangeMessageReceiver, StateChangeMessageReceiver>();
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceDiscovery, AudioDeviceDiscovery>();
            // RegisterType entries give a new instance on each resolve, unlike the lazy singletons
            // around them.
            Mvx.RegisterType<IAudioDeviceRegister, AudioDeviceRegister>();
            Mvx.LazyConstructAndRegisterSingleton<IUdpClientProvider, UdpClientProvider>();
            Mvx.RegisterType<IUdpSocketReceiver, UdpSocketReceiver>();
            Mvx.RegisterType<IUdpSocketReceiverProvider, UdpSocketReceiverProvider>();
            // AudioDeviceRepository is registered under the interfaces it implements.
            new[] { typeof(AudioDeviceRepository) }.AsInterfaces().RegisterAsLazySingleton();
            Mvx.LazyConstructAndRegisterSingleton<IHeartbeatMonitor, HeartbeatMonitor>();
            Mvx.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();
            // The filter is set before the manager is resolved and initialised.
            Mvx.Resolve<IAudioDeviceFilter>().OnlyRaldalia();

            Messenger = Mvx.Resolve<IMvxMessenger>();
            Sender = Mvx.Resolve<IAudioDeviceCommandSender>();
            Manager = Mvx.Resolve<IAudioDeviceManager>();
            // Initialise comes last, once every registration and the filter are in place.
            Manager.Initialise();
        }

        public IAudioDeviceManager Manager { get; }

        public IMvxMessenger Messenger { get; }

        public IAudioDeviceCommandSender Sender { get; }

        /// <summary>The app's list as the screens see it, copied.</summary>
        public AudioDeviceBase[] Snapshot()
        {
            try
            {
                // Copying can throw InvalidOperationException when the list changes meanwhile. An
                // empty array is then returned, and polling callers simply try again 50 ms later.
                return Manager.Devices.ToArray();
            }
            catch (InvalidOperationException)
            {
                return Array.Empty<AudioDeviceBase>();
            }
        }

        /// <summary>
        /// d?.Ip tolerates null entries in the copy.
        /// </summary>
        public AudioDevice Listed(string ip) => Snapshot().OfType<AudioDevice>().FirstOrDefault(d => d?.Ip == ip);

        /// <summary>Waits until the speaker is in the app's list.</summary>
        public Task<AudioDevice> Found(SpeakerProcess speaker) => Until(() => Listed(speaker.Address), $"{speaker.Address} to be found", speaker);

        /// <summary>Polls every 50 ms until the probe gives a value (true, or not null), or fails after the timeout.</summary>
        public static async Task<T> Until<T>(Func<T> probe, string what, SpeakerProcess speaker, int seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                var value = probe();
                // Any value other than default(T) and false ends the wait. A bool probe therefore
                // needs true and a reference probe a non-null object; an int probe returning 0
                // never ends it.
                if (!EqualityComparer<T>.Default.Equals(value, default) && !(value is bool b && !b))
                {
                    return value;
                }

                await Task.Delay(50);
            }

            throw new TimeoutException($"Waited {seconds} s for {what}. Speaker log:\n{speaker.Log}");
        }

        public void Dispose()
        {
            // The app's speaker ports are given back, so the programs that later tests start can bind them.
            Task.WhenAll(Mvx.Resolve<IAudioDeviceMessageReceiver>().Stop(), Mvx.Resolve<IStateChangeMessageReceiver>().Stop(),
                Mvx.Resolve<IAudioDeviceDiscovery>().Disconnect()).Wait(TimeSpan.FromSeconds(5));
            // Runs after the stops, which are given at most 5 s together.
            Directory.Delete(_dataDir, true);
        }

        /// <summary>No cloud in these tests: every request fails as when offline and gives the default response.</summary>
        private sealed class OfflineApi : IApi
        {
            /// <summary>
            /// Returns the default response at once, without calling the request builder.
            /// </summary>
            public Task<TResponse> MakeRequest<TRequest, TResponse>(Action<TRequest> by = null, CancellationToken cancellationToken = default)
                where TRequest : ApiRequestBase<TResponse, ApiErrorInfo>, new() => Task.FromResult(default(TResponse));

            public Task<TResponse> MakeRequest<TRequest, TResponse, TError>(Action<TRequest> by = null, Action<TError> onError = null, CancellationToken cancellationToken = default)
                where TRequest : ApiRequestBase<TResponse, TError>, new() where TError : ApiErrorInfo => MakeRequest<TRequest, TResponse, TError>(onError);

            public Task<TResponse> MakeRequest<TRequest, TResponse, TError>(Action<TError> onError)
                where TRequest : ApiRequestBase<TResponse, TError>, new() where TError : ApiErrorInfo
            {
                // nonPublic true lets Activator build error types whose parameterless constructor
                // is not public.
                var error = (TError)Activator.CreateInstance(typeof(TError), true);
                error.Error = ApiError.Offline;
                // onError may be null, in which case the error is built and dropped.
                onError?.Invoke(error);
                return Task.FromResult(default(TResponse));
            }

            public void RequestTokenRefresh()
            {
            }
        }
    }

    /// <summary>
    /// One stand-in speaker (stubs/Speaker) run as a child process; Stop sends SIGTERM, after which it says byebye.
    /// </summary>
    public sealed class SpeakerProcess : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _log = new StringBuilder();

        private SpeakerProcess(string address, string[] arguments)
        {
            Address = address;
            var binDir = new DirectoryInfo(AppContext.BaseDirectory);
            var root = binDir;
            // Walks up from the test binaries to the folder holding Raldalia.sln; if none is
            // found, root becomes null and the loop throws.
            while (!File.Exists(Path.Combine(root.FullName, "Raldalia.sln")))
            {
                root = root.Parent;
            }

            // DOTNET_HOST_PATH, when set, names the dotnet host running the tests; otherwise
            // "dotnet" is looked up on the path.
            var info = new ProcessStartInfo(System.Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // The speaker's build folder reuses the last two folder names of the test binaries,
            // such as the configuration and framework folders under bin.
            info.ArgumentList.Add(Path.Combine(root.FullName, "stubs", "Speaker", "bin", binDir.Parent.Name, binDir.Name, "Speaker.dll"));
            foreach (var argument in new[] { "--address", address }.Concat(arguments))
            {
                info.ArgumentList.Add(argument);
            }

            // The speaker uses the same discovery address as the app.
            info.Environment["RALDALIA_DISCOVERY_ADDRESS"] = "127.0.0.1";
            _process = new Process { StartInfo = info };
            // Output lines arrive on background threads, so they are appended under the same lock
            // that Log reads under.
            _process.OutputDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
            _process.ErrorDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
            _process.Start();
            // Asynchronous reading can only begin after Start has succeeded.
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        public string Address { get; }

        public string Log
        {
            get { lock (_log) return _log.ToString(); }
        }

        /// <summary>
        /// The name goes first, and any extra options such as --volume follow it.
        /// </summary>
        public static SpeakerProcess Start(string address, string name, params string[] options)
            => new SpeakerProcess(address, new[] { "--name", name }.Concat(options).ToArray());

        /// <summary>Asks the speaker to shut down as on a power-off: it sends its byebye and exits.</summary>
        public void Stop()
        {
            // Only a running process is signalled, and it gets up to 5 s to send its byebye and
            // exit.
            if (!_process.HasExited)
            {
                // Signalled through libc rather than Process.Kill, so the speaker runs its own
                // shutdown.
                kill(_process.Id, 15);
                _process.WaitForExit(5000);
            }
        }

        public void Dispose()
        {
            Stop();
            // A speaker still running after Stop is killed outright, so no child process outlives
            // the test.
            if (!_process.HasExited)
            {
                _process.Kill();
            }

            _process.Dispose();
        }

        /// <summary>
        /// SetLastError keeps errno available through Marshal.GetLastWin32Error after the call.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int signal);
    }
}

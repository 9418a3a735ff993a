/*
 * Runs a standard user's jobs end to end against a ManagerServiceListener on a loopback port and
 * checks both the pages' state and the settings files the listener writes. StandardUser wires one
 * shared SocketClientService into a NonPrivilegedServiceManager and a
 * NonPrivilegedSettingsService, and gives each test its own port, settings folder, log and
 * MessageService. The view models fetch in background tasks as soon as they are built, so each
 * test polls with WaitUntil until the page or the banner shows the expected result. Saves go
 * through Save, which clears the banner first and then waits for the success text. Refetch covers
 * a reload whose value would not differ from the page's initial one.
 */
using ApplicationManager.Core;
using ApplicationManager.MVVM.ViewModel;
using ApplicationManager.Services;
using HostStandIns;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.Call;
using Integrate.SharedSchemas.ServiceManagement;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Input;
using Xunit;

namespace ApplicationManager.Tests
{
    /// <summary>
    /// The standard user's jobs through the classes App joins for that branch: view model,
    /// NonPrivilegedServiceManager or NonPrivilegedSettingsService, SocketClientService, and the
    /// Manager service stand-in on a loopback port of the test's own.
    /// </summary>
    public class StandardUserTests
    {
        /// <summary>
        /// Used only by Refetch; it matches the ten-second default that TestSupport.WaitUntil polls
        /// for.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        [Fact]
        public void RunningServices_ListsTheFourServices_AndStopsOne()
        {
            using (var user = new StandardUser())
            {
                var page = new RunningServicesViewModel(user.ServiceManager, user.Messages, user.Log);
                // Services stays null until the background fetch finishes, hence the
                // null-conditional.
                WaitUntil(() => page.Services?.Length == 4, "the four services listed");
                // The names must arrive in this order: Manager, Integrate, Pms, Calling.
                Assert.Equal(new[] { MivabexServices.Manager, MivabexServices.Integrate, MivabexServices.Pms, MivabexServices.Calling },
                    page.Services.Select(service => service.Name));
                Assert.All(page.Services, service => Assert.Equal("Running", service.Status));

                // The stop command takes the service name as its parameter.
                page.StopServiceCommand.Execute(MivabexServices.Pms);

                // "== true" turns the nullable result of ?.Any into a plain bool, so a null list
                // counts as not yet stopped.
                WaitUntil(() => page.Services?.Any(service => service.Name == MivabexServices.Pms && service.Status == "Stopped") == true, "Pms shown stopped");
                // Only Pms changed: the other three are still Running.
                Assert.Equal(3, page.Services.Count(service => service.Status == "Running"));
            }
        }

        [Fact]
        public void WithoutTheManagerService_ServicesAndSettingsFail()
        {
            // With startManager false nothing listens on the port, so every request from the
            // socket client goes unanswered.
            using (var user = new StandardUser(startManager: false))
            {
                var page = new RunningServicesViewModel(user.ServiceManager, user.Messages, user.Log);
                // The failed fetch is reported only through the banner text, and Services stays
                // null.
                WaitUntil(() => user.Messages.Notification.Message == "Cannot retrieve services", "the error banner");
                Assert.Null(page.Services);
                // A save that gets no reply throws, so no page reports it as a success.
                Assert.Null(user.SettingsService.GetPmsServiceSettings());
                Assert.Throws<InvalidOperationException>(() => user.SettingsService.SetPmsServiceSettings(new PmsServiceSettings()));
            }
        }

        [Fact]
        public void ManagerSettings_SavedDebug_IsReadBackByANewPage()
        {
            using (var user = new StandardUser())
            {
                // Debug on in the stand-in's file, so the page's load can be seen.
                user.SettingsService.SetManagerServiceSettings(new ServiceSettings { Process = MivabexServices.Manager, Port = 777, Debug = true });
                // The page loads the settings in the background as soon as it is constructed.
                var page = new ManagerSettingsViewModel(user.SettingsService, user.Cancellation, user.Log, user.Messages);
                // The load sets Debug to true and leaves EnableSubmitChanges false, so both must
                // hold before the test edits anything.
                WaitUntil(() => page.Debug && !page.EnableSubmitChanges, "the stand-in's settings loaded");

                page.Debug = false;
                Save(user, page.UpdateSettingsCommand);

                // Reads the JSON file that the listener wrote for the Manager service.
                var saved = JsonConvert.DeserializeObject<ServiceSettings>(user.ReadSettings(MivabexServices.Manager));
                Assert.False(saved.Debug);
                // The fetched port is written back.
                Assert.Equal(777, saved.Port);
                // A new page starts with Debug false, which is the value just saved, so polling
                // for false would pass before any fetch; Refetch waits for the fetch to raise
                // Debug instead.
                var reread = new ManagerSettingsViewModel(user.SettingsService, user.Cancellation, user.Log, user.Messages);
                Refetch(reread, reread.ResetSettingsCommand, nameof(reread.Debug));
                Assert.False(reread.Debug);
            }
        }

        [Fact]
        public void IntegrateSettings_SavedClientId_GivesTheUrlPathOnce()
        {
            using (var user = new StandardUser())
            {
                var page = new IntegrateSettingsViewModel(user.SettingsService, user.Cancellation, user.Log, user.Messages);
                // The listener starts with Sites as an empty string and no edits pending.
                WaitUntil(() => page.Sites == string.Empty && !page.EnableSubmitChanges, "the stand-in's default settings loaded");

                page.Sites = "main, branch";
                page.ClientId = "abc-clinic";
                Save(user, page.UpdateSettingsCommand);

                var reread = new IntegrateSettingsViewModel(user.SettingsService, user.Cancellation, user.Log, user.Messages);
                // A second page must read back the saved Sites and show no unsaved edits.
                WaitUntil(() => reread.Sites == "main, branch" && !reread.EnableSubmitChanges, "the saved settings read back");
                Assert.Equal("abc-clinic", reread.ClientId);
                // The host has a '-', which once made every save append the path again.
                Assert.Equal("https://abc-clinic.integration-host.example/api/integration-request/parental-nagging", reread.ServerUrl);

                // A host with capitals and a port keeps the path once too.
                const string url = "https://Abc-Clinic.integration-host.example:8443/api/integration-request/parental-nagging";
                reread.ServerUrl = url;
                Save(user, reread.UpdateSettingsCommand);
                Assert.Equal(url, JsonConvert.DeserializeObject<IntegrateServiceSettings>(user.ReadSettings(MivabexServices.Integrate)).ServerUrl);
            }
        }

        [Fact]
        public void PmsSettings_SavedSitesAndAnalytics_AreReadBackByANewPage()
        {
            using (var user = new StandardUser())
            {
                var page = new PmsSettingsViewModel(user.SettingsService, user.Cancellation, user.Log, user.Messages);
                WaitUntil(() => page.Sites == string.Empty && !page.EnableSubmitChanges, "the stand-in's default settings loaded");

                page.Sites = "north,south";
                page.Analytics = true;
                Save(user, page.UpdateSettingsCommand);

                var reread = new PmsSettingsViewModel(user.SettingsService, user.Cancellation, user.Log, user.Messages);
                // Sites entered as "north,south" come back as "north, south", so the saved list is
                // rejoined with a comma and a space.
                WaitUntil(() => reread.Sites == "north, south" && !reread.EnableSubmitChanges, "the saved settings read back");
                Assert.True(reread.Analytics);
            }
        }

        [Fact]
        public void CallingSettings_ComPortAndDevice_AreSaved_EmptyPortIsRefused()
        {
            using (var user = new StandardUser())
            {
                // Under Mono the page's fetch cannot load WPF (Application.Current) and does
                // nothing; the save does not need it.
                var page = new CallingSettingsViewModel(user.SettingsService, user.Cancellation, user.Log, user.Messages);
                // The "ComPort" messaging type is saved as CallTypeReceivers.ComPort = true.
                page.MessagingType = "ComPort";
                // A port entered as "3" is saved as "COM3" with a baud rate of 9600.
                page.ComPort = "3";
                page.CallDeviceSettingsIp = "10.0.0.21";
                page.CallDeviceSettingsName = "Reception";
                page.CallDeviceSettingsType = "Display";
                // Emptying one of the three inputs withdraws the add again.
                page.CallDeviceSettingsName = string.Empty;
                Assert.False(page.CanSaveDeviceSettingsInputs);
                page.CallDeviceSettingsName = "Reception";
                // With all three inputs filled again the add goes through, and exactly one device
                // reaches the save.
                page.AddDeviceSettingsCommand.Execute(null);
                Save(user, page.UpdateSettingsCommand);

                var saved = JsonConvert.DeserializeObject<CallingServiceSettings>(user.ReadSettings(MivabexServices.Calling));
                Assert.True(saved.CallTypeReceivers.ComPort);
                var com = Assert.Single(saved.Coms);
                Assert.Equal(("COM3", 9600), (com.ComPort, com.BaudRate));
                var device = Assert.Single(saved.CallDevices);
                Assert.Equal(("10.0.0.21", "Reception", "Display"), (device.Ip, device.Name, device.Type));
                // The saved file lists exactly these two services in this order, although the test
                // sets neither.
                Assert.Equal(new[] { "replacer", "sequentialTicket" }, saved.Services.Select(service => service.Name));

                // The file text before the refused save, so the test can show that nothing was
                // written.
                var before = user.ReadSettings(MivabexServices.Calling);
                page.ComPort = string.Empty;
                // Run directly rather than through Save, because no success banner is expected.
                page.UpdateSettingsCommand.Execute(null);
                WaitUntil(() => user.Messages.Notification.Message == "Com Port cannot be null", "the empty port banner");
                Assert.Equal(before, user.ReadSettings(MivabexServices.Calling));
            }
        }

        [Fact]
        public void SystmOneActivator_AcceptedKey_GivesDeviceId_OtherKeyGivesError()
        {
            // The manager is not needed here; a separate listener on fixed port 40700 accepts only
            // the key "key-accepted", and the activator service is given no port.
            using (var user = new StandardUser(startManager: false))
            using (var systmOne = new SystmOneListener(40700, new[] { "key-accepted" }))
            {
                systmOne.Start();
                var page = new SystmOneActivatorViewModel(user.Log, new SystmOneActivatorService(user.Log, user.Cancellation), user.Messages);

                page.ApiKey = "key-accepted";
                page.SubmitApiKeyCommand.Execute(null);
                // CanCopy turns true once a device id has been received.
                WaitUntil(() => page.CanCopy, "a device id to copy");
                Assert.False(string.IsNullOrEmpty(page.DeviceId));

                page.ApiKey = "key-unknown";
                page.SubmitApiKeyCommand.Execute(null);
                // A rejected key shows the error banner, turns CanCopy back off and clears
                // DeviceId to null.
                WaitUntil(() => user.Messages.Notification.Message.StartsWith("API key could not be validated") && !page.CanCopy, "the error banner");
                Assert.Null(page.DeviceId);
            }
        }

        private static void WaitUntil(Func<bool> condition, string what)
        {
            // Adds the name of what was awaited to the failure message.
            Assert.True(TestSupport.WaitUntil(condition), "Timed out waiting for " + what);
        }

        /// <summary>
        /// Sends the page's save and waits for its success banner.
        /// </summary>
        private static void Save(StandardUser user, ICommand update)
        {
            // Clears any banner left from an earlier save, so the wait below cannot pass on an old
            // success message.
            user.Messages.DiscardMessage();
            update.Execute(null);
            WaitUntil(() => user.Messages.Notification.Message == "Successfully updated settings", "the saved banner");
        }

        /// <summary>
        /// Resets the page and waits for a fetch to set the property (for a value equal to the
        /// page's initial one).
        /// </summary>
        private static void Refetch(ObservableObject page, ICommand reset, string property)
        {
            // Set by the handler when the named property changes, so the test waits for the change
            // event itself, not for a value.
            var fetched = new ManualResetEventSlim();
            PropertyChangedEventHandler handler = (sender, e) =>
            {
                if (e.PropertyName == property)
                {
                    fetched.Set();
                }
            };
            // The handler is attached before the reset runs, so a fetch that completes at once is
            // still caught.
            page.PropertyChanged += handler;
            reset.Execute(null);
            // Wait returns false if the event is not set within Timeout.
            var done = fetched.Wait(Timeout);
            // The handler is detached before the assert, so it is removed even when the wait timed
            // out.
            page.PropertyChanged -= handler;
            Assert.True(done, "Timed out waiting for a fetch of " + property);
        }

        /// <summary>
        /// App's standard branch on a free loopback port, where the Manager service stand-in (if
        /// started) keeps its settings in a temporary folder.
        /// </summary>
        private sealed class StandardUser : IDisposable
        {
            private readonly ManagerServiceListener _manager;
            /// <summary>
            /// A GUID in "N" format (32 hex digits) gives each instance its own settings folder
            /// under the temp path.
            /// </summary>
            private readonly string _settingsFolder = Path.Combine(Path.GetTempPath(), "am-tests-" + Guid.NewGuid().ToString("N"));

            public Log Log { get; } = TestSupport.NewLog();
            public CancellationTokenService Cancellation { get; } = new CancellationTokenService();
            public MessageService Messages { get; }
            public NonPrivilegedServiceManager ServiceManager { get; }
            public NonPrivilegedSettingsService SettingsService { get; }

            public StandardUser(bool startManager = true)
            {
                // One port, shared by the listener and the socket client below.
                var port = TestSupport.FreeLoopbackPort();
                if (startManager)
                {
                    // Without startManager, _manager stays null, which is why Dispose uses ?. on
                    // it.
                    _manager = new ManagerServiceListener(port, _settingsFolder, Log);
                    _manager.Start();
                }

                Messages = new MessageService(Cancellation);
                // The client uses the same CancellationTokenSource that Dispose cancels through
                // IssueCancellation.
                var socketClient = TestSupport.SocketClient(Log, port, Cancellation.CancellationTokenSource);
                // Both services share this one socket client, as in the container that TestSupport
                // builds.
                ServiceManager = new NonPrivilegedServiceManager(Log, socketClient);
                SettingsService = new NonPrivilegedSettingsService(Log, socketClient);
            }

            public string ReadSettings(string service)
            {
                // The listener stores each service's settings as the service name followed by
                // "Settings.json".
                return File.ReadAllText(Path.Combine(_settingsFolder, service + "Settings.json"));
            }

            public void Dispose()
            {
                // Stops the listener first, then cancels the client's token, and only then deletes
                // the folder.
                _manager?.Stop();
                Cancellation.IssueCancellation();
                // Directory.Delete throws on a missing folder, hence the check; the true argument
                // removes the folder's files as well.
                if (Directory.Exists(_settingsFolder))
                {
                    Directory.Delete(_settingsFolder, true);
                }
            }
        }
    }
}

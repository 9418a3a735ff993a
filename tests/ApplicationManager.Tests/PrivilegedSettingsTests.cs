/*
 * Exercises the elevated settings path with real settings files. Saving through
 * PrivilegedSettingsService must read back unchanged and cause exactly one restart. The Integrate
 * page must report a failed fetch when no settings file exists and still save. A recording
 * controller stands at the bottom of PrivilegedServiceManager in place of a service control
 * manager.
 */
using ApplicationManager.MVVM.ViewModel;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas.ServiceManagement;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ApplicationManager.Tests
{
    public class PrivilegedSettingsTests
    {
        /// <summary>
        /// Mono has no service control manager, so the test records what the elevated branch asks
        /// of the controller.
        /// </summary>
        private class RecordingServiceController : IMivabexServiceController
        {
            /// <summary>
            /// RestartService ignores its delay and timeout and keeps only the service name, in
            /// call order.
            /// </summary>
            public List<string> Restarted { get; } = new List<string>();
            public string[] GetAllMivabexServices() => new string[0];
            public LIServiceObject[] GetAllMivabexServiceStatuses() => new LIServiceObject[0];
            public void RestartService(string serviceName, int delaySeconds, double maxTimeoutSeconds) => Restarted.Add(serviceName);
            public void StartService(string serviceName, double maxTimeoutSeconds) { }
            public void StopService(string serviceName, int delaySeconds) { }
        }

        [Fact]
        public void SavedSettingsReadBackAndTheServiceIsRestarted()
        {
            var log = TestSupport.NewLog();
            var controller = new RecordingServiceController();
            var settingsService = new PrivilegedSettingsService(log, new SharedSettingsWorker(log, new FileManager(log)),
                new PrivilegedServiceManager(log, controller));
            // File.Delete does not throw when the file is absent; removing it here gives the final
            // Pms read no file.
            File.Delete("C:\\Mivabex\\Integrate\\Settings\\" + MivabexServices.Pms + "Settings.json");

            // The set writes the Integrate file, then restarts Integrate through
            // PrivilegedServiceManager down to the recording controller.
            settingsService.SetIntegrateServiceSettings(new IntegrateServiceSettings()
            {
                Process = MivabexServices.Integrate,
                MivabexClientId = "clinic-7",
                Sites = new[] { "A1", "B2" }
            });

            var saved = settingsService.GetIntegrateServiceSettings();
            Assert.Equal("clinic-7", saved.MivabexClientId);
            Assert.Equal(new[] { "A1", "B2" }, saved.Sites);
            // One restart, of Integrate, shows that the gets restarted nothing.
            Assert.Equal(new[] { MivabexServices.Integrate }, controller.Restarted);
            Assert.Null(settingsService.GetPmsServiceSettings());
        }

        [Fact]
        public void IntegratePageWithNoSettingsFile_SavesWithoutSites()
        {
            var log = TestSupport.NewLog();
            var settingsService = new PrivilegedSettingsService(log, new SharedSettingsWorker(log, new FileManager(log)),
                new PrivilegedServiceManager(log, new RecordingServiceController()));
            var messages = new MessageService(new CancellationTokenService());
            // With the file removed, the page's first fetch has nothing to read.
            File.Delete("C:\\Mivabex\\Integrate\\Settings\\" + MivabexServices.Integrate + "Settings.json");

            // The page starts fetching as soon as it is built; the test waits on the notification
            // text to know the fetch has ended.
            var page = new IntegrateSettingsViewModel(settingsService, new CancellationTokenService(), log, messages);
            Assert.True(TestSupport.WaitUntil(() => messages.Notification.Message == "Cannot retrieve settings"), "no fetch error");
            page.ClientId = "clinic-8";
            // Only the client id is set, so the save goes ahead with no sites.
            page.UpdateSettingsCommand.Execute(null);

            Assert.True(TestSupport.WaitUntil(() => messages.Notification.Message == "Successfully updated settings"), "no save");
            // The value is read back from the file that the save wrote.
            Assert.Equal("clinic-8", settingsService.GetIntegrateServiceSettings().MivabexClientId);
        }
    }
}

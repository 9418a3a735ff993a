/*
 * Checks the main window's page switching, the notification banner's timing, and the tab switching
 * inside two pages. The navigation tests resolve view models from the container that
 * TestSupport.Container builds and drive them only through their commands. They read the result
 * back from each view model's NavigationService.CurrentView and title or flag properties. The
 * banner test builds a MessageService and a NotificationBannerViewModel directly and watches the
 * banner through PropertyChanged, so it needs no container.
 */
using ApplicationManager.MVVM.ViewModel;
using ApplicationManager.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace ApplicationManager.Tests
{
    public class ShellTests
    {
        [Fact]
        public void PageCommandsNavigateAndSetTheTitle()
        {
            // The container's socket client points at a free loopback port where this test starts
            // no listener, so only navigation is exercised here.
            using (var provider = TestSupport.Container(TestSupport.FreeLoopbackPort()))
            {
                // MainWindowViewModel is a singleton in the container, and before any command runs
                // it already shows the Running Services page.
                var shell = provider.GetRequiredService<MainWindowViewModel>();
                Assert.IsType<RunningServicesViewModel>(shell.NavigationService.CurrentView);
                Assert.Equal("Running Services", shell.CurrentViewName);

                // Each row pairs a command with the exact page type and title it must produce; the
                // last row returns to Running Services, so going back to the start page is checked
                // too.
                var pages = new (System.Windows.Input.ICommand Command, Type Page, string Title)[]
                {
                    (shell.SystmOneLoginHelperCommand, typeof(SystmOneLoginHelperViewModel), "SystmOne Login Helper Utility"),
                    (shell.ServiceConfigurationsViewCommand, typeof(ServiceConfigurationsViewModel), "Service Configurations Manager"),
                    (shell.SystmOneActivatorCommand, typeof(SystmOneActivatorViewModel), "SystmOne Activator"),
                    (shell.EmisTestHarnessCommand, typeof(EmisTestHarnessViewModel), "Emis Test Harness"),
                    (shell.MessagingTestersCommand, typeof(MessagingTestersViewModel), "Messaging Testers"),
                    (shell.RunningServicesViewCommand, typeof(RunningServicesViewModel), "Running Services"),
                };
                foreach (var page in pages)
                {
                    // The commands are run with a null parameter; the shell's page commands need
                    // none.
                    page.Command.Execute(null);
                    // Assert.IsType matches the exact runtime type, so a derived page would fail.
                    Assert.IsType(page.Page, shell.NavigationService.CurrentView);
                    Assert.Equal(page.Title, shell.CurrentViewName);
                }
            }
        }

        [Fact]
        public void BannerShowsIgnoresRepeatsHidesAfterItsDelayAndDiscards()
        {
            // The banner is wired to this MessageService, so each SendMessage below reaches it
            // directly.
            var messageService = new MessageService(new CancellationTokenService());
            var banner = new NotificationBannerViewModel(messageService);
            var changes = new List<string>();
            // Records every property name the banner raises, so the test can tell a real update
            // from a repeat that changes nothing.
            banner.PropertyChanged += (o, e) => changes.Add(e.PropertyName);

            messageService.SendMessage("Saved", MessageType.Success, 1000);
            Assert.True(banner.NotificationDisplay);
            Assert.Equal("Saved", banner.NotificationMessage);
            Assert.Equal(MessageType.Success, banner.NotificationType);
            Assert.Contains("NotificationDisplay", changes);

            changes.Clear();
            // The same text and type sent while the banner already shows them must raise no
            // PropertyChanged at all.
            messageService.SendMessage("Saved", MessageType.Success, 1000);
            Assert.Empty(changes);
            // The 1000 ms delay falls well inside WaitUntil's ten-second limit.
            Assert.True(TestSupport.WaitUntil(() => !banner.NotificationDisplay));

            // The older message's timer must not hide the newer one.
            messageService.SendMessage("First", MessageType.Info, 200);
            messageService.SendMessage("Second", MessageType.Error, 0);
            // The 500 ms sleep outlasts First's 200 ms timer, so if Second is still shown
            // afterwards, that timer was ignored; Second's own delay of 0 leaves it shown over
            // this window.
            Thread.Sleep(500);
            Assert.True(banner.NotificationDisplay);
            Assert.Equal("Second", banner.NotificationMessage);

            // Discarding clears the message to an empty string rather than null and hides the
            // banner.
            banner.DiscardNotificationCommand.Execute(null);
            Assert.False(banner.NotificationDisplay);
            Assert.Equal(string.Empty, banner.NotificationMessage);
        }

        [Fact]
        public void SubPagesSwitchAndFlagTheSelectedTab()
        {
            using (var provider = TestSupport.Container(TestSupport.FreeLoopbackPort()))
            {
                // ServiceConfigurationsViewModel opens on the manager settings page; its
                // IsXDefault flags are false for the page being shown and true for the others.
                var configurations = provider.GetRequiredService<ServiceConfigurationsViewModel>();
                Assert.IsType<ManagerSettingsViewModel>(configurations.NavigationService.CurrentView);
                Assert.False(configurations.IsManagerDefault);

                // Pages are chosen by a string key; "Calling" selects the calling settings page.
                configurations.UpdateSelectedConfigPage.Execute("Calling");
                Assert.IsType<CallingSettingsViewModel>(configurations.NavigationService.CurrentView);
                // After the switch only IsCallingDefault is false, which marks Calling as the
                // selected tab.
                Assert.Equal(new[] { true, true, true, false },
                    new[] { configurations.IsManagerDefault, configurations.IsIntegrateDefault, configurations.IsPmsDefault, configurations.IsCallingDefault });

                var testers = provider.GetRequiredService<MessagingTestersViewModel>();
                Assert.IsType<ComPortTesterViewModel>(testers.NavigationService.CurrentView);
                // The testers page opens on the COM port tester, and the "UDP" key moves it to the
                // UDP tester.
                testers.UpdateSelectedConfigPage.Execute("UDP");
                Assert.IsType<UdpTesterViewModel>(testers.NavigationService.CurrentView);
                // The flag of the page just left turns true and the new page's flag turns false,
                // the same pattern as the configurations page.
                Assert.True(testers.IsComPortDefault);
                Assert.False(testers.IsUdpDefault);

                // TCP has no page: nothing changes.
                testers.UpdateSelectedConfigPage.Execute("TCP");
                Assert.IsType<UdpTesterViewModel>(testers.NavigationService.CurrentView);
            }
        }
    }
}

/*
 * Shared helpers for the tests: a fresh Log, a polling wait, a free loopback port, and a socket
 * client aimed at that port. Container registers the services and view models as App does for a
 * standard user, with one Log, one CancellationTokenService and one SocketClientService shared by
 * the service manager and the settings service. Tests build the client or the container on a port
 * from FreeLoopbackPort, and then poll for background results with WaitUntil.
 */
using ApplicationManager.Core;
using ApplicationManager.Interfaces;
using ApplicationManager.MVVM.ViewModel;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ApplicationManager.Tests
{
    static class TestSupport
    {
        /// <summary>
        /// Every call returns a new Log with the same two fixed names.
        /// </summary>
        public static Log NewLog() => new Log("ApplicationManagerTests", "test");

        /// <summary>
        /// Polls until the condition holds or ten seconds pass; the view models work in
        /// background tasks.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int timeoutMilliseconds = 10000)
        {
            // The condition is checked once at the start, and a true result returns at once; after
            // that it is checked about every 20 ms, roughly 500 times within the 10000 ms default,
            // before the method returns false.
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.ElapsedMilliseconds > timeoutMilliseconds)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        public static int FreeLoopbackPort()
        {
            // Port 0 lets the operating system choose a free port, and the port is read from the
            // bound endpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener releases the port so that the caller can bind it.
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The standard user's socket client, pointed at a loopback port of the test.
        /// </summary>
        public static SocketClientService SocketClient(Log log, int port, CancellationTokenSource cancellationTokenSource)
        {
            // Messages to the service are encoded as ASCII.
            return new SocketClientService(new TcpSocketClientParameters()
            {
                Log = log,
                IpEndPoint = new IPEndPoint(IPAddress.Loopback, port),
                CancellationTokenSource = cancellationTokenSource,
                Encoding = Encoding.ASCII
            });
        }

        /// <summary>
        /// Registers the services and view models the way App does for a standard user.
        /// </summary>
        public static ServiceProvider Container(int managerPort)
        {
            var services = new ServiceCollection();
            var log = NewLog();
            var cancellationTokenService = new CancellationTokenService();
            // One client serves both services registered below, so their requests go to the same
            // endpoint and share one cancellation source.
            var socketClient = SocketClient(log, managerPort, cancellationTokenService.CancellationTokenSource);
            services.AddSingleton(log);
            services.AddSingleton(cancellationTokenService);
            services.AddSingleton<IServiceManager>(new NonPrivilegedServiceManager(log, socketClient));
            services.AddSingleton<ISettingsService>(new NonPrivilegedSettingsService(log, socketClient));
            // NavigationService is transient, so the shell and each page with sub-pages get their
            // own instance and navigate independently.
            services.AddTransient<NavigationService>();
            services.AddSingleton<MessageService>();
            // These services are registered as ready-made instances that share the single log.
            services.AddSingleton(new ComPortMessagingService(log));
            services.AddSingleton(new UdpMessagingService(log));
            services.AddSingleton(new EmisTestHarnessRequestService(log));
            services.AddSingleton<MainWindowViewModel>();
            services.AddSingleton<RunningServicesViewModel>();
            services.AddSingleton<ServiceConfigurationsViewModel>();
            services.AddTransient<ManagerSettingsViewModel>();
            services.AddTransient<IntegrateSettingsViewModel>();
            services.AddTransient<PmsSettingsViewModel>();
            services.AddTransient<CallingSettingsViewModel>();
            services.AddSingleton<SystmOneLoginHelperViewModel>();
            services.AddTransient<SystmOneActivatorService>();
            services.AddSingleton<SystmOneActivatorViewModel>();
            services.AddSingleton<NotificationBannerViewModel>();
            services.AddSingleton<EmisTestHarnessViewModel>();
            services.AddSingleton<MessagingTestersViewModel>();
            services.AddSingleton<ComPortTesterViewModel>();
            services.AddSingleton<UdpTesterViewModel>();
            // Pages are created through this factory from the same provider, so a singleton page
            // the shell navigates to is the same instance a test resolves directly.
            services.AddSingleton<Func<Type, ViewModel>>
                (provider => viewModelType => (ViewModel)provider.GetRequiredService(viewModelType));
            return services.BuildServiceProvider();
        }
    }
}

/*
 * Composes the application at start-up. The constructor builds a dependency-injection container
 * and picks the service and settings implementations by whether the process is elevated. Elevated
 * runs control services directly and read a debug flag from a local settings file, creating that
 * file when it is absent. Standard runs route the same interfaces through the socket client. One
 * CancellationTokenService instance is shared by the socket client, the service controller and the
 * container, so OnExit cancels them together, and OnStartup resolves the main window, which pulls
 * in its view model and their dependencies.
 */
using ApplicationManager.Core;
using ApplicationManager.Interfaces;
using ApplicationManager.MVVM.ViewModel;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using Integrate.SharedSchemas;
using Integrate.SharedSchemas.ServiceManagement;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace ApplicationManager
{
    public partial class App : Application
    {
        private readonly ServiceProvider _provider;
        public App()
        {
            var services = new ServiceCollection();

            #region Singleton Services

            var applicationRoleService = new ApplicationRoleService();
            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            // Stays false unless an elevated run reads a settings file whose Debug flag is set, so
            // standard runs always log without debug output.
            var runningAsDebug = false;
            var log = new Log(MivabexServices.ApplicationManager, fileVersion);

            var cancellationTokenService = new CancellationTokenService();

            // Built in both modes and registered as a singleton, though only the
            // standard-privilege branch hands it to a manager.
            ITcpSocketClient socketClient = new SocketClientService(log, cancellationTokenService);
            ISettingsService settingsService = null;
            IServiceManager serviceManager = null;

            if (applicationRoleService.RunningAsAdministrator)
            {
                log.LogMessage(nameof(App) + " : ctor", "Application is running with ELEVATED privileges");
                var uiSettingsPath = "C:\\Mivabex\\Integrate\\Settings\\ApplicationManagerSettings.json";
                IFileManager fileManager = new FileManager(log);
                ISharedSettingsWorker settingsWorker = new SharedSettingsWorker(log, fileManager);
                IMivabexServiceController serviceController = new MivabexServiceController(log, cancellationTokenService.CancellationTokenSource);

                serviceManager = new PrivilegedServiceManager(log, serviceController);
                settingsService = new PrivilegedSettingsService(log, settingsWorker, serviceManager);
                // A missing file is generated before the read below, so the read always has a file
                // to open; the creation is logged at error level.
                if(!fileManager.DoesFileExist(uiSettingsPath))
                {
                    settingsWorker.GenerateManagerUiSettings(uiSettingsPath, MivabexServices.ApplicationManager, false);
                    log.LogError(nameof(App), "Settings file missing. It has been created at " + uiSettingsPath);
                }

                var uiSettings = settingsWorker.GetManagerUiSettings(uiSettingsPath);
                // A null result leaves debug logging off.
                if (uiSettings != null)
                {
                    runningAsDebug = uiSettings.Debug;
                }
            }
            else
            {
                log.LogMessage(nameof(App) + " : ctor", "Application is running with STANDARD privileges");
                serviceManager = new NonPrivilegedServiceManager(log, socketClient);
                settingsService = new NonPrivilegedSettingsService(log, socketClient);
            }
            log.SetDebug(runningAsDebug);
            // Registering these ready-made instances makes the container return the same objects
            // built above, so every consumer shares one log and one cancellation source.
            services.AddSingleton<Log>(log);
            services.AddSingleton(applicationRoleService);
            services.AddSingleton(cancellationTokenService);
            services.AddSingleton(serviceManager);
            services.AddSingleton(socketClient);
            services.AddSingleton(settingsService);
            services.AddTransient<NavigationService>();
            services.AddSingleton<MessageService>();
            services.AddSingleton(new ComPortMessagingService(log));
            services.AddSingleton(new UdpMessagingService(log));
            try
            {
                // The constructor creates a COM object and can throw; on failure only an error is
                // logged and the service stays unregistered, so anything requiring it cannot then
                // be resolved.
                services.AddSingleton(new EmisTestHarnessRequestService(log));
            }
            catch (Exception ex)
            {
                log.LogError($"{nameof(App)} : ctor", $"Could not create instance of {nameof(EmisTestHarnessRequestService)}. Exception: {ex}");
            }


            #endregion

            #region View Models
            // Singleton view models keep their state for the life of the container, while the
            // transient ones are built fresh on each resolution.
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
            #endregion

            #region Windows

            services.AddSingleton(provider =>
                new MainWindow { DataContext = provider.GetRequiredService<MainWindowViewModel>() });
            // Factory that resolves a view model from its runtime type; the cast throws if the
            // resolved object is not a Core.ViewModel.
            services.AddSingleton<Func<Type, Core.ViewModel>>
                (provider => viewModelType => (Core.ViewModel)provider.GetRequiredService(viewModelType));
            #endregion

            _provider = services.BuildServiceProvider();
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Resolving the window constructs its view model and that view model's
                // dependencies; a missing registration raises InvalidOperationException, which is
                // printed and rethrown.
                _provider.GetRequiredService<MainWindow>().Show();
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Cancels the shared source before the base exit runs, signalling the socket client,
            // service controller and message service that hold it.
            _provider.GetRequiredService<CancellationTokenService>().IssueCancellation();
            base.OnExit(e);
        }
    }
}

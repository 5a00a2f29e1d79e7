/*
 * Runs the WPF application's startup and shutdown. It shows a splash screen, picks the service
 * name, and sets up logging, theme, arguments and culture. It then enforces a single instance,
 * checks the local service, and brings up the container and the RPC/Net communication. A 500 ms
 * timer polls until settings have loaded, and outside the IsZalvodor variant the benefit data too.
 * The shell is then built behind the splash, and the reboot prompt, What's New, activation and
 * home screen follow in that order where they apply. Startup failures show a message and end the
 * process through CustomShutdown or Environment.Exit with a distinct ExitCode, while the shared
 * flags _isShuttingDown and _isRemote gate the exception handlers and the two-second service
 * watchdog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using Zalvodor.Contracts;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;
using Zalvodor.ViewModels;
using Zalvodor.Views;
using DkUserCtrl;
using System.Timers;
using Timer = System.Timers.Timer;
using System.ServiceProcess;
using System.Text;
using Microsoft.Win32;
using System.Diagnostics;
using System.Globalization;
using VALVANIA.TM.Test;


namespace Zalvodor
{
	public partial class App : Application
	{
        /// <summary>
        /// Cast to int and passed to Shutdown or Environment.Exit as the process exit code; each
        /// failure path in this class uses its own value.
        /// </summary>
        private enum ExitCode : int
		{
			None                        = 0x00,
			AppAlreadyRunning           = 0x01,
			CheckForRequiredData        = 0x02,
			StartServiceCommunication   = 0x03,
			ShowWhatsNewWindow          = 0x05,
			CannotStartService          = 0x06,
			AdminRequiredUserNotAdmin   = 0x07,
			DispatcherStartupException  = 0x65,
			OnStartupException          = 0x67,
			UnhandledBackgroundException  = 0x68,
			FailedToProcessException    = 0x69,
            NeedsReboot                 = 0x6A
		}

		/// <summary>
		/// Replaced in OnStartup according to ProductInfoHelper.IsZalvodor before anything reads
		/// it; both the startup service check and the watchdog use it.
		/// </summary>
		private string _serviceName = VLOCITY_SERVICE_NAME;
		/// <summary>
		/// Set by CustomShutdown and MainWindowClosing. Once true, the UI exception handler ignores
		/// exceptions, the background handler skips its dialog and the watchdog disables its timer.
		/// </summary>
		private bool _isShuttingDown;
		private SettingsManager _settingsManager;
		private BenefitAnalyzerViewModel _benefitAnalyzer;
		/// <summary>
		/// Filled by ParseArgs from -Host, defaulting to "localhost"; StartServiceCommunication may
		/// replace it with the machine name when joining the net fails under "localhost".
		/// </summary>
		private string _hostName;

		/// <summary>
		/// Limits the not-running dialog to once per outage: cleared when the dialog is raised, set
		/// again as soon as the service is seen Running.
		/// </summary>
		private bool _notifyUserServiceNotRunning = true;

		/// <summary>
		/// Minimum time in milliseconds the splash stays visible, counted from DoSplashScreen.
		/// </summary>
		private const int SPLASH_DISPLAY_TIME = 3000;
        /// <summary>
        /// Default fade passed to SplashScreen.Close by CloseSplashIfShowing.
        /// </summary>
        private const int SPLASH_FADE_TIME = 300;
        private DateTime _startTime;
		private const string VLOCITY_SERVICE_NAME = "V-locity";
	    private const string ZALVODOR_SERVICE_NAME = "Zalvodor";
        /// <summary>
        /// Upper bound for CheckForRequiredData; at the 500 ms tick interval this is about 30
        /// polls.
        /// </summary>
        private const int WAIT_FOR_PRODUCT_DATA_IN_SECONDS = 15;
        /// <summary>
        /// A DispatcherTimer, so CheckForRequiredData runs on the UI thread.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _requiredDataTimer = new System.Windows.Threading.DispatcherTimer();
		/// <summary>
		/// Raises Elapsed every 2000 ms on a thread-pool thread, which is why CheckServiceIsRunning
		/// goes through the Dispatcher to show its dialog.
		/// </summary>
		private readonly Timer _checkServiceTimer = new Timer(2000);

		/// <summary>
		/// Used once by CheckSplashTimer, which stops it and then sets it to null.
		/// </summary>
		private Stopwatch _splashTimer = new Stopwatch();

		private SplashScreen _splashScreen;

		protected override void OnStartup(StartupEventArgs e)
		{
			try
			{
                // Shown first so the splash is up before the slower steps below.
                DoSplashScreen();

			    if (ProductInfoHelper.IsZalvodor)
			    {
			        _serviceName = ZALVODOR_SERVICE_NAME;
			    }
			    else
			    {
			        _serviceName = VLOCITY_SERVICE_NAME;
			    }
                InitLogFile();

				base.OnStartup(e);

				SetTheme();

				ParseArgs(e.Args);

				SetCultureSettings();

				// Checked before any service or communication setup, so a second instance exits
				// with AppAlreadyRunning without touching the service.
				if (SingleAppHelper.AppAlreadyRunning())
				{
					CustomShutdown(ExitCode.AppAlreadyRunning);

					return;
				}

                // Only an exact "localhost" host, the default, gets the service check; a host
                // given with -Host skips it.
                if (_hostName == "localhost" && !CheckStartZalvodorService(true))
				{
					return;
				}

				Container.InitializeWithMef();

				Execute.InitializeWithDispatcher();

				AccessibilityHelper.SubscribeSystemEvents();

				// The handlers are attached only from here on; exceptions raised earlier in
				// OnStartup reach the catch below instead.
				Exit += OnExit;

				AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

				DispatcherUnhandledException += OnDispatcherUnhandledException;

				UpdateAppSettings();

				// Force the ConfigManager to initialize.
				// Managers cannot perform tasks that require communication with the service until after the ConfigManager has been initialized.
				ConfigManager.GetInstance();

				// StartServiceCommunication and CheckConnectionState shut the app down themselves
				// on failure, so a plain return is enough here.
				if (!StartServiceCommunication())
				{
					return;
				}

				if (!CheckConnectionState())
				{
					return;
				}

			    // The loads requested here are what the timer started next polls for.
			    RequestData();

				StartCheckForRequiredDataTimer();
			}
			catch (Exception ex)
			{
				// The splash is top-most, so it is closed before the error dialog appears.
				CloseSplashIfShowing();

				ErrorHandler.ShowException(ex);

				CustomShutdown(ExitCode.OnStartupException);
			}
		}

		private void DoSplashScreen()
		{
            _splashScreen = new SplashScreen(ProductInfoHelper.SplashScreenImage);
            // Not auto-closed on load and kept top-most; it stays until CloseSplashIfShowing
            // closes it.
            _splashScreen.Show(false, true);
            _splashTimer.Start();
        }

		private void InitLogFile()
		{
			CreateLogFolder();

			LogHelper.InitLogFile(ProductInfoHelper.LogFilePath, LogLevel.Error
                                 , AppConstants.EVENT_LOG_SOURCE
                                 , AppConstants.EVENT_LOG_EVENT_ID);

			LogHelper.LogSystemInfo();
		}

		/// <summary>
		/// Because of Conditional("DEBUG"), calls are compiled out in other builds, so these
		/// folders are only created in debug builds.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private void CreateLogFolder()
		{
			try
			{
				// An existing log file means the folders already exist.
				if (File.Exists(ProductInfoHelper.LogFilePath))
				{
					return;
				}

				string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

				string folderPath = Path.Combine(appData, AppConstants.COMPANY_DATA_FOLDER);

				if (!Directory.Exists(folderPath))
				{
					Directory.CreateDirectory(folderPath);
				}

                folderPath = Path.Combine(appData, ProductInfoHelper.ProductDataFolder);

				if (!Directory.Exists(folderPath))
				{
					Directory.CreateDirectory(folderPath);
				}
			}
			catch
			{
				// Don't throw as logging should not cause the application to fail
			}
		}

		private bool CheckConnectionState()
		{
			// Check Connection State
			int retry = 0;
			// Blocks the UI thread: a 1 s sleep, then up to five 4 s sleeps while the state is
			// Undefined, so at most 21 s pass before the decision.
			RpcCommMgr commMgr = RpcCommMgr.GetInstance();
			Thread.Sleep(1000);

			// Wait for service to start
			for (; (commMgr.ConnectionState == ServiceConnectionState.Undefined) && (retry < 5); retry++)
			{
				Thread.Sleep(4000);
			}

			// IncompatibleVersion is let through as well as success; any other state, including
			// Undefined after all retries, ends the app.
			if ((commMgr.ConnectionState != ServiceConnectionState.CONNECTION_SUCCESS)
				&& (commMgr.ConnectionState != ServiceConnectionState.IncompatibleVersion))
			{
				// Uses a shorter 100 ms fade so the splash is gone before the modal dialog.
				CloseSplashIfShowing(100);

                MessageDialog.ShowDialog(MessageDialog.DefaultTitle, string.Format(global::Zalvodor.Properties.Resources.Common_UnableToStart_CannotConnectToService, ProductInfoHelper.Product)
					                        , null, MessageDialogImage.Information, MessageDialogButtons.Ok);

				LogHelper.Log(LogLevel.Error, $"Unable to connect to service. Service State: {commMgr.ConnectionState}");

				CustomShutdown(ExitCode.StartServiceCommunication);

				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Parses the command line parameters and initializes the appropriately params.
		/// </summary>
		/// <param name="args">Command Line Args.</param>
		private void ParseArgs(string[] args)
		{
			LogHelper.Log(LogLevel.Info, "Command Line Arguments: " + String.Join(" ", args));

			// Keys are case-insensitive, so "-host" and "-Host" match. When a name repeats, the
			// last value wins.
			Dictionary<string, string> arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			for (int index = 0; index < args.Length; index++)
			{
				if (args[index].StartsWith("-"))
				{
					string name = args[index];
					string value = String.Empty;

					// A value is consumed only when the next token does not start with "-". For
					// example, "-Host server1 -LogLevel debug -Verbose" gives Host=server1,
					// LogLevel=debug and Verbose="". Tokens that do not follow a name are skipped.
					if ((args.Length > index + 1) && (!args[index + 1].StartsWith("-")))
					{
						index++;

						value = args[index];
					}

					arguments[name] = value;
				}
			}

			// Default to "localhost", but allow an alternative host to be specified.
            string hostName;
			_hostName = (arguments.TryGetValue("-Host", out hostName) ? hostName : "localhost");

			string logLevel;
			LogLevel level;
			// Parsed ignoring case; a missing value or one that names no LogLevel member falls
			// back to Error.
			LogHelper.LogLevel = (arguments.TryGetValue("-LogLevel", out logLevel)
								  && Enum.TryParse(logLevel, true, out level) ? level : LogLevel.Error);

			LogHelper.Log(LogLevel.Info, "Host: " + _hostName);
			LogHelper.Log(LogLevel.Info, "LogLevel: " + LogHelper.LogLevel);
        }


        //Once upgraded app restart upgrade data
        private void UpdateAppSettings()
		{
			try
			{
				// After Upgrade pulls in the previous version's user settings, the flag is
				// cleared. The change is written only by Settings.Default.Save in
				// SaveLocalSettings at exit.
				if (Settings.Default.UpgradeRequired)
				{
					Settings.Default.Upgrade();
					Settings.Default.UpgradeRequired = false;
				}
			}
			catch (Exception)
			{
				// There are occasions, such as when there is very little disk space, that the Windows Settings service is busy and the settings file cannot be opened for writing.
			}
		}

		private void SetTheme()
		{
			// Set appropriate theme at startup -- defer to Win32 API call to determine current mode (Normal/HighContrast)
			if (AccessibilityHelper.HighContrast)
                AccessibilityHelper.SetHighContrastTheme();
		}

		private void RequestData()
		{
			// The casts to concrete types throw if the container returns another implementation;
			// OnStartup's catch then shows the error and shuts down.
			_settingsManager = (SettingsManager)Container.Get<ISettingsManager>();

			StatManager statManager = (StatManager)Container.Get<IStatManager>();

			_settingsManager.RequestData();

			_benefitAnalyzer = (BenefitAnalyzerViewModel)Container.Get<IBenefitAnalyzer>();
            // The benefit analyzer is not shown for Zalvodor
            if (!ProductInfoHelper.IsZalvodor)
            {
                // Requested only outside IsZalvodor, matching the same condition in
                // CheckForRequiredData that waits for it.
                _benefitAnalyzer.GetData();
            }
            PerformanceManager.GetInstance().RequestVolumeTresholdData();
        }

		private void StartCheckForRequiredDataTimer()
		{
			_requiredDataTimer.Interval = TimeSpan.FromMilliseconds(500);

			_requiredDataTimer.Tick += (sender, args) => CheckForRequiredData();

			// The 15 s window counts from here, not from process start.
			_startTime = DateTime.Now;

			_requiredDataTimer.Start();
		}

		private void StartCheckServiceIsRunningTimer()
		{
			// Each call adds another handler; ShowUI calls this once.
			_checkServiceTimer.Elapsed += (sender, args) => CheckServiceIsRunning();

			_checkServiceTimer.Enabled = true;
		}

		private void CheckForRequiredData()
		{
			// The timeout is tested before the loaded flags, so at 15.2 s the app exits with
			// CheckForRequiredData even if the data has just arrived.
			if (DateTime.Now - _startTime > TimeSpan.FromSeconds(WAIT_FOR_PRODUCT_DATA_IN_SECONDS))
			{
				_requiredDataTimer.Stop();

				ShowErrorWithShutdown(ExitCode.CheckForRequiredData, 
                    string.Format(global::Zalvodor.Properties.Resources.Error_FailedToConnectToService,ProductInfoHelper.Product, GetComputerName()));
				return;
			}

			if (!_settingsManager.IsLoaded)
			{
				return;
			}

            if (!ProductInfoHelper.IsZalvodor)
            {
                if (!_benefitAnalyzer.IsLoaded)
                {
                    return;
                }
            }

			// Stopped before the admin check and InitUI, so no further tick re-enters this method.
			_requiredDataTimer.Stop();

			// A non-admin user is only rejected after the data has loaded, and the app ends with
			// AdminRequiredUserNotAdmin.
			if (!UserAdminHelper.IsAdmin())
			{
				ShowErrorWithShutdown(ExitCode.AdminRequiredUserNotAdmin,
					string.Format(global::Zalvodor.Properties.Resources.App_NotAuthorized, ProductInfoHelper.Product));
				return;
			}

			// InitUI builds the shell while the splash is still up.
			Dispatcher.Invoke(new Action(InitUI));
		}

		private bool CheckStartZalvodorService(bool showError)
		{
			LogHelper.Log(LogLevel.Debug, "Checking/starting V-locity service...");

			try
			{
				var serviceManager = new ServiceManager();
				serviceManager.setServiceName(_serviceName);

                // A service that is not running and an exception take separate paths. The
                // exception path uses the FailedToStartService text and passes the exception as
                // details.
                if (!serviceManager.CheckServiceRun())
				{
					if (showError)
					{
						ShowErrorWithShutdown(ExitCode.CannotStartService,
							string.Format(global::Zalvodor.Properties.Resources.Error_FailedToConnectToService, ProductInfoHelper.Product, GetComputerName()));
					}

					return false;
				}
			}
			catch (Exception ex)
			{
				if (showError)
				{
					ShowErrorWithShutdown(ExitCode.CannotStartService, 
						string.Format(global::Zalvodor.Properties.Resources.Error_FailedToStartService, ProductInfoHelper.Product, GetComputerName()), ex.ToString());
				}

				return false;
			}

			return true;
		}

		private bool StartServiceCommunication()
		{
			LogHelper.Log(LogLevel.Debug, "Initializing CommManager and APIs... Host: " + _hostName);

			// "localhost" is handed to RpcCommMgr as the real machine name.
			RpcCommMgr.GetInstance().ComputerName = (_hostName == "localhost" ? Environment.MachineName : _hostName);

			// Remote only if the host matches none of "localhost", the machine name or the FQDN,
			// ignoring case; for example, -Host with this machine's FQDN counts as local. This is
			// computed before the retry below can change _hostName.
			_isRemote = !_hostName.Equals("localhost", StringComparison.OrdinalIgnoreCase)
			            && !_hostName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)
			            && !_hostName.Equals(AppHelper.GetFQDN(), StringComparison.OrdinalIgnoreCase);

			// Results 0 and 203 continue; any other result falls through to the error and
			// StartServiceCommunication exit code.
			uint result = RpcCommMgr.GetInstance().Init(_isRemote);

			switch (result)
			{
				case 0:
				case 203:
					string netServicePort = null;
					// A missing key, or a value that is not a string (the cast throws), ends with
					// null here. Null or empty then falls back to AppConstants.NetApiServiceName.
					try
					{
						netServicePort = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Priritix Technologies\Zalvodor\UserSettings",
							"DK_NetServiceName", null);
					}
					catch (Exception)
					{
						// Ignore
					}

					if (string.IsNullOrEmpty(netServicePort))
					{
						netServicePort = AppConstants.NetApiServiceName; // Default port
					}

					LogHelper.Log(LogLevel.Debug, "Starting Net service on port: " + netServicePort);

					CommManager.GetInstance();

					// Failures of these Net API calls are only logged, and the method still
					// returns true; CheckConnectionState makes the final decision.
					if (DK_NetAPI.DK_NetStartup() != 0)
					{
						LogHelper.Log(LogLevel.Error, "DK_NetAPI.DK_NetStartup failed.");
					}

					if (DK_NetAPI.CreateNode(AppConstants.NetApiStartupType) != 0)
					{
						LogHelper.Log(LogLevel.Error, "DK_NetAPI.CreateNode failed.");
					}

					// Output buffers of capacity 256; each capacity is passed alongside its buffer
					// as that buffer's size.
					StringBuilder nodeDescription = new StringBuilder(256);
					StringBuilder nodeName = new StringBuilder(AppConstants.NetApiNodeName.ToString(), 256);

					int joinNetResult = DK_NetAPI.JoinNet(AppConstants.NetApiName, AppConstants.NetApiPassword, new StringBuilder(_hostName), new StringBuilder(netServicePort),
						nodeDescription, (uint)nodeDescription.Capacity, nodeName, (uint)nodeName.Capacity);

					// Retried only for an exact "localhost"; the reassignment also decides the
					// HostName given to the shell below.
					if ((joinNetResult != 0) && (_hostName == "localhost"))
					{
						// In some cases, the service does not accept the NET API node name of 'localhost'.  If detected, we'll try again using the machine's name.
						_hostName = Environment.MachineName;

						joinNetResult = DK_NetAPI.JoinNet(AppConstants.NetApiName, AppConstants.NetApiPassword, new StringBuilder(_hostName), new StringBuilder(netServicePort),
							nodeDescription, (uint)nodeDescription.Capacity, nodeName, (uint)nodeName.Capacity);
					}

					if (joinNetResult != 0)
					{
						LogHelper.Log(LogLevel.Error, "DK_NetAPI.JoinNet failed.");
					}

					// For remote systems, probably can remove eventually once we can get the localized host name from the service (in some cases '.' is returned).
					ShellViewModel shell = (ShellViewModel)Container.Get<IShell>();
					// "localhost" is displayed as the machine name.
					shell.HostName = _hostName.Equals("localhost", StringComparison.OrdinalIgnoreCase)
					                 ? Environment.MachineName
					                 : _hostName;

					return true;
			}

			// Reached for any Init result other than 0 or 203.
			ShowErrorWithShutdown(ExitCode.StartServiceCommunication, string.Format(global::Zalvodor.Properties.Resources.Error_FailedToConnectToService, ProductInfoHelper.Product, GetComputerName()));

			return false;
		}

		private void ShowErrorWithShutdown(ExitCode exitCode, string message, string details = null)
		{
			// Closed first because the top-most splash could otherwise cover the error dialog.
			CloseSplashIfShowing();

			ErrorHandler.ShowError(message, details);

			// Null before RequestData runs, so failures early in startup skip this log line.
			if (_settingsManager != null)
			{
				LogHelper.Log(LogLevel.Info, _settingsManager.GetLoadedEventsInfo());
			}

			// ExitCode.None shows the error without shutting down.
			if (exitCode != ExitCode.None)
			{
				CustomShutdown(exitCode);
			}
		}

		private string GetComputerName()
		{
			// Assume it's the machine's name if the CommManager isn't initialized properly.
			string computerName = RpcCommMgr.GetInstance().ComputerName;

			// Empty when RpcCommMgr has not yet been given a name.
			if (string.IsNullOrEmpty(computerName))
			{
				computerName = Environment.MachineName;
			}

			return computerName;
		}

		private void CheckSplashTimer()
		{
			_splashTimer.Stop();

			// For example, 1200 ms elapsed leaves 1800 ms; 3500 ms elapsed gives -500, which is
			// raised to 50 so the timer still fires.
			int remainingTime = SPLASH_DISPLAY_TIME - (int)_splashTimer.ElapsedMilliseconds;

			if (remainingTime < 50)
			{
				remainingTime = 50;
			}

			DispatcherTimer stopwatchTimer = new DispatcherTimer();

			stopwatchTimer.Interval = TimeSpan.FromMilliseconds(remainingTime);

			stopwatchTimer.Tick += CloseSplashAndShowUI;

			stopwatchTimer.Start();

			_splashTimer = null;
        }

		private void CloseSplashAndShowUI(object sender, EventArgs eventArgs)
		{
			DispatcherTimer timer = (DispatcherTimer)sender;

			timer.Stop();

			CloseSplashIfShowing();

			DispatcherTimer fadeTimer = new DispatcherTimer();
			// 400 ms is longer than the 300 ms default fade, so the main window appears only after
			// the splash has faded out.
			fadeTimer.Interval = TimeSpan.FromMilliseconds(400);

			fadeTimer.Tick += ShowUI;

			fadeTimer.Start();
		}

		private void ShowUI(object sender, EventArgs eventArgs)
		{
			((DispatcherTimer)sender).Stop();

			// Resolved before the reboot check and used only by the What's New and activation
			// dialogs.
			IWindowManager windowManager = Container.Get<IWindowManager>();

            // Whichever button is pressed, the app exits with NeedsReboot; Ok first starts the
            // restart.
            if (!_isRemote && _settingsManager.ProductData.NeedsReboot)
            {
                // Reboot is only supported for the local machine (not remote)
                if (MessageDialog.ShowDialog(global::Zalvodor.Properties.Resources.App_SystemBootRequired,
                    string.Format(global::Zalvodor.Properties.Resources.App_RebootMessage, ProductInfoHelper.Product),
                    null, MessageDialogImage.None, MessageDialogButtons.OkCancel,
                    global::Zalvodor.Properties.Resources.Command_RebootNow, global::Zalvodor.Properties.Resources.Command_RebootLater) == MessageDialogResult.Ok)
                {
                    Restart();
                    CustomShutdown(ExitCode.NeedsReboot);
                    return;
                }

                CustomShutdown(ExitCode.NeedsReboot);

                return;
            }

            // The watchdog starts only after the reboot prompt has been passed.
            StartCheckServiceIsRunningTimer();
            if (!ProductInfoHelper.IsZalvodor)
            {
                if (!ShowWhatsNewIfNeeded(windowManager))
                {
                    return;
                }
            }
			// Trialware skips activation; a false result stops here without showing the home
			// screen.
			if (!_settingsManager.ProductData.IsTrialware)
			{
				if (!ShowActivationIfNeeded(windowManager))
				{
					return;
				}
			}

			ShowHomeScreen();
		}

		private static void Restart()
		{
			// Runs a hidden cmd with an immediate restart; Process.Start returns without waiting
			// for it.
			var startInfo = new ProcessStartInfo
			{
				WindowStyle = ProcessWindowStyle.Hidden,
				FileName = "cmd",
				Arguments = "/C shutdown -r -t 0"
			};

			Process.Start(startInfo);
		}

		private void ShowHomeScreen()
		{
			// From here on, closing the main window ends the app.
			ShutdownMode = ShutdownMode.OnMainWindowClose;

			// Marks the app as shutting down and clears IsFirstTimeHomeScreen, which is saved at
			// exit.
			MainWindow.Closing += (sender, args) => MainWindowClosing();

			ShellViewModel shell = (ShellViewModel)Container.Get<IShell>();

			// MainWindow was assigned in PreloadShellView; here it is only made visible.
			MainWindow.Visibility = Visibility.Visible;
		}

		private void InitUI()
		{
			PreloadShellView();
			PreloadReportViewer();

			CheckSplashTimer();
		}

		private void PreloadShellView()
		{
			IWindowManager windowManager = Container.Get<IWindowManager>();

			ShellViewModel shell = (ShellViewModel)Container.Get<IShell>();

			// ShowHomeScreen later relies on this assignment of MainWindow.
			MainWindow = windowManager.ShowWindow(shell, false);

			shell.DisplayInitialScreen();
		}

		private void PreloadReportViewer()
		{
			// Created and closed straight away, while the splash is still up, so the first
			// construction of this window happens during startup.
			ReportViewerWindow reportViewer = new ReportViewerWindow();

			reportViewer.Close();
		}
	    /// <summary>
	    /// Set in StartServiceCommunication; read by ShowUI to skip the reboot prompt and by the
	    /// watchdog to stop itself.
	    /// </summary>
	    private bool _isRemote;
	    private bool ShowActivationIfNeeded(IWindowManager windowManager)
		{
			if (!_settingsManager.ProductData.ActivationData.IsActivationRequired)
			{
				return true;
			}

			IActivationWindow activationWindow = Container.Get<IActivationWindow>();

			windowManager.ShowDialog(activationWindow);

			// A closing flag on the view model makes ShowUI stop before the home screen.
			return !((ActivationWindowViewModel)activationWindow).IsAppClosing;
		}

		private bool ShowWhatsNewIfNeeded(IWindowManager windowManager)
		{
			if (Settings.Default.IsFirstTimeWelcomeScreen)
			{
				IWhatsNewWindow whatsNewWindow = Container.Get<IWhatsNewWindow>();

				// A false dialog result ends the app with ShowWhatsNewWindow.
				if (!windowManager.ShowDialog(whatsNewWindow))
				{
					CustomShutdown(ExitCode.ShowWhatsNewWindow);

					return false;
				}

				// Cleared only after the dialog is accepted; it is persisted when
				// SaveLocalSettings runs at exit.
				Settings.Default.IsFirstTimeWelcomeScreen = false;
			}

			return true;
		}


		private void CustomShutdown(ExitCode exitCode)
		{
			// Set before Shutdown so the exception handlers and the watchdog already see it while
			// shutdown runs.
			_isShuttingDown = true;

			Shutdown((int)exitCode);
		}

		private void MainWindowClosing()
		{
			Settings.Default.IsFirstTimeHomeScreen = false;

			_isShuttingDown = true;
		}

		private static void OnExit(object sender, ExitEventArgs e)
		{
			// Static handler; "as App" passes null if the sender is not an App.
			PerformShutdownLogic(sender as App);
		}

		private static void PerformShutdownLogic(App app)
		{
			try
			{
				// The shell is saved before communication is stopped, and each step has its own
				// try/catch so one failure does not skip the others.
				SaveZalvodorSettings(app);

				StopServiceCommunication();

				SaveLocalSettings();

				AccessibilityHelper.UnsubscribeSystemEvents();

				LogHelper.Close();
			}
			catch (Exception ex)
			{
				LogHelper.Log(ex, "Failed to perform shutdown sequence.");
			}
			finally
			{
				// In finally, so the single-instance lock is released even if a step throws.
				SingleAppHelper.Release();
			}
        }

		private static bool IsStarted
		{
			// True as soon as any window is open, including the hidden main window.
			get { return Current.Windows.Count > 0; }
		}

		private static void SaveZalvodorSettings(App app)
		{
			LogHelper.Log(LogLevel.Debug, "Saving V-locity service settings...");

			try
			{
				// The result of CanClose is not used here.
				if (app != null || IsStarted)
				{
					IShell shell = Container.Get<IShell>();

					shell.CanClose();
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log(ex, "Failed to save V-locity settings.");
			}
		}

		private static void SaveLocalSettings()
		{
			LogHelper.Log(LogLevel.Debug, "Saving V-locity UI settings...");

			try
			{
				Settings.Default.Save();
			}
			catch (Exception ex)
			{
				LogHelper.Log(ex, "Failed to save local user settings.");
			}
		}

		private static void StopServiceCommunication()
		{
			LogHelper.Log(LogLevel.Debug, "Stopping CommManager and APIs...");

			try
			{
				// Tears down in reverse of startup: LeaveNet, DeleteNode and DK_NetCleanup mirror
				// JoinNet, CreateNode and DK_NetStartup.
				CommManager.GetInstance().Stop();

				DK_NetAPI.LeaveNet();
				DK_NetAPI.DeleteNode();
				DK_NetAPI.DK_NetCleanup();
			}
			catch (Exception ex)
			{
				LogHelper.Log(ex, "Failed to stop V-locity communications.");
			}
		}

        private void CloseSplashIfShowing(int fadeTime = SPLASH_FADE_TIME)
		{
			if (null != _splashScreen)
                _splashScreen.Close(TimeSpan.FromMilliseconds(fadeTime));

			// Nulled so later calls do nothing.
			_splashScreen = null;
		}

		protected void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			// Returns before e.Handled is set, so during shutdown the exception stays unhandled.
			if (_isShuttingDown)
			{
				return;
			}

			try
			{
				CloseSplashIfShowing();

				ErrorHandler.LogException(e.Exception, "UI thread exception.");

				ErrorHandler.ShowException(e.Exception);

				// With no window open yet, the exception counts as a startup failure; otherwise
				// the app keeps running after the dialog.
				if (!IsStarted)
				{
					CustomShutdown(ExitCode.DispatcherStartupException);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log(LogLevel.Error, "OnDispatcherUnhandledException: Failed to process exception: " + ex);

				CustomShutdown(ExitCode.FailedToProcessException);
			}

			e.Handled = true;
		}

		private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				Exception ex = (Exception)e.ExceptionObject;

				ErrorHandler.LogException(ex, "Background thread exception.");

				// This return still runs the finally block.
				if (_isShuttingDown)
				{
					return;
				}

                ErrorHandler.ShowExceptionOnUIThread(ex, string.Format(global::Zalvodor.Properties.Resources.Error_BackgroundException, ProductInfoHelper.Product));
			}
			catch (Exception logException)
			{
				LogHelper.Log(LogLevel.Error, "CurrentDomainOnUnhandledException: Failed to process exception: " + logException);
			}
			finally
			{
				// Runs in every case, so a background exception always ends the process with
				// UnhandledBackgroundException, whether or not a dialog was shown.
				PerformShutdownLogic(this);

				Environment.Exit((int)ExitCode.UnhandledBackgroundException);
			}
		}

		private void CheckServiceIsRunning()
		{
			// The ServiceController below uses the local machine, so the watchdog stops for a
			// remote host.
			if (_isShuttingDown || _isRemote)
			{
				_checkServiceTimer.Enabled = false;

				return;
			}

			try
			{
				using var serviceController = new System.ServiceProcess.ServiceController();
				serviceController.ServiceName = _serviceName;

				if (serviceController.Status == ServiceControllerStatus.Running)
				{
					_notifyUserServiceNotRunning = true;
				}
				else if (_notifyUserServiceNotRunning
				         && (serviceController.Status != ServiceControllerStatus.StartPending)
				         && !_isRemote)
				{
					// Disabled while the dialog is open; ShowServiceIsNotRunningDialog enables it
					// again once the dialog is dismissed.
					_checkServiceTimer.Enabled = false;

					_notifyUserServiceNotRunning = false;

					// Invoke blocks this timer thread until the dialog closes on the UI thread.
					Dispatcher.Invoke(new Action(ShowServiceIsNotRunningDialog));
				}
			}
			catch (InvalidOperationException)
			{
				// ServiceController.Status throws InvalidOperationException when no service with
				// that name exists.
				LogHelper.Log(LogLevel.Error, "V-locity service is not installed.");
			}
			catch (Exception ex)
			{
				LogHelper.Log(ex, "Checking service state failed.");
			}
		}
        
		private void ShowServiceIsNotRunningDialog()
		{
            MessageDialog.ShowDialog(MessageDialog.DefaultTitle,
				string.Format(global::Zalvodor.Properties.Resources.Error_ServiceIsNotRunning, ProductInfoHelper.Product), null, MessageDialogImage.Error, MessageDialogButtons.Ok);

			_checkServiceTimer.Enabled = true;
        }

		private void SetCultureSettings()
		{
			string cultureName = Thread.CurrentThread.CurrentUICulture.Name;

			// Matches on the UI culture prefix: "de-CH" uses MinWidth_de, and an unlisted culture
			// such as "pt-BR" uses MinWidth_en.
			if (cultureName.StartsWith("de"))
			{
				AppConstants.WINDOW_MIN_WIDTH = Settings.Default.MinWidth_de;
			}
			else if (cultureName.StartsWith("es"))
			{
				AppConstants.WINDOW_MIN_WIDTH = Settings.Default.MinWidth_es;
			}
			else if (cultureName.StartsWith("fr"))
			{
				AppConstants.WINDOW_MIN_WIDTH = Settings.Default.MinWidth_fr;
			}
			else if (cultureName.StartsWith("it"))
			{
				AppConstants.WINDOW_MIN_WIDTH = Settings.Default.MinWidth_it;
			}
			else if (cultureName.StartsWith("ja"))
			{
				AppConstants.WINDOW_MIN_WIDTH = Settings.Default.MinWidth_ja;
			}
			else if (cultureName.StartsWith("ru"))
			{
				AppConstants.WINDOW_MIN_WIDTH = Settings.Default.MinWidth_ru;
			}
			else
			{
				AppConstants.WINDOW_MIN_WIDTH = Settings.Default.MinWidth_en;
			}
		}

		[System.Diagnostics.Conditional("DEBUG")]
		private void DebugSetCulture()
		{
			// For debug work and testing, this will force all languages to the set language, regardless of what language the OS is running
			String currentUICulture = Thread.CurrentThread.CurrentUICulture.Name;

			// Both cultures are set from the UI culture, so formatting follows the same language
			// as the resources.
			Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(currentUICulture);
			Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(currentUICulture);
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Zalvodor.Framework;
using Zalvodor.Contracts;
using Zalvodor.Utils;
using System.Xml;
using DkUserCtrl;
using Zalvodor.Core;

using System.Reflection;
using Zalvodor.Properties;
using Zalvodor.Views;

namespace Zalvodor.ViewModels
{
    [Export(typeof(IShell))]
    public class ShellViewModel : ScreenConductor, IActivationShell
    {
        private readonly ProductData _productData;
        private readonly SettingsManager _settingsManager;

        public event Action Navigated;
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        private readonly Stack<IScreen> _navigateBackStack = new Stack<IScreen>();
        private readonly Stack<IScreen> _navigateForwardStack = new Stack<IScreen>();

        bool _displayMenu;
        bool _displayNavigationButtons;
        bool _areMenusDisabled;

        public ShellViewModel()
        {
            _productData = (ProductData)Container.Get<IProductData>();
            IntelliMemoryMgr.GetInstance();

            AreMenusEnabled = !_productData.IsExpired;

            _settingsManager = (SettingsManager)Container.Get<ISettingsManager>();
            UpdateEventHandler HandlerUpdatedFeedbackURL = (object sender, EventArgs args) =>
            {
                OnReceivedUrls();
            };

            ProductManager.OnUpdatedFeedbackURL += HandlerUpdatedFeedbackURL;

            UpdateEventHandler HandlerUpdatedUpdateURL = (object sender, EventArgs args) =>
            {
                OnReceivedUrls();
            };

            ProductManager.OnUpdatedUpdateURL += HandlerUpdatedUpdateURL;

            UIUpdateEventHandler HandlerUpdatedResponse = new UIUpdateEventHandler(getAddLicenseStatus);
            RpcCommMgr.UIUpdate += HandlerUpdatedResponse;
            StartTimer();
        }

        #region screens
        void getAddLicenseStatus(object sender, DkUIEventArgs e)
        {

            if (e.CmdId != 9628u)
                return;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(e.CmdXml);
                XmlNodeList nodes = xmlDoc.SelectNodes("//AttemptStatus");
                if (nodes.Count == 0)
                {
                    return;
                }
                XmlNode node = nodes[0];
                var statusCode = DkUserCtrl.XmlHelper.GetXmlUInt32Value(node, "StatusCode");
                if (statusCode == 0)
                {
                    System.Windows.MessageBox.Show(Resources.Success_License_Add_From_UI, MessageDialog.DefaultTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    Environment.Exit(0);
                }
                else
                {
                    System.Windows.MessageBox.Show(string.Format(Resources.Error_License_Add_From_UI, statusCode), MessageDialog.DefaultTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, MessageDialog.DefaultTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
            }
        
        }

        void OnReceivedUrls()
        {
            NotifyOfPropertyChange(() => HasCheckForUpdatesUrl);
            NotifyOfPropertyChange(() => HasFeedbackUrl);
        }

        public void DisplayInitialScreen()
        {
            if (!ProductInfoHelper.IsZalvodor)
            {
                var analyzer = (BenefitAnalyzerViewModel)Container.Get<IBenefitAnalyzer>();
                if (IsTrialware || analyzer.IsFirstTime || analyzer.IsInProgress || analyzer.IsInPausedState)
                    ShowBenefitAnalyzer();
                else
                    ShowHomePage();
            }
            else
            {
                ShowHomePage();
            }
        }

        public bool AreMenusEnabled
        {
            get { return _areMenusDisabled; }
            set
            {
                if (_productData.IsExpired)
                {
                    _areMenusDisabled = false;
                }
                else
                {
                    _areMenusDisabled = value;
                }
                NotifyOfPropertyChange(() => AreMenusEnabled);
            }
        }

        public bool IsOnlyCDKeyEnabled
        {
            get
            {
                if (ProductInfoHelper.IsZalvodor)
                    return true;
                return AreMenusEnabled;
            }
        }

        public bool shouldMenuEnable
        {
            get
            {
                if (ProductInfoHelper.IsZalvodor)
                    return true;
                return AreMenusEnabled;
            }
        }

        public bool shouldMenuItemEnable
        {
            get
            {
                if (ProductInfoHelper.IsZalvodor)
                {
                    if (_productData.IsExpired)
                        return false;
                    return true;
                }
                return AreMenusEnabled;
            }
        }

        public string HostName { get; set; }

        void StartTimer()
        {
            _timer.Interval = TimeSpan.FromMinutes(10);
            _timer.Tick += (sender, args) => AutoRefresh();
            _timer.Start();
        }

        void AutoRefresh()
        {
            DkScreen screen = (DkScreen)ActiveItem;
            if(screen!=null)
                screen.AutoRefresh();
        }

        public void Refresh()
        {
            _timer.Stop();
            _timer.Start();
            ((DkScreen)ActiveItem).Refresh();
        }

        public string AboutProductName
        {
            get { return string.Format(Zalvodor.Properties.Resources.Menu_About, ProductInfoHelper.Product); }
        }

        public override bool CanClose()
        {
            return ActiveItem == null || ActiveItem.CanClose();
        }

        public bool IsActivationRequired
        {
            get { return _productData.IsActivationRequired; }
        }

        public bool IsTelemetryEnabled
        {
            get { return _productData.HasTelemetryFeature && !_settingsManager.ConfigurationSettings.IsSystemMonitoringDisabled; }
        }

        public bool IsDiskHealthEnabled
        {
            get { return _productData.HasDiskHealthFeature; }
        }

        public bool IsTrialware
        {
            get { return _productData.IsTrialware; }
        }

        public string TrialwareExpiredDate
        {
            get { return _productData.TrialwareExpiredDateText; }
        }

        public string InstalledDate
        {
            get { return _productData.InstalledDateText; }
        }

        public bool IsExpired
        {
            get { return _productData.IsExpired; }
        }

        public bool HasTrialSection
        {
            get { return IsTrialware || IsActivationRequired; }
        }

        public bool DisplayMenu
        {
            get { return _displayMenu; }
            set
            {
                _displayMenu = value;
                NotifyOfPropertyChange(() => DisplayMenu);
                NotifyOfPropertyChange(() => DisplayNavigationButtons);
            }
        }

        public bool DisplayNavigationButtons
        {
            get
            {
                if (ProductInfoHelper.IsZalvodor)
                    return _displayMenu;
                else
                    return _displayNavigationButtons && _displayMenu;
            }
            set
            {
                _displayNavigationButtons = value;
                NotifyOfPropertyChange(() => DisplayNavigationButtons);
            }
        }

        public void ShowHomePage()
        {
            DkScreen screen;
            if (ProductInfoHelper.IsZalvodor)
            {
                screen = (DkScreen)Container.Get<IZalvodorHome>();
                ActivateContentItem(screen);

            

            }
            else
            {
                if (IsExpired)
                    return;
                screen = (DkScreen)Container.Get<IHome>();
                ActivateContentItem(screen);
            }

        }

        public void ShowActivityMonitorControl()
        {
            DkScreen screen = (DkScreen)Container.Get<IActivityMonitor>();
            ActivateContentItem(screen);
        }

        public void ShowActivityMonitor(ActivtyMonitorSection section)
        {
            var screen = Container.Get<IActivityMonitor>();
            var activityMonitorScreen = (ActivityMonitorViewModel)screen;
            activityMonitorScreen.ExpandSection(section);

            ActivateContentItem((DkScreen)screen);
        }

        public void ShowManualOperations()
        {
            DkScreen screen = (DkScreen)Container.Get<IManualOperations>();
            ActivateContentItem(screen);
        }

        public void DoPauseVlocity()
        {
            DkScreen screen = (DkScreen)Container.Get<IBenefitAnalyzer>();
            BenefitAnalyzerViewModel analyzerViewModel = (BenefitAnalyzerViewModel)screen;
            analyzerViewModel.PauseVlocity();
            ShowBenefitAnalyzer();
        }

        public void ShowSystemReport()
        {
            DkScreen screen = (DkScreen)Container.Get<ISystemReport>();
            ActivateContentItem(screen);
        }

        public void ShowAboutZalvodor()
        {
            DkScreen screen = (DkScreen)Container.Get<IAboutVlocity>();
            ActivateContentItem(screen);
        }

        public void ShowEnterLicenseKey()
        {
            DkScreen screen = (DkScreen)Container.Get<IEnterLicenseKey>();
            ActivateContentItem(screen, true);
        }

        public void ShowActivation()
        {
            DkScreen screen = (DkScreen)Container.Get<IActivation>();
            ActivationViewModel activationViewModel = (ActivationViewModel)screen;
            activationViewModel.ActivationShell = this;
            ActivateContentItem(screen, true);
        }

        public void ShowActivationFromLicenseProcess()
        {
            DkScreen screen = (DkScreen)Container.Get<IActivation>();
            ActivationViewModel activationViewModel = (ActivationViewModel)screen;
            activationViewModel.ActivationShell = this;
            activationViewModel.IsCalledFromLicenseProcess = true;
            ActivateContentItem(screen, true);
        }

        public void ShowActivationStatus()
        {
            DkScreen screen = (DkScreen)Container.Get<IActivationStatus>();
            ActivationStatusViewModel activationStatusViewModel = (ActivationStatusViewModel)screen;
            activationStatusViewModel.ActivationShell = this;
            ActivateContentItem(screen);
        }

        public void ShowLicenseKeyChanged()
        {
            DkScreen screen = (DkScreen)Container.Get<ILicenseKeyChanged>();
            ActivateContentItem(screen);
        }

        public void ShowLicenseKeySuccess()
        {
            DkScreen screen = (DkScreen)Container.Get<ILicenseKeySuccess>();
            ActivateContentItem(screen);
        }

        public void ShowBasicVlocitySettings()
        {
            DkScreen screen = (DkScreen)Container.Get<IVlocitySettings>();
            VlocitySettingsViewModel vlocitySettingsViewModel = (VlocitySettingsViewModel)screen;
            vlocitySettingsViewModel.ActiveTabIndex = 0;
            ActivateContentItem(screen);
        }

        public void ShowBasicSettings()
        {
            ShowBasicVlocitySettings();
        }

        public void ShowBasicDiskConfiguration()
        {
            DkScreen screen = (DkScreen)Container.Get<IDiskHealthSettings>();
            DiskHealthSettingsViewModel diskHealthSettingsViewModel = (DiskHealthSettingsViewModel)screen;
            diskHealthSettingsViewModel.ActiveTabIndex = 0;
            ActivateContentItem(screen);
        }

        public void ShowDiskHealthSummary()
        {
            DkScreen screen = (DkScreen)Container.Get<IDiskHealthSummary>();
            ActivateContentItem(screen);
        }

        public void ShowDiskReport()
        {
            DkScreen screen = (DkScreen)Container.Get<IDiskReport>();
            ActivateContentItem(screen);
        }

        public void ShowDiskHealthDetails(DiskViewModel diskHealth)
        {
            DkScreen screen = (DkScreen)Container.Get<IDiskHealthDetails>();
            var diskHealthDetailsViewModel = (DiskHealthDetailsViewModel)screen;
            diskHealthDetailsViewModel.SelectedDiskHealth = diskHealth;
            ActivateContentItem(screen);
        }

        public void ShowWhatsNew()
        {
            DkScreen screen = (DkScreen)Container.Get<IWhatsNewContent>();
            WhatsNewContentViewModel model = (WhatsNewContentViewModel)screen;
            model.IsEmbedded = true;
            ActivateContentItem(screen);
        }
        #endregion

        #region help commands
        public void ShowHelpMenu()
        {
            ShowHelp();
        }

        public void ShowHelp()
        {
            AppHelper.ShowHelp(((DkScreen)ActiveItem).HelpTopic);
        }
        #endregion

        #region IActivationShell  Members

        bool IActivationShell.CanCloseActivationWindow()
        {
            return false;
        }

        void IActivationShell.ShowScreenAfterActivation(bool isCalledFromLicenseProcess)
        {
            if (isCalledFromLicenseProcess)
                ShowLicenseKeyChanged();
            else
                NavigateLast();
        }

        void IActivationShell.CloseApplication()
        {
            System.Windows.Application.Current.Shutdown();
        }
        #endregion

        void ActivateContentItem(IScreen screen, bool hideMenu=false)
        {
            ActivateItem(screen);
            DisplayMenu = !hideMenu;

            if (ProductInfoHelper.IsZalvodor)
            {
                if (_navigateBackStack.Count == 0 && screen.GetType() == typeof(HomeSystemOverviewViewModel))
                {
                    // Do nothing because already at home, no need to record...the show screen method should not have been called in the first place
                }
                else
                {
                    if (_navigateBackStack.Count <= 0 || screen != _navigateBackStack.Peek())
                    {
                        if (!hideMenu)
                        {
                            _navigateBackStack.Push(screen);
                            _navigateForwardStack.Clear();
                        }
                    }
                }
            }
            else
            {
                if (_navigateBackStack.Count == 0 && screen.GetType() == typeof(SystemOverviewViewModel))
                {
                    // Do nothing because already at home, no need to record...the show screen method should not have been called in the first place
                }
                else
                {
                    if (_navigateBackStack.Count <= 0 || screen != _navigateBackStack.Peek())
                    {
                        if (!hideMenu)
                        {
                            _navigateBackStack.Push(screen);
                            _navigateForwardStack.Clear();
                        }
                    }
                }
            }

            Execute.OnUIThread(Navigated);
        }
        

        public string ProductName
        {
            get { return ProductInfoHelper.Product; }
        }
        
        public string ProductNameFeedback
        {
            get { return string.Format(Resources.Menu_VlocityFeedback, ProductInfoHelper.Product); }
        }

        public string ProductImageSource
        {
            get { return _productData.ProductImageSourceSmall; }
        }

        public bool IsOnHomePage
        {
            get
            {
                if (ProductInfoHelper.IsZalvodor)
                    return ActiveItem is HomeSystemOverviewViewModel;
                else
                    return (ActiveItem is SystemOverviewViewModel);
            }   
        }

        public bool HasFeedbackUrl
        {
            get 
            {
                if (ProductInfoHelper.IsZalvodor)
                {
                    if (_productData.IsTrialware && _productData.IsExpired)
                            return false;
                    return !string.IsNullOrEmpty(_productData.FeedbackUrl);
                }
                else
                    return !string.IsNullOrEmpty(_productData.FeedbackUrl);
            }    
        }

        public void ShowFeedbackPage()
        {
            Process.Start(_productData.FeedbackUrl);
        }

        public bool HasCheckForUpdatesUrl
        {
            get 
            {
                if (ProductInfoHelper.IsZalvodor)
                {
                    if (_productData.IsTrialware && _productData.IsExpired)
                            return false;
                    return !string.IsNullOrEmpty(_productData.CheckForUpdatesUrl);
                }
                else
                    return !string.IsNullOrEmpty(_productData.CheckForUpdatesUrl);
            }
        }

        public void ShowCheckForUpdatePage()
        {
            Process.Start(_productData.CheckForUpdatesUrl);
        }

        public void ShowDebugWindow()
        {
            DebugWindow.GetDebugWindow().Show();
        }

        public bool IsDebugBuild
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        #region Navigation (Back/Forward)
        public void NavigateLast()
        {
            DkScreen screen;
            if (ProductInfoHelper.IsZalvodor)
            {
                screen = _navigateBackStack.Count == 0 ? (DkScreen)Container.Get<IZalvodorHome>() : (DkScreen)_navigateBackStack.Peek();
                ActivateContentItem(screen);
            }
            else
            {
                screen = _navigateBackStack.Count == 0 ? (DkScreen)Container.Get<IHome>() : (DkScreen)_navigateBackStack.Peek();
                ActivateContentItem(screen);
            }
        }
        public void NavigateBack()
        {
            if (_navigateBackStack.Count == 0)
                return; // The buttons should already be disabled, but if you call NavigateBack on an empty stack, you'll get nothing

            DkScreen screenToClose = (DkScreen)_navigateBackStack.Pop(); // We don't want to re-add it to the back stack

            if (_navigateBackStack.Count == 0)
            {
                if (ProductInfoHelper.IsZalvodor)
                {
                    DkScreen home = (DkScreen)Container.Get<IZalvodorHome>();
                    ActivateItem(home);
                }
                else 
                {
                    DkScreen home = (DkScreen)Container.Get<IHome>();
                    ActivateItem(home);
                }
                
            }
            else
                ActivateItem(_navigateBackStack.Peek()); // Peek, don't pop, otherwise it'll take out the root screen of that group

            _navigateForwardStack.Push(screenToClose);
            Execute.OnUIThread(Navigated);
        }

        public void NavigateForward()
        {
            if (_navigateForwardStack.Count == 0)
                return; // The buttons should already be disabled, but if you call NavigateForward on an empty stack, you'll get nothing

            IScreen screen = _navigateForwardStack.Pop();
            ActivateItem(screen);
            _navigateBackStack.Push(screen);

            Execute.OnUIThread(Navigated);
        }

        public bool IsNavigateBackEnabled
        {
            get { return _navigateBackStack.Count > 0; }
        }

        public bool IsNavigateForwardEnabled
        {
            get { return _navigateForwardStack.Count > 0; }
        }
        #endregion

        #region benefit analyzer
        public void ShowBenefitAnalyzer()
        {
            DkScreen screen = (DkScreen)Container.Get<IBenefitAnalyzer>();
            BenefitAnalyzerViewModel benefitAnalyzerViewModel = (BenefitAnalyzerViewModel)screen;
            benefitAnalyzerViewModel.IsEmbedded = true;
            ActivateContentItem(screen);
        }

        public void ShowTrialwareReport()
        {
            ActivateContentItem((DkScreen)Container.Get<ITrialwareBenefitAnalyis>());
        }
        #endregion

        #region telemetry report
        public bool IsTelemetryReportShown
        {
            get { return ProductInfoHelper.IsVlocityServer || ProductInfoHelper.IsVlocityEndpoint || ProductInfoHelper.IsZalvodor; }
        }

        public bool CanTrialwareReportBeShown
        {
            get { return _productData.IsTrialware && _productData.IsBenefitAnalyzerCompleted; }
        }

        public string ScreenTitle
        {
            get
            {
                string title = Zalvodor.Utils.ProductInfoHelper.Product;
                if (Zalvodor.Utils.ProductInfoHelper.IsZalvodor)
                {
                    title = _settingsManager.ProductData.GetZalvodorFullName();
                }
                if (LogHelper.LogLevel == Zalvodor.Core.LogLevel.Debug)
                {
                    title += " – " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                }
                return title;
            }
        }

        public void ShowTelemetryReport()
        {
            DkScreen screen = (DkScreen)Container.Get<ITelemetryReport>();
            ActivateContentItem(screen);
        }
        #endregion telemetry report

        public bool IsBenefitAnalyzerVisible
        {
            get 
            {
                return !ProductInfoHelper.IsZalvodor;
            }
        }

        public string GetProductIcon
        {
            get
            {
                if (ProductInfoHelper.IsZalvodor)
                    return "/Zalvodor12.ico";
                else
                    return "/V-locity4.ico";
            
            }
        }

        public bool IsWhatsNewVisible
        {
            get
            {
                return !ProductInfoHelper.IsZalvodor;
            }
        }

        public void OnAddLicenseFile()
        {
            var open = new Microsoft.Win32.OpenFileDialog();

            open.Filter = "License Files (*.dal)|*.dal|All files (*.*)|*.*";

            if (open.ShowDialog() == true)
            {
                string licenseFile = open.FileName;
                try
                {
                    long fileLength = (new FileInfo(licenseFile)).Length;
                    if (fileLength > 3 * 1024)
                    {
                        System.Windows.MessageBox.Show(Resources.Error_License_Add_From_UI_Invalid_License, MessageDialog.DefaultTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                        return;
                    }
                }
                catch
                { }
                RpcCommMgr.GetInstance().AddLicense(licenseFile);
            }
        }
    }
}

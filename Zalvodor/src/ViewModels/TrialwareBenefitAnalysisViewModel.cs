/*
 * Runs a three-day benefit-analysis countdown for the trial screen and supplies its trial texts.
 * The remaining time and the started and completed flags are held in the shared ProductData, not
 * here, so the constructor resumes the one-minute timer if an analysis was already started.
 * StartAnalysis confirms with the user, sets three days and starts the timer. Each tick removes
 * one minute, and at zero it marks the analysis completed and stops the timer. CancelAnalysis
 * resets the time to three days and stops.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;
using Zalvodor.Views;

namespace Zalvodor.ViewModels
{
    [Export(typeof (ITrialwareBenefitAnalyis))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TrialwareBenefitAnalysisViewModel : DkScreen, ITrialwareBenefitAnalyis
    {
        private readonly ProductData _productData;
        /// <summary>
        /// A DispatcherTimer raises Tick on its dispatcher's thread, so the tick handler can raise
        /// property changes directly.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        public TrialwareBenefitAnalysisViewModel()
        {
            _productData = (ProductData) Container.Get<IProductData>();
            _timer.Tick += TimerOnTick;
            _timer.IsEnabled = _productData.IsBenefitAnalyzerStarted;
            _timer.Interval = TimeSpan.FromMinutes(1);

            if (_productData.IsBenefitAnalyzerStarted)
                _timer.Start();
        }

        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            _productData.TimeToCompleteBenefitAnalysis =
                _productData.TimeToCompleteBenefitAnalysis.Add(TimeSpan.FromMinutes(-1));

            // The cast truncates toward zero, so any remainder under one minute counts as done;
            // from three days (4320 minutes) completion comes on the 4320th tick.
            if ((int) _productData.TimeToCompleteBenefitAnalysis.TotalMinutes <= 0)
            {
                _productData.IsBenefitAnalyzerCompleted = true;
                // All properties are notified because CanGoHome and the header texts depend on the
                // completed state, not only on the remaining time.
                NotifyAllPropertiesChange();
                _timer.Stop();
            }
            else
            {
                NotifyOfPropertyChange(() => TimeRemainingText);
            }
        }

        public string TimeRemainingText
        {
            get { return GetTimeSpanText(_productData.TimeToCompleteBenefitAnalysis); }
        }

        private static string GetTimeSpanText(TimeSpan timeSpan)
        {
            // Example: 1 day 2 h 30 min uses the days-hours-minutes text; 23 h 59 min has Days = 0
            // and uses the hours-minutes text.
            return timeSpan.Days > 0
                ? string.Format(Resources.TrialwareBenefitAnalysisViewModel_TimeRemainingInDaysHoursMinutes,
                    timeSpan.Days, timeSpan.Hours, timeSpan.Minutes)
                : string.Format(Resources.TrialwareBenefitAnalysisViewModel_TimeRemainingInHoursMinutes,
                    timeSpan.Hours, timeSpan.Minutes);
        }

        public void ShowHelp()
        {
            AppHelper.ShowHelp("Welcome.htm");
        }

        public void StartAnalysis()
        {
            string prompt = "{0}" + Environment.NewLine + Environment.NewLine + "{1}";
            var message = string.Format(prompt, Resources.TrialwareBenefitAnalysisView_Explanation,
                Resources.TrialwareBenefitAnalysisViewModel_StartAnalysis_ClickOKToProceed);
            var messageDialogResult =
                MessageDialog.ShowDialog(Resources.TrialwareBenefitAnalysisViewModel_StartBenefitAnalysisCycle,
                    message, null, MessageDialogImage.None, MessageDialogButtons.OkCancel, null, null);
            // Any result other than Cancel, including closing the dialog in some other way,
            // proceeds to start the analysis.
            if (messageDialogResult == MessageDialogResult.Cancel)
                return;

            _productData.TimeToCompleteBenefitAnalysis = TimeSpan.FromDays(3);
            _productData.IsBenefitAnalyzerStarted = true;
            _timer.Start();
            NotifyAllPropertiesChange();
        }

        public bool IsExpired { get { return _productData.IsExpired; } }
        
        public uint TrialDaysLeft { get { return _productData.TrialDaysLeft; } }

        public string TrialwareMessage { get { return Properties.Resources.Trialware_NotStarted; } }

        public string DaysUntilTrialwareExpiresMessageText
        {
            get
            {
                // The singular text is used only when exactly one day is left; 0 and 2 both use
                // the plural form.
                return TrialDaysLeft != 1 ?
                    string.Format(Properties.Resources.Trialware_Message_WillExpire, TrialDaysLeft) :
                    string.Format(Properties.Resources.Trialware_Message_WillExpireOneDay, TrialDaysLeft);
            }
        }

        public bool CanGoHome
        {
            get
            {
                return _productData.IsBenefitAnalyzerCompleted;
            }
        }

        public string PageHeaderText
        {
            get
            {
                return _productData.IsBenefitAnalyzerStarted ? 
                    Resources.TrialwareBenefitAnalysisView_PageHeaderText : 
                    Resources.TrialwareBenefitAnalysisView_PageHeaderTextWithoutSuffix;
            }
        }

        public string PageHeaderSubText
        {
            get
            {
                return _productData.IsBenefitAnalyzerStarted ? Resources.TrialwareBenefitAnalysisView_InProgress : string.Empty;
            }
        }

        public bool IsBenefitAnalyzerStarted
        {
            get { return _productData.IsBenefitAnalyzerStarted; }
        }

        internal void CancelAnalysis()
        {
            // The completed flag is left unchanged, so CanGoHome keeps its value after a cancel.
            _productData.TimeToCompleteBenefitAnalysis = TimeSpan.FromDays(3);
            _productData.IsBenefitAnalyzerStarted = false;
            _timer.Stop();
            NotifyAllPropertiesChange();
        }

        public string ProductImageSource
        {
            get
            {
                // Use Last (large) icon path for V-locity asset / other for Desktop/Zalvodor
                return ProductInfoHelper.IsZalvodor
                    ? @"../Images/Background_company_image.png"
                    : @"../Images/VlocityIcon.png";
            }
        }
    } // class
} // namespace

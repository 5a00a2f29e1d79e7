/*
 * Checks the benefit analysis view models against the figures and texts the engine's measures
 * should produce. The first class builds the before/after detail view models directly and reads
 * their strings under the invariant culture. The other two classes go through ScreenHost: they set
 * the product data, take the screen from the container, answer it with the engine's XML, and then
 * check its texts, flags, the shell's menus and the engine calls it made. The
 * [Collection("Engine")] classes share that collection, so xUnit runs them one after another and
 * never alongside each other.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Threading;
using Xunit;
using Zalvodor.Contracts;
using Zalvodor.ViewModels;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The benefit analysis screen: the before/after figures it derives from the engine's measures.
    /// </summary>
    public class BenefitAnalysisTests
    {
        /// <summary>
        /// Runs read with the invariant culture and puts the thread's own culture back in finally,
        /// even when read throws. Separators such as "1,234,567" and "2.50" therefore do not depend
        /// on the machine, and later tests on this thread keep their culture.
        /// </summary>
        private static T InvariantCulture<T>(Func<T> read)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try { return read(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        private static string[] Figures(BeforeAndAfterDetailsViewModel details)
        {
            // The three properties are read inside the lambda, so each is formatted while the
            // invariant culture is in force.
            return InvariantCulture(() => new[] { details.Before, details.After, details.Improved });
        }

        // I/Os to the drive and the response time (microseconds) as the engine counts them; I/Os per
        // second are worked out from the response time, the workload (KB) is shown in its largest unit.
        [Theory]
        [InlineData("IosToDrive", 1234567UL, 1000000UL, "1,234,567", "1,000,000", "19%")]
        [InlineData("IoResponseTime", 2500UL, 2000UL, "2.50 ms", "2.00 ms", "25%")]
        [InlineData("TotalThroughput", 512UL, 768UL, "512 KB", "768 KB", "50%")]
        [InlineData("TotalThroughput", 3145728UL, 2048UL, "3 GB", "2 MB", "0%")]
        [InlineData("Iops", 0UL, 2000UL, "0", "500", "0%")]
        public void Measured_figures(string item, ulong before, ulong after, string beforeText, string afterText, string improved)
        {
            // Any item name other than the three tested falls through to TotalThroughput. The cast
            // gives the nested conditional a common type, BeforeAndAfterDetailsViewModel.
            BeforeAndAfterDetailsViewModel details =
                item == "IosToDrive" ? new IosToDriveDetailsViewModel(before, after) :
                item == "IoResponseTime" ? new IoReponseTimeDetailsViewModel(before, after) :
                item == "Iops" ? (BeforeAndAfterDetailsViewModel)new IopsDetailsViewModel(before, after) :
                new TotalThroughputDetailsViewModel(before, after);

            // The rows trace as follows. I/Os fall from 1,234,567 to 1,000,000, which is 19% of
            // the before value. A response time of 2500 µs shows as 2.50 ms, and 2500/2000 − 1
            // gives 25%. For the workload, 768 KB over 512 KB is 50% more; 3145728 KB is 3 GB and
            // 2048 KB is 2 MB, and that fall reads 0%. An after of 2000 µs gives 1,000,000/2000 =
            // 500 I/Os per second, while a before of 0 stays 0.
            Assert.Equal(new[] { beforeText, afterText, improved }, Figures(details));
        }

        [Fact]
        public void No_ios_or_no_workload_measured_gives_no_kilobytes_per_io_or_ios_per_gigabyte()
        {
            var ios = new IosToDriveDetailsViewModel(1000, 500);
            var workload = new TotalThroughputDetailsViewModel(8000, 8000);

            // With zero I/Os as the divisor, both figures read "0" and the improvement reads "0%".
            Assert.Equal(new[] { "0", "0", "0%" }, Figures(new KbPerIoDetailsViewModel(new IosToDriveDetailsViewModel(0, 0), workload)));
            // A zero workload does the same for I/Os per gigabyte.
            Assert.Equal(new[] { "0", "0", "0%" }, Figures(new IosPerGigDetailsViewModel(ios, new TotalThroughputDetailsViewModel(0, 0))));
        }
    }

    /// <summary>
    /// The benefit analysis screen on the engine's benefit analyzer answers: its texts, figures and states, the
    /// shell's menus while an analysis runs or the trial has expired, and its requests to the engine.
    /// </summary>
    [Collection("Engine")]
    public class BenefitAnalyzerScreenTests : IDisposable
    {
        /// <summary>
        /// The command id under which Analysis hands the screen the engine's benefit analyzer
        /// answer through ScreenHost.Answer.
        /// </summary>
        private const uint ID_BENEFIT_ANALYZER_DATA = 0x2171;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own ScreenHost, which
        /// Dispose releases.
        /// </summary>
        private readonly ScreenHost _host = new ScreenHost();

        public void Dispose()
        {
            _host.Dispose();
        }

        /// <summary>
        /// The product data is set before the screen is taken, and the screen is taken before the
        /// answer is sent. A minutesRemaining of -1 is passed where no time is expected, and
        /// results is spliced in after Error.
        /// </summary>
        private static BenefitAnalyzerViewModel Analysis(bool expired, string state, int minutesRemaining, string results = "")
        {
            // An expired product here is also trialware; a product that is not expired is not
            // trialware at all.
            ScreenHost.Product("<IsTrialware>" + (expired ? 1 : 0) + "</IsTrialware><IsExpired>" + (expired ? 1 : 0) + "</IsExpired>");
            var screen = (BenefitAnalyzerViewModel)ScreenHost.Get<IBenefitAnalyzer>();
            ScreenHost.Answer(ID_BENEFIT_ANALYZER_DATA, "<BenefitAnalyzer><CurrentState>" + state + "</CurrentState><MinutesRemaining>" + minutesRemaining +
                                                        "</MinutesRemaining><Error>0</Error>" + results + "</BenefitAnalyzer>");
            return screen;
        }

        [Fact]
        public void A_completed_analysis_shows_the_before_and_after_figures_the_engine_measured()
        {
            var screen = Analysis(false, "Complete", -1,
                "<AnalysisPhaseStartTime>2026-12-01T10:00:00</AnalysisPhaseStartTime><CachingImprovement>12.5</CachingImprovement>" +
                "<IosSaved>1234567</IosSaved><FragsPreventedPercentage>40</FragsPreventedPercentage>" +
                "<BeforeAndAfter Type=\"IosToDriveItem\"><Before>1000</Before><After>500</After></BeforeAndAfter>" +
                "<BeforeAndAfter Type=\"IoResponseTimeItem\"><Before>2500</Before><After>2000</After></BeforeAndAfter>" +
                "<BeforeAndAfter Type=\"TotalThroughputItem\"><Before>8000</Before><After>8000</After></BeforeAndAfter>");

            // Some of the expected strings below are built with the current culture (the DateTime
            // concatenation), so they and the screen's strings are both read under the invariant
            // culture. The finally block restores the thread's culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(new[] { ScreenHost.Text("BenefitAnalyzer_PerformanceAnalysis"), ScreenHost.Text("BenefitAnalyzer_LastCompleted") + new DateTime(2026, 12, 1, 10, 0, 0) },
                             new[] { screen.Title, screen.Subtitle });
                // The workload of 8000 KB is about 7.8 MB but shows as "7 MB". I/Os per gigabyte
                // work out as 1000 × 1048576 / 8000 = 131,072 before and 500 × 1048576 / 8000 =
                // 65,536 after, so 131072/65536 − 1 gives 100%. I/Os per second come from the
                // response times: 1,000,000/2500 = 400 and 1,000,000/2000 = 500.
                Assert.Equal(new[] { "1,000", "500", "7 MB", "7 MB", "131,072", "65,536", "100%", "400", "500" },
                             new[] { screen.IosToDriveBeforeMessage, screen.IosToDriveAfterMessage, screen.WorkLoadBeforeMessage, screen.WorkLoadAfterMessage,
                                     screen.IosPerGigBeforeMessage, screen.IosPerGigAfterMessage, screen.IosPerGigImprovementMessage,
                                     screen.IosPerSecondBeforeAndAfterDetails.Before, screen.IosPerSecondBeforeAndAfterDetails.After });
                // CachingImprovement 12.5 gains a percent sign, IosSaved gains group separators,
                // and FragsPreventedPercentage 40 becomes "40%".
                Assert.Equal(new[] { "12.5%", "1,234,567", "40%" }, new[] { screen.CachingImprovementMessage, screen.IosSavedMessage, screen.FragmentsPreventedMessage });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.True(screen.CanSaveAndPrint && screen.IsShowHomeVisible && screen.IsLoaded);
            // A completed analysis leaves the shell's menus enabled.
            Assert.True(_host.Shell.AreMenusEnabled);
        }

        // While an analysis runs or waits the shell's menus are off; an expired trial keeps them off and shows no analysis to start.
        [Theory]
        [InlineData(false, "InProgress", 125, "BenefitAnalyzer_Title", "BenefitAnalyzer_InProgress", false, false, true)]
        [InlineData(false, "Paused", -1, "BenefitAnalyzer_Title", "BenefitAnalyzer_PausedPendingStart", false, true, false)]
        [InlineData(false, "Idle", -1, "BenefitAnalyzer_Title", "BenefitAnalyzer_PendingStart", true, true, false)]
        [InlineData(true, "Idle", -1, "BenefitAnalyzer_TrialwareExpired", null, false, false, false)]
        public void The_analysis_state_sets_the_texts_the_actions_and_the_shells_menus(bool expired, string state, int minutes, string title, string subtitle,
                                                                                     bool menus, bool canStart, bool canCancel)
        {
            var screen = Analysis(expired, state, minutes);

            // A null subtitle in the row means the screen's Subtitle is the empty string.
            Assert.Equal(new[] { ScreenHost.Text(title), subtitle == null ? "" : ScreenHost.Text(subtitle) }, new[] { screen.Title, screen.Subtitle });
            // A row expects canStart only when the Start action is visible and the screen is also
            // in its idle state.
            Assert.Equal(new[] { menus, canStart, canCancel }, new[] { _host.Shell.AreMenusEnabled, screen.IsStartVisible && screen.IsInIdleState, screen.IsCancelVisible });
            if (canCancel)
                Assert.Equal(ScreenHost.Text("BenefitAnalyzer_ProgressMessage", 2, 5), screen.TimeToCompleteMessage);
            Assert.Equal(expired, screen.IsExpiredWithNoReport);
        }

        [Fact]
        public void Refreshing_asks_the_engine_for_the_state_and_skipping_a_paused_analysis_tells_the_engine_and_goes_home()
        {
            var screen = Analysis(false, "Paused", -1);
            // Calls made while the screen was set up are cleared, so only those from GetData and
            // SkipAnalysis are counted.
            _host.ClearEngineCalls();

            screen.GetData();
            screen.SkipAnalysis();

            // Only calls beginning with the given prefix are returned, in the order made: the
            // first from GetData, the second from SkipAnalysis.
            Assert.Equal(new[] { "DKRpcSendServiceCommand|8549", "DKRpcSendServiceCommand|8548" }, _host.EngineCalls("DKRpcSendServiceCommand|85"));
            Assert.IsType<HomeSystemOverviewViewModel>(_host.Shell.ActiveItem);
            Assert.False(screen.IsFirstTime);
        }
    }

    /// <summary>
    /// The trialware benefit analysis screen: the trial's days and expiry as the engine reports them, and the time
    /// left of a running analysis.
    /// </summary>
    [Collection("Engine")]
    public class TrialwareBenefitAnalysisTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own ScreenHost, released in Dispose.
        /// </summary>
        private readonly ScreenHost _host = new ScreenHost();

        public void Dispose()
        {
            _host.Dispose();
        }

        [Theory]
        [InlineData(1, false, 0, 2, 5, "Trialware_Message_WillExpireOneDay", "TrialwareBenefitAnalysisViewModel_TimeRemainingInHoursMinutes")]
        [InlineData(12, false, 2, 23, 0, "Trialware_Message_WillExpire", "TrialwareBenefitAnalysisViewModel_TimeRemainingInDaysHoursMinutes")]
        [InlineData(0, true, 3, 0, 0, "Trialware_Message_WillExpire", "TrialwareBenefitAnalysisViewModel_TimeRemainingInDaysHoursMinutes")]
        public void The_trial_comes_from_the_engine_and_the_remaining_time_is_told_in_days_only_when_there_are_some(
            int daysLeft, bool expired, int days, int hours, int minutes, string trialText, string remainingText)
        {
            // Only the expired flag and the days left vary; trialware is always on here.
            ScreenHost.Product("<IsTrialware>1</IsTrialware><IsExpired>" + (expired ? 1 : 0) + "</IsExpired><TrialDaysLeft>" + daysLeft + "</TrialDaysLeft>");
            var productData = (ProductData)ScreenHost.Get<IProductData>();
            var screen = (TrialwareBenefitAnalysisViewModel)ScreenHost.Get<ITrialwareBenefitAnalyis>();
            // The time is set after the screen is taken, and TimeRemainingText is still expected
            // to show it.
            productData.TimeToCompleteBenefitAnalysis = new TimeSpan(days, hours, minutes, 0);

            Assert.Equal(expired, screen.IsExpired);
            Assert.False(screen.CanGoHome);
            Assert.Equal(ScreenHost.Text(trialText, daysLeft), screen.DaysUntilTrialwareExpiresMessageText);
            // A non-zero day count picks the text with days (2, 23, 0 or 3, 0, 0); with no days,
            // only hours and minutes are passed (2, 5).
            Assert.Equal(days > 0 ? ScreenHost.Text(remainingText, days, hours, minutes) : ScreenHost.Text(remainingText, hours, minutes), screen.TimeRemainingText);
        }

        [Fact]
        public void A_started_analysis_is_kept_in_the_user_settings_and_resumed_with_its_remaining_time_after_a_restart()
        {
            // The settings class is reached by reflection on the exe's assembly; Default is
            // static, so GetValue takes null.
            var settings = (ApplicationSettingsBase)typeof(ProductData).Assembly.GetType("Zalvodor.Properties.Settings").GetProperty("Default").GetValue(null);
            var productData = (ProductData)ScreenHost.Get<IProductData>();
            try
            {
                productData.IsBenefitAnalyzerStarted = true;
                productData.TimeToCompleteBenefitAnalysis = new TimeSpan(2, 5, 7, 0);
                // Save writes the values to the user settings; the assertions below expect the
                // ProductData properties to be stored there.
                settings.Save();
                // The console closes: what it held in memory is lost, the next start reads the saved settings.
                productData.IsBenefitAnalyzerStarted = false;
                productData.TimeToCompleteBenefitAnalysis = TimeSpan.Zero;
                // Reload drops the in-memory values just cleared and reads back the saved ones.
                settings.Reload();

                // The screen is built directly rather than taken from the container, so it reads
                // the state as reloaded.
                var screen = new TrialwareBenefitAnalysisViewModel();

                Assert.True(screen.IsBenefitAnalyzerStarted);
                // The TimeSpan of 2 days, 5 hours and 7 minutes gives the days, hours and minutes
                // text.
                Assert.Equal(ScreenHost.Text("TrialwareBenefitAnalysisViewModel_TimeRemainingInDaysHoursMinutes", 2, 5, 7), screen.TimeRemainingText);
            }
            finally
            {
                // The settings are reset and saved, so later tests and runs do not start with an
                // analysis marked as started.
                productData.IsBenefitAnalyzerStarted = false;
                productData.TimeToCompleteBenefitAnalysis = TimeSpan.Zero;
                settings.Save();
            }
        }
    }
}

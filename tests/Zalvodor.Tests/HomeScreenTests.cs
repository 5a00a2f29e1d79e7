/*
 * Drives the home screens through ScreenHost. Each test gets screens from the host, feeds engine
 * answers in by command id with ScreenHost.Answer, and reads back the engine requests the screens
 * made through EngineCalls. The dashboard tests trace an answer's XML into formatted figures and
 * check which period is requested. The overview tests invoke link commands by reflection and check
 * which activity monitor sections end up expanded. The monitor tests check that resource and
 * fragment answers update it once it is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using Xunit;
using Zalvodor.Contracts;
using Zalvodor.ViewModels;

namespace Zalvodor.Tests
{
    /// <summary>
    /// The home screens: the dashboard's figures from the engine's dashboard answer and the periods it asks the
    /// engine for, the system overview's links into the activity monitor, and the activity monitor's resource chart.
    /// </summary>
    [Collection("Engine")]
    public class HomeScreenTests : IDisposable
    {
        /// <summary>
        /// Command ids of the engine answers these tests feed in; the same values appear as
        /// literals in PerformanceDataManagerTests.
        /// </summary>
        private const uint ID_DASHBOARD_DATA = 0x2151, ID_RES_USED_BY_DK = 0x2142, ID_RW_SUMMARY = 0x2014;
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own host,
        /// released in Dispose.
        /// </summary>
        private readonly ScreenHost _host = new ScreenHost();

        public void Dispose()
        {
            _host.Dispose();
        }

        [Fact]
        public void The_dashboard_shows_the_engines_answer_to_the_request_it_sent()
        {
            var home = (HomeSystemOverviewViewModel)ScreenHost.Get<IZalvodorHome>();
            int hourlyUpdates = 0;
            home.HourlyDataUpdate += () => hourlyUpdates++;
            // The expected figures trace from this answer: 3145728 bytes per second divided by
            // 1048576 shows as 3.000, and 90061000000 microseconds is 90061 seconds, or 1 day, 1
            // hour, 1 minute and 1 second, shown as 001 01:01:01.
            const string answer = "<Dashboard><totalIOEliminatedPercent>42</totalIOEliminatedPercent><ioEliminatedTotal>123456</ioEliminatedTotal>" +
                                  "<percentIOReads>70</percentIOReads><ioResponseTime>0.25</ioResponseTime><throughputPerSec>3145728</throughputPerSec>" +
                                  "<Iops>0</Iops><IOSavedTimeUSec>90061000000</IOSavedTimeUSec><HourlyData><iops>5</iops></HourlyData></Dashboard>";
            ScreenHost.Answer(ID_DASHBOARD_DATA, answer);

            // the screen asked for the last 7 days when it was made
            Assert.Equal(new[] { "DKRpcRequestDashboardData|" + (int)DkUserCtrl.DashboardDayType.DASHBOARD_7_DAYS + "|0|0|0|0|0|0" },
                         _host.EngineCalls("DKRpcRequestDashboardData"));
            // This answer matched the request the screen sent, so the hourly charts were redrawn
            // once.
            Assert.Equal(1, hourlyUpdates);
            var culture = Thread.CurrentThread.CurrentCulture;
            // The expected strings use invariant formatting (comma group separator, dot decimal),
            // so the culture is switched for the assertion and restored in finally so that later
            // tests keep their own.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // 70 percent reads is shown as reads over writes, 70/30; the response time of 0.25
                // is shown with three decimals.
                Assert.Equal(new[] { "42" + ScreenHost.Text("Common_Percent"), "123,456", "70/30", "0.250", "3.000", "0", "001 01:01:01" },
                             new[] { home.TotalIOEliminatedPercent, home.NumofTotalIOEliminated, home.PercentIOReads, home.IOResponseTime,
                                     home.ThroughputPerSec, home.IOPS, home.IOSAVE_Time_DDHHMMSS });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // an answer the screen did not ask for does not redraw its hourly charts
            ScreenHost.Answer(ID_DASHBOARD_DATA, answer);
            Assert.Equal(1, hourlyUpdates);
        }

        // Day choices: 7 days, since install, 24 hours, 30, 60, 90, 180 days, custom range; hour choices: full day, peak 1, 2, 4, 8 hours.
        [Theory]
        [InlineData(3, 2, "3|0|0|2")]
        [InlineData(1, 4, "1|0|0|4")]
        [InlineData(7, 0, "0|{0}|{1}|0")]
        public void The_period_chosen_on_the_dashboard_is_asked_of_the_engine(int dayIndex, int hourIndex, string request)
        {
            var home = (HomeSystemOverviewViewModel)ScreenHost.Get<IZalvodorHome>();
            _host.ClearEngineCalls();
            // Fixed UTC instants, so ToFileTimeUtc gives the same values in the expected request
            // as those the screen computes.
            var start = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);
            var end = new DateTime(2026, 12, 18, 0, 0, 0, DateTimeKind.Utc);

            home.DayHourSelectionChanged(dayIndex, hourIndex, start, end);

            // The request carries the day index, two file times and the hour index, followed by
            // three zeros. Only the custom range (index 7) sends day type 0 with the start and end
            // as file times. For example, index 3 with hour 2 gives 3|0|0|2.
            Assert.Equal(new[] { "DKRpcRequestDashboardData|" + string.Format(request, start.ToFileTimeUtc(), end.ToFileTimeUtc()) + "|0|0|0" },
                         _host.EngineCalls("DKRpcRequestDashboardData"));

            // a refresh of the open screen (expanding or collapsing all its sections) asks for the same period again
            _host.ClearEngineCalls();
            // The screen is marked active before Refresh, as an open screen would be.
            home.IsActive = true;
            home.Refresh();
            Assert.Equal(new[] { "DKRpcRequestDashboardData|" + string.Format(request, start.ToFileTimeUtc(), end.ToFileTimeUtc()) + "|0|0|0" },
                         _host.EngineCalls("DKRpcRequestDashboardData"));
        }

        [Fact]
        public void The_day_choice_named_last_7_days_asks_for_and_reports_the_last_7_days()
        {
            var home = (HomeSystemOverviewViewModel)ScreenHost.Get<IZalvodorHome>();
            // An answer carrying only the database start time; the calls are cleared after it so
            // that only the request from the selection below is checked.
            ScreenHost.Answer(ID_DASHBOARD_DATA, "<Dashboard><DBInitTimeGMT>" + new DateTime(2020, 1, 1).ToFileTimeUtc() + "</DBInitTimeGMT></Dashboard>");
            _host.ClearEngineCalls();
            string label = ScreenHost.Text("SystemOverviewView_Last_7_Days");

            // The index is looked up by label, so the test does not depend on where the 7-day
            // choice sits in DayFilterValues; the dates passed do not appear in the request for
            // this choice.
            home.DayHourSelectionChanged(home.DayFilterValues.IndexOf(label), 0, DateTime.Today, DateTime.Today);

            Assert.Equal(new[] { "DKRpcRequestDashboardData|" + (int)DkUserCtrl.DashboardDayType.DASHBOARD_7_DAYS + "|0|0|0|0|0|0" },
                         _host.EngineCalls("DKRpcRequestDashboardData"));
            // The printable text names the choice and the range from seven days before now to
            // today, in the current culture's short date format.
            Assert.Equal(ScreenHost.Text("Reports_DshBrd_Print_DayFrame") + label + " (" + DateTime.Now.AddDays(-7).ToShortDateString() + " - " +
                         DateTime.Today.ToShortDateString() + ")", home.PrintableDateSelection);
        }

        [Theory]
        [InlineData("ShowAverageIOTimeImprovement", ActivtyMonitorSection.IOAverages)]
        [InlineData("ShowFragmentationMitigation", ActivtyMonitorSection.SystemPerformanceImprovement)]
        [InlineData("ShowActivityMonitorWithIntelliMemory", ActivtyMonitorSection.IntelliMemory)]
        public void A_system_overview_link_opens_the_activity_monitor_with_only_its_section_expanded(string command, ActivtyMonitorSection section)
        {
            var overview = (SystemOverviewViewModel)ScreenHost.Get<IHome>();
            var monitor = (ActivityMonitorViewModel)ScreenHost.Get<IActivityMonitor>();
            // Another section is expanded first, so the test shows that opening a link collapses
            // it.
            monitor.ExpandSection(ActivtyMonitorSection.AvailableResourcesUsedByZalvodor);

            // Each link is a public method on the overview, invoked by name.
            typeof(SystemOverviewViewModel).GetMethod(command).Invoke(overview, null);

            Assert.Same(monitor, _host.Shell.ActiveItem);
            // Exactly one flag matches the section in each case; fragmentation mitigation and
            // resources used stay collapsed in all three.
            Assert.Equal(new[] { section == ActivtyMonitorSection.SystemPerformanceImprovement, section == ActivtyMonitorSection.IntelliMemory,
                                 section == ActivtyMonitorSection.IOAverages, false, false },
                         new[] { monitor.IsSystemPerformanceImprovementsExpanded, monitor.IsIntelliMemoryExpanded, monitor.IsIOAveragesExpanded,
                                 monitor.IsFragmentationMitigationExpanded, monitor.IsResourcesUsedByZalvodorExpanded });
        }

        [Fact]
        public void The_activity_monitor_charts_the_resources_the_engine_reports_while_it_is_open()
        {
            var monitor = (ActivityMonitorViewModel)ScreenHost.Get<IActivityMonitor>();
            int chartUpdates = 0;
            monitor.UpdateResourcesUsedStats += () => chartUpdates++;
            const string usage = "<ResUsedByDk><resUsageZalvodorPerCent>5</resUsageZalvodorPerCent><resUsageOthersPerCent>30</resUsageOthersPerCent>" +
                                 "<uExternalResUsage>15</uExternalResUsage></ResUsedByDk>";

            ScreenHost.Answer(ID_RES_USED_BY_DK, usage);
            // The monitor has not been shown yet, so this answer does not update its chart.
            Assert.Equal(0, chartUpdates);

            _host.Shell.ShowActivityMonitorControl();
            ScreenHost.Answer(ID_RES_USED_BY_DK, usage);

            // After the monitor is shown, the same answer updates the chart once, with one entry
            // for each of the three usage figures.
            Assert.Equal(1, chartUpdates);
            Assert.Equal(3, monitor.ResourceUsageStats.Count);
            // The expected title comes from the same resource text, filled with 50.0, the fixed
            // name argument and the 5 percent from the answer.
            Assert.Equal(ScreenHost.Text("AvailableResourcesUsed_ChartTitle", 50.0, "Zalvodor", 5.0), monitor.AvailableResourcesUsedChartTitleText);
        }

        [Fact]
        public void The_activity_monitor_notifies_its_fragment_breakdown_with_the_engines_new_answer()
        {
            var monitor = (ActivityMonitorViewModel)ScreenHost.Get<IActivityMonitor>();
            _host.Shell.ShowActivityMonitorControl();
            // The stats object is taken once; the handler reads its current values, so the list
            // records what they held when the change was announced.
            var stats = monitor.DefragmentationStats;
            var notified = new List<string>();
            ((INotifyPropertyChanged)stats).PropertyChanged += (s, e) => notified.Add(stats.PreventedByIntelliWrite + "/" + stats.EliminatedByDefragmentation);

            ScreenHost.Answer(ID_RW_SUMMARY, "<RwSummary><FragsPreventedByIntelliWrite>6000</FragsPreventedByIntelliWrite>" +
                                             "<FragsEliminatedByDefrag>300</FragsEliminatedByDefrag></RwSummary>");

            // One notification, and by then both counts carry the new answer, formatted with the
            // current culture's group separators.
            Assert.Equal(new[] { 6000.ToString("n0") + "/" + 300.ToString("n0") }, notified);
        }
    }
}

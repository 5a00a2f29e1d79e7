/*
 * Backs the home overview screen, exported as one shared IHome part, and reads today's figures
 * from the stat manager on every property get. Values reach the view through change notifications
 * from three paths. A one-minute timer refreshes only while the screen is active, Activate always
 * refreshes, and stat manager events renotify only while active. The command methods send the
 * shell to sections of the activity monitor.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using DkUserCtrl;

namespace Zalvodor.ViewModels
{
  [Export(typeof(IHome))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  public class SystemOverviewViewModel : DkScreen, IHome
  {
    private readonly StatManager _statManager;

    private readonly DispatcherTimer _timer = new DispatcherTimer();

    public SystemOverviewViewModel()
    {
      // The cast to the concrete StatManager throws InvalidCastException if the container returns
      // another IStatManager implementation.
      _statManager = (StatManager)Container.Get<IStatManager>();
      _statManager.FragmentsHandledUpdate += StatManagerOnFragmentsHandledUpdate;
      _statManager.IntelliMemoryDataUpdated += UpdateUI;
      // The timer runs from construction on, before any activation; AutoRefresh filters out the
      // ticks that arrive while the screen is inactive.
      StartTimer();
    }

    private void StartTimer()
    {
      _timer.Interval = TimeSpan.FromMinutes(1);
      _timer.Tick += (sender, args) => AutoRefresh();
      _timer.Start();
    }

    public override void AutoRefresh()
    {
      if (IsActive)
        Refresh();
    }

    public override void Activate()
    {
      Refresh();
    }

    public sealed override void Refresh()
    {
      // Stopping and restarting the timer around the refresh restarts its one-minute interval, so
      // a manual refresh pushes the next automatic one a full minute out.
      _timer.Stop();
      _statManager.Refresh();
      NotifyAllPropertiesChange();
      _timer.Start();
    }

    private void UpdateUI()
    {
      if (!IsActive)
        return;

      NotifyAllPropertiesChange();
    }

    /// <summary>
    /// Fragment counts change on their own event, so only that one property is renotified rather
    /// than all of them.
    /// </summary>
    private void StatManagerOnFragmentsHandledUpdate()
    {
      if (IsActive)
        NotifyOfPropertyChange(() => FragmentsPreventedAndEliminated);
    }

    public string FragmentsPreventedAndEliminated
    {
      get { return _statManager.TodaysDefragmentationStats.TotalFragmentationHandled; }
    }

    // Commands

    public void ShowAverageIOTimeImprovement()
    {
      Shell.ShowActivityMonitor(ActivtyMonitorSection.IOAverages);
    }

    public void ShowAverageIOThroughputImprovement()
    {
      Shell.ShowActivityMonitor(ActivtyMonitorSection.IOAverages);
    }

    public void ShowFragmentationMitigation()
    {
      Shell.ShowActivityMonitor(ActivtyMonitorSection.SystemPerformanceImprovement);
    }

    public void ShowActivityMonitorWithIntelliMemory()
    {
      Shell.ShowActivityMonitor(ActivtyMonitorSection.IntelliMemory);
    }

    public override string HelpTopic
    {
      get { return "System_Overview.htm"; }
    }

    private StatList StatList
    {
      get { return _statManager.TodaysStatList; }
    }

    public string AverageIOThroughputImprovementPercentText
    {
      get { return StatList.AverageIOStats.AverageIOThroughputImprovementPercentText; }
    }

    public string AverageIOTimeImprovementText
    {
      get { return StatList.AverageIOStats.AverageIOTimeImprovementPercentText; }
    }

    public string FragmentsPreventedOrEliminatedImprovementText
    {
      get { return StatList.FragmentsPreventedOrEliminatedImprovementText; }
    }

    public string IntelliMemoryImprovementPercentText
    {
      get { return StatList.IntelliMemoryStats.IntelliMemoryCachingText; }
    }
  }
}

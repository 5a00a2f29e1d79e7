/*
 * Provides one debug window for the whole run, created in the static constructor and shown again
 * after closing. Its buttons push made-up data into the shared managers to exercise the UI. One
 * fakes a start failure for the selected volume, one adds an extra volume to the volume list and
 * then updates the settings manager, and one sets fixed IntelliMemory figures and raises a change
 * notification. The message text box is exposed through two properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Zalvodor.ViewModels;
using Zalvodor.Contracts;
using DkUserCtrl;

namespace Zalvodor.Views
{
  /// <summary>
  /// Interaction logic for DebugWindow.xaml
  /// </summary>
  public partial class DebugWindow : Window
  {
    /// <summary>
    /// Created once when the type is first used; GetDebugWindow returns this instance.
    /// </summary>
    static readonly DebugWindow _debugWindow;
    private readonly SettingsManager _settingsManager;
    private readonly VolumeCollectionViewModel _volumeList;
    private readonly VolumeDataManager _volumeDataManager;


    static DebugWindow()
    {
      _debugWindow = new DebugWindow();
    }

    public DebugWindow()
    {
      InitializeComponent();
      _settingsManager = (SettingsManager)Zalvodor.Framework.Container.Get<ISettingsManager>();
      _volumeList = _settingsManager.VolumeHealthDetails;
      _volumeDataManager = VolumeDataManager.GetInstance();
      // One window for the whole run: closing it hides it, so Help > Debug can show it again.
      Closing += (sender, e) => { e.Cancel = true; Hide(); };
    }

    public static DebugWindow GetDebugWindow()
    {
      return _debugWindow;
    }


    public string DebugText
    {
      get
      {
        return messageTextBox.Text;
      }
      set
      {
        messageTextBox.Text = value;
      }
    }

    /// <summary>
    /// Same text box as DebugText, but setting it also scrolls to the end so the newest text stays
    /// in view.
    /// </summary>
    public string MessageText
    {
      get
      {
        return messageTextBox.Text;
      }
      set
      {
        this.messageTextBox.Text = value;
        this.messageTextBox.ScrollToEnd();
      }
    }

    private void RaiseFailToStart(object sender, RoutedEventArgs e)
    {
      VolumeViewModel volume = GetSelectedVolume();

      if (volume == null)
      {
        MessageBox.Show("No volume selected");
        return;
      }
      // An entry is added first when the volume has none, so the indexer below cannot throw
      // KeyNotFoundException.
      if (!_volumeDataManager.engineStartError.ContainsKey(volume.GUID))
      {
        _volumeDataManager.engineStartError.Add(volume.GUID, new ERROR_DATA() { cErrorText = String.Empty, cVolumeName = volume.GUID });
      }

      _volumeDataManager.engineStartError[volume.GUID].dwErrorCode = 45245;

      volume.OnStartFailed();
    }

    private void AddNewVolume(object sender, RoutedEventArgs e)
    {
      List<VolumeData> volumes;
      // Only the list reference is taken under the lock; the Add below takes the lock again so
      // other holders of it do not see the list mid-change.
      lock (VolumeListManager.GetInstance().VolumeListLock)
      {
        volumes = VolumeListManager.GetInstance().volumeList;
      }

      VolumeData volData = new VolumeData();
      volData.VolGUID = "{5435A4F3453A542F54C542525";
      volData.FreeSpace = 34534535;
      volData.DriveLetter = "W";
      volData.VolumeLabel = "DebugDrive";
      volData.DiskSize = 453530543850345;
      volData.uDriveType = 0;
      volData.bIsVSSEnabledVol = true;
      lock (VolumeListManager.GetInstance().VolumeListLock)
      {
        volumes.Add(volData);
      }
      _settingsManager.HandleUpdatedDriveData();
    }

    private VolumeViewModel GetSelectedVolume()
    {
      // Returns null when no volume is selected, which RaiseFailToStart reports in a message box.
      return _volumeList.FirstOrDefault(volume => volume.IsSelected);
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
      IntelliMemoryMgr intelliMgr = IntelliMemoryMgr.GetInstance();
      intelliMgr.IOReadFromCache = 50000000;
      intelliMgr.AveIOThrouputImp = 15;
      intelliMgr.AveIOThrouputImp7Day = 33;
      IntelliMemoryMgr.IntelliMemoryDataChanged();
    }
  }
}

/*
 * Holds the S.M.A.R.T. rows of one disk for the details screen. Showing the screen asks the engine
 * for raw disk data. When the manager announces new data, the handler runs on the UI thread,
 * filters the selected disk's rows again under the manager's data lock, refreshes every binding
 * and fires the ATA or SCSI update event. Choosing a disk filters the data already held, without a
 * new request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DkUserCtrl.DataList;
using Zalvodor.Contracts;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// S.M.A.R.T. details of the disk chosen on the disk health summary: the ATA attributes of an
    /// ATA disk, the SCSI health log of a SCSI disk. The details come from the disk health manager's
    /// raw disk data, asked for each time the screen is shown.
    /// </summary>
    [Export(typeof(IDiskHealthDetails))]
    public class DiskHealthDetailsViewModel : DkScreen, IDiskHealthDetails
    {
        public event Action AtaUpdate;
        public event Action ScsiUpdate;

        private readonly DkUserCtrl.DiskHealthManager _diskHealthManager;
        private DiskViewModel _selectedDiskHealth;
        private SMARTDetails _selectedSmartDetails;

        public DiskHealthDetailsViewModel()
        {
            _diskHealthManager = DkUserCtrl.DiskHealthManager.GetInstance();
            SMARTDetails = new List<SMARTDetails>();
            ScsiDetails = new List<SCSIDetail>();
            // The handler runs through Execute.OnUIThread, so list replacement and property
            // notifications happen on the UI thread.
            DkUserCtrl.DiskHealthManager.OnUpdatedDiskRawData += (sender, args) => Execute.OnUIThread(DiskHealthManagerOnUpdatedDiskRawData);
        }

        public override void Activate()
        {
            // Only asks for data; the rows arrive later through OnUpdatedDiskRawData.
            ApiHelper.DiskHealthManager_RequestDiskRawData();
            base.Activate();
        }

        public DiskViewModel SelectedDiskHealth
        {
            get { return _selectedDiskHealth; }
            set
            {
                _selectedDiskHealth = value;
                // A row picked on the previous disk must not stay selected, so the selection
                // resets and its message falls back to the no-data sentence.
                _selectedSmartDetails = null;
                LoadDetails();
                NotifyAllPropertiesChange();
            }
        }

        public bool ShowATASmartDetails
        {
            get { return _selectedDiskHealth != null && _selectedDiskHealth.IsAta; }
        }

        public bool ShowSCSISmartDetails
        {
            get { return _selectedDiskHealth != null && _selectedDiskHealth.IsScsi; }
        }

        public bool HasSmartDetails
        {
            get
            {
                // ATA is tested first, so a disk flagged as both ATA and SCSI counts only its ATA
                // rows.
                if (ShowATASmartDetails)
                    return SMARTDetails.Count > 0;
                if (ShowSCSISmartDetails)
                    return ScsiDetails.Count > 0;
                return false;
            }
        }

        public List<SMARTDetails> SMARTDetails { get; private set; }

        public List<SCSIDetail> ScsiDetails { get; private set; }

        public SMARTDetails SelectedSmartDetails
        {
            get { return _selectedSmartDetails; }
            set
            {
                _selectedSmartDetails = value;
                NotifyOfPropertyChange(() => SelectedSmartDetails);
                NotifyOfPropertyChange(() => SelectedSMARTDetailsMessage);
            }
        }

        public string SelectedSMARTDetailsMessage
        {
            get { return _selectedSmartDetails != null ? _selectedSmartDetails.Message : Resources.Common_NoDataAvailable_Sentence; }
        }

        public void ShowDiskHealthSummary()
        {
            Shell.ShowDiskHealthSummary();
        }

        public override string HelpTopic
        {
            get { return AppConstants.HelpTopicDiskHealthDetails; }
        }

        private void LoadDetails()
        {
            string guid = _selectedDiskHealth == null ? null : _selectedDiskHealth.Guid;
            // Both lists are read under the manager's lock, so they are filtered from one
            // consistent set; with no disk selected the GUID is null and both lists match only
            // rows whose GUID is null.
            lock (_diskHealthManager.DiskHealthDataLock)
            {
                SMARTDetails = _diskHealthManager.smartDetailsList.Where(details => details.GUID == guid).ToList();
                ScsiDetails = _diskHealthManager.scsiDetailsList.Where(details => details.GUID == guid).ToList();
            }
        }

        private void DiskHealthManagerOnUpdatedDiskRawData()
        {
            LogHelper.Log(LogLevel.Debug, "<-- API Callback: DiskHealthManager.OnUpdatedDiskRawData (DiskHealthDetailsViewModel)");
            LoadDetails();
            NotifyAllPropertiesChange();

            // Only one event fires, the ATA one taking precedence; neither fires when no disk is
            // selected or nobody has subscribed.
            if (ShowATASmartDetails && AtaUpdate != null)
                AtaUpdate();
            else if (ShowSCSISmartDetails && ScsiUpdate != null)
                ScsiUpdate();
        }
    }
}

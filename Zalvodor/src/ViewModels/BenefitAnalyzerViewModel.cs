using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Microsoft.Reporting.WinForms;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;
using Zalvodor.Views;
using DkUserCtrl.DataInterface;

namespace Zalvodor.ViewModels
{
    /// <summary>
    /// View model for the benefit analyzer.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IBenefitAnalyzer))]
	public class BenefitAnalyzerViewModel : DkScreen, IBenefitAnalyzer
    {
		#region Data members
		
		ProductData _productData;
		DkUserCtrl.DataInterface.BenefitAnalyzerManager _manager;
        DkUserCtrl.ScheduleManager _scheduleManager;
        DkUserCtrl.IntelliMemoryMgr _intelliMemoryMgr;
        ObservableCollection<BenefitAnalyzerTimeSpanViewModel> _analysisTimeSpan;
        DkUserCtrl.DataInterface.BenefitAnalyzerState _state;
        double _cachingImprovement;
        double _fragmentationImprovement;
        UInt64 _fragsPreventedPercentage;
        Int64 _iosSaved;
        double _avgIoThroughput;
        double _avgIoTime;
        double _avgIosPerSec;
        double _driveLifeSpan;
        TimeSpan _minutesRemaining;
        DateTime _lastUpdateTime;
        
        // in progress timer
        BenefitAnalyzerViewModel.InProgressTimer _inProgressTimer;     
        
        // bool flag used to determine if screen data has been loaded
        bool _isLoaded;
        
        // error if the analysis was canceled due to errors
        int _error;
        
        // auto defrag settings
        AutoDefragSettingsViewModel _defragSettings;
        
        // in report
        bool _isCachingEnabledInReport;
        bool _isAutoDefragEnabledInReport;
        Int32 _autoDefragLevelInReport;
        
        // is first time
        bool _firstTime;

        // before and after details
        BeforeAndAfterDetailsViewModel _IosToDriveBeforeAndAfter;
        BeforeAndAfterDetailsViewModel _IoResponseTimeBeforeAndAfter;
        BeforeAndAfterDetailsViewModel _IosPerSecondBeforeAndAfter;
        BeforeAndAfterDetailsViewModel _TotalThroughputBeforeAndAfter;
        BeforeAndAfterDetailsViewModel _IosPerGigBeforeAndAfter;
        BeforeAndAfterDetailsViewModel _KbPerIoBeforeAndAfter;
       
        #endregion Data members

        // private functions
        #region Private functions

       // clears the first time flag
       void ClearFirstTimeFlag(bool shouldDoShellRefresh)
       {
          if(_firstTime)
          {
             _firstTime = false;
             
             if(shouldDoShellRefresh)
             {
                Shell.AreMenusEnabled = !IsExpired;
                Shell.DisplayNavigationButtons = true;
                Shell.NotifyAllPropertiesChange();
             }
          }
       }
      
        #endregion Private functions
        
        #region Pubic properties
        
        public bool IsFirstTime
        { 
            get { return _firstTime; }
        }

        public bool IsLoaded
        {
           get { return _isLoaded; }
        }

        #endregion Pubic properties
        
        #region Document functions

        /// <summary>
        /// Constructor.
        /// </summary>
        public BenefitAnalyzerViewModel()
        {
           _firstTime = Settings.Default.IsFirstTimeWelcomeScreen;

           // create the defrag settings object
           _defragSettings = AutoDefragSettingsViewModel.GetInstance();

          // Get the product info object.
          _productData = Container.Get<IProductData>() as ProductData;
          
            // get the manager instance
            _manager = DkUserCtrl.DataInterface.BenefitAnalyzerManager.GetInstance();
            
            // bind the in progress timer    
            _inProgressTimer = new InProgressTimer(_manager);
            
            // get the schedule manager and IntelliMemory manager
            _scheduleManager = DkUserCtrl.ScheduleManager.GetInstance();
            _intelliMemoryMgr = DkUserCtrl.IntelliMemoryMgr.GetInstance();
            
            // set flag for load state
            _isLoaded = false;

            // by default, there is no error
            _error = 0;
                       
            // register to update the UI when the IntelliMemory enabled state is updated
            DkUserCtrl.IntelliMemoryMgr.OnUpdatedIntelliMemoryEnabledState += delegate(Object sender, EventArgs args)
            {
               // get in the UI thread to update the UI
               Execute.OnUIThread(IntelliMemoryMgrOnOnUpdatedEnabledState);
            };
            
            // request the enabled state
            _intelliMemoryMgr.RequestIntelliMemoryEnabledState();

            // register to update the UI when benefit analyzer updates occur
            DkUserCtrl.DataInterface.BenefitAnalyzerManager.OnUpdatedBenefitAnalyzerData += delegate(Object sender, EventArgs args)
            {
               // get in the UI thread to update the UI
               Execute.OnUIThread(OnUpdatedBenefitAnalyzerData);
            };                     
        }
		
		#endregion Document functions
		
		#region IntelliMemory
		
		// indicates if IntelliMemory is availabe for use, used for hiding UI when running on older platform
        public bool IsIntelliMemoryAvailable
        {
            get { return _intelliMemoryMgr.IsAvailable; }
        }
        
        // get the enabled state of the IntelliMemory
        public bool IsImprovedCachingEnabled
        {
            get
            {
                // not supported?
                if(!IsIntelliMemoryAvailable)
                {
                   return false;
                }
                
                // get the result from the schedule controller
                return _scheduleManager.IsIntelliMemoryEnabled();
            }
            
            set
            {
                // call the schedule manager to set the state
                _scheduleManager.SetIntelliMemoryEnabled(value);
                
                // yep, update us complete
                this.NotifyOfPropertyChange(() => IsImprovedCachingEnabled);
            }
        }
		
		// call back for updates on the IntelliMemory enabled state
        public void IntelliMemoryMgrOnOnUpdatedEnabledState()
        {
            // update ui
            this.NotifyOfPropertyChange(() => IsImprovedCachingEnabled);
            this.NotifyOfPropertyChange(() => IsIntelliMemoryAvailable);
        }
        
		#endregion IntelliMemory
		
		#region Auto Defrag settings
		
	      // get the settings view model reference
       public AutoDefragSettingsViewModel DefragSettings
       {
           get { return _defragSettings; }
       } 
       
	   #endregion Auto Defrag settings
	   
	   #region In Report
       
       // indicates if improved caching was enabled in the report
       public bool IsImprovedCachingEnabledInReport
       {
           get { return _isCachingEnabledInReport; }
           
           set 
           { 
             // nothing to do 
           }
       }
       
       // indicates if auto defrag was enabled in the report
       public bool IsAutoDefragmentationEnabledInReport
       {
           get { return _isAutoDefragEnabledInReport; }
           
           set 
           { 
             // nothing to do
           }
       }
       
       // gets the current auto defrag mode
       public AutoDefragSettingsViewModel.FragmentationMitigationMethod FragmentationMitigationInReport
       {
           get 
           { 
              return (AutoDefragSettingsViewModel.FragmentationMitigationMethod)_autoDefragLevelInReport;
           }
           
           set 
           { 
             // nothing to do 
           }
       }

       // indicates if prevent and eliminate is the mode
       public bool IsFragmentationPreventedAndEliminatedInReport
       {
           get { return (FragmentationMitigationInReport == AutoDefragSettingsViewModel.FragmentationMitigationMethod.PreventAndEliminate); }
           
           set 
           { 
             // nothing to do 
           }
       }
       
        // indicates if prevent mode is the mode
       public bool IsFragmentationMitigationPreventedInReport
       {
           get { return (FragmentationMitigationInReport == AutoDefragSettingsViewModel.FragmentationMitigationMethod.Prevent); }
           
           set 
           { 
             // nothing to do 
           }
       }
       
        // indicates if extensive mode is the mode
       public bool IsFragmentationMitigationExtensiveInReport
       {
           get { return (FragmentationMitigationInReport == AutoDefragSettingsViewModel.FragmentationMitigationMethod.Extensive); }
           
           set 
           { 
             // nothing to do 
           }
       }       
       
        // indicates if dependent on storage type is the mode
       public bool IsFragmentationMitigationDependentOnStorageTypeInReport
       {
           get { return (FragmentationMitigationInReport == AutoDefragSettingsViewModel.FragmentationMitigationMethod.DependentOnStorageType); }
           
           set 
           { 
             // nothing to do 
           }
       }
       
	   #endregion In Report for bar
	   
	   
	    #region UI operations and helpers       	   
	
        public void StartAnalysis()
        {
           // is something enabled?
           if((IsImprovedCachingEnabled) || (_defragSettings.IsAutoDefragmentationTurnedOn))
           {
              // confirmation on request benefit analysis 
              if (MessageDialog.ShowDialog(Resources.BenefitAnalyzer_BenefitAnalysisConfirmationTitle, Resources.BenefitAnalyzer_BenefitAnalysisConfirmation,
                  null, MessageDialogImage.None, MessageDialogButtons.OkCancel, null, null) == MessageDialogResult.Ok)
              {
                 // run the analysis
                 _manager.StartBenefitAnalysis(IsImprovedCachingEnabled, _defragSettings.IsAutoDefragmentationTurnedOn, (Int32)_defragSettings.FragmentationMitigation);
              }
           }
           else
           {
              // message box
              MessageDialog.ShowDialog(Resources.BenefitAnalyzer_SettingRequiredTitle, Resources.BenefitAnalyzer_SettingRequiredMessage, null, MessageDialogImage.None, MessageDialogButtons.Ok, null, null);
           }
           
           // turn-off flag
           ClearFirstTimeFlag(false);           
        }

        // cancel the analysis
        public void CancelAnalysis()
        {
            // confirmation on cancel analysis
            if(MessageDialog.ShowDialog(Resources.BenefitAnalyzer_CancelConfirmationTitle, Resources.BenefitAnalyzer_CancelConfirmation,
               null, MessageDialogImage.None, MessageDialogButtons.OkCancel, Resources.BenefitAnalyzer_CancelAnalysis, Resources.BenefitAnalyzer_ContinueAnalysis) == MessageDialogResult.Ok)
            {
               // run the analysis            
               _manager.CancelBenefitAnalysis();
            }
        }
        
        // pause vlocity
        public void PauseVlocity()
        {
            // confirmation on pause vlocity
            string textTitle = string.Format(Resources.BenefitAnalyzer_PauseConfirmationTitle, ProductInfoHelper.Product);
            if(MessageDialog.ShowDialog(textTitle, Resources.BenefitAnalyzer_PauseConfirmation,
               null, MessageDialogImage.None, MessageDialogButtons.OkCancel, null, null) == MessageDialogResult.Ok)
            {
               // reset the benefit analysis state
               _manager.ResetBenefitAnalysis(); 
            }
        }
        
        // skip analysis
        public void SkipAnalysis()
        {
           // turn-off start-up flag
           ClearFirstTimeFlag(true);
                   
           // cancel the request if paused
           if(_state == BenefitAnalyzerState.Paused)
           {
              _manager.SkipBenefitAnalysis();
           }
           
           // home
           ShowHome();
        }
        
        // return home
        public void ShowHome()
        {
            Shell.ShowHomePage();
        }

        #endregion UI operations and helpers    
	    
		#region BenefitAnalyzerManager update handling

        // on updated benefit analyzer data
        void OnUpdatedBenefitAnalyzerData()	
        {
			// update in thread safe manner
			lock(BenefitAnalyzerManager.BenefitAnalyzerDataLock)
			{	            
              // copy over state
              _state = _manager.CurrentState;

              // copy over last update date
              _lastUpdateTime = _manager.LastUpdateTime;
              
              // time remaining on the run, not valid if not in progress or the remaining time is invalid
              if(_manager.MinutesRemaining >= 0)
              {
                 // calculate the hours and minutes
                 int hours = _manager.MinutesRemaining / 60;
                 int minutes = _manager.MinutesRemaining % 60;
                 
                 _minutesRemaining = new TimeSpan(hours, minutes, 0);
              }
              else
              {
                 _minutesRemaining = new TimeSpan(0);
              }
              
              // copy in the time span data as text strings
              _analysisTimeSpan = new ObservableCollection<BenefitAnalyzerTimeSpanViewModel>()
              {
                 new BenefitAnalyzerTimeSpanViewModel(_manager.AnalysisPhaseStartTime, _manager.ImprovementPhaseStartTime, _manager.PostAnalysisPhaseStartTime)
              };
                            
              // cache improvement
              _cachingImprovement = _manager.CachingImprovement;

              // fragment mitigation improvement
              _fragmentationImprovement = _manager.FragmentationMitigation;
              
              // fragmentation deviation prevented (a more accurate way to measure fragmentation)
              _fragsPreventedPercentage = _manager.FragsPreventedPercentage;
             
              // ios saved    
              _iosSaved = _manager.IosSaved;  
              
              // avg io throughput
              _avgIoThroughput = _manager.AvgIoThroughput;
              
              // avg io time
              _avgIoTime = _manager.AvgIoTime;
              
              // avg iops
              _avgIosPerSec = _manager.AvgIosPerSec;
              
              // drive lifespan
              _driveLifeSpan = _manager.DriveLifeSpan;       

              // copy over error state
              _error = _manager.Error;
              
              // topmost settings          
              _isCachingEnabledInReport = _manager.IsIntelliMemoryEnabled;
              _isAutoDefragEnabledInReport = _manager.IsAutoFragMitigationEnabled;
              _autoDefragLevelInReport = _manager.AutoFragMitigationLevel;
              
              // before and after data                           
              Dictionary<BeforeAndAfterItemType, BeforeAndAfterItem> beforeAndAfterItems = _manager.BeforeAndAfterDict;
              if(beforeAndAfterItems != null)
              {
                  _IosToDriveBeforeAndAfter = beforeAndAfterItems.ContainsKey(BeforeAndAfterItemType.IosToDriveItem) == true ? //exists in item list
                                             new IosToDriveDetailsViewModel(beforeAndAfterItems[BeforeAndAfterItemType.IosToDriveItem].Before, beforeAndAfterItems[BeforeAndAfterItemType.IosToDriveItem].After) : null;
                  _IoResponseTimeBeforeAndAfter = beforeAndAfterItems.ContainsKey(BeforeAndAfterItemType.IoResponseTimeItem) == true ? //exists in item list
                                             new IoReponseTimeDetailsViewModel(beforeAndAfterItems[BeforeAndAfterItemType.IoResponseTimeItem].Before, beforeAndAfterItems[BeforeAndAfterItemType.IoResponseTimeItem].After) : null;
                  _IosPerSecondBeforeAndAfter = beforeAndAfterItems.ContainsKey(BeforeAndAfterItemType.IoResponseTimeItem) == true ? //exists in item list
                                             new IopsDetailsViewModel(beforeAndAfterItems[BeforeAndAfterItemType.IoResponseTimeItem].Before, beforeAndAfterItems[BeforeAndAfterItemType.IoResponseTimeItem].After) : null;
                  _TotalThroughputBeforeAndAfter = beforeAndAfterItems.ContainsKey(BeforeAndAfterItemType.TotalThroughputItem) == true ? //exists in item list
                                             new TotalThroughputDetailsViewModel(beforeAndAfterItems[BeforeAndAfterItemType.TotalThroughputItem].Before, beforeAndAfterItems[BeforeAndAfterItemType.TotalThroughputItem].After) : null;

                  // few more derived from those above
                  _IosPerGigBeforeAndAfter = (_IosToDriveBeforeAndAfter != null && _TotalThroughputBeforeAndAfter != null) == true ? 
                                           new IosPerGigDetailsViewModel(_IosToDriveBeforeAndAfter, (TotalThroughputDetailsViewModel)_TotalThroughputBeforeAndAfter) : null;
                  _KbPerIoBeforeAndAfter = (_IosToDriveBeforeAndAfter != null && _TotalThroughputBeforeAndAfter != null) == true ? 
                                          new KbPerIoDetailsViewModel(_IosToDriveBeforeAndAfter, _TotalThroughputBeforeAndAfter) : null;
				}
			}
              
            // start in progress timer if analysis in progress            
            if((_state == BenefitAnalyzerState.InProgress) && (!_inProgressTimer.IsRunning()))
            {
                _inProgressTimer.Start();
            }
            
            // stop in progress timer if analysis is not in progress
            if((_state != BenefitAnalyzerState.InProgress) && (_inProgressTimer.IsRunning()))
            {
                _inProgressTimer.Stop();
            }
            
            // if analysis is in process turn off menus
            if((_state == BenefitAnalyzerState.InProgress) ||
               (_state == BenefitAnalyzerState.Paused) ||
               ((_firstTime) && (!ProductInfoHelper.IsZalvodor)))
            {
               Shell.AreMenusEnabled = false;
               Shell.DisplayNavigationButtons = false;
            }
            else
            {
               Shell.AreMenusEnabled = !IsExpired;
               Shell.DisplayNavigationButtons = true;
            }
            
            // notify of shell
            Shell.NotifyAllPropertiesChange();
            
            // notify us
            NotifyAllPropertiesChange();
            
            // flag we are loaded
            _isLoaded = true;
        }
        
        #endregion BenefitAnalyzerManager update handling

        #region Title and subtitle properties

        public String Title
        {
            get
            {
                if(IsExpiredWithNoReport)
                {
                   return Resources.BenefitAnalyzer_TrialwareExpired;                
                }
                
                switch(_state)
                {
                   case BenefitAnalyzerState.Idle:

                      return Resources.BenefitAnalyzer_Title;

                   case BenefitAnalyzerState.CanceledBenefitAnalysis:

                      return Resources.BenefitAnalyzer_Title;

                   case BenefitAnalyzerState.InProgress:

                      return Resources.BenefitAnalyzer_Title;

                   case BenefitAnalyzerState.Paused:

                      return Resources.BenefitAnalyzer_Title;

                   case BenefitAnalyzerState.Complete:

                      return Resources.BenefitAnalyzer_PerformanceAnalysis;

                   default:

                      return string.Empty;
                }
            }
        }

        public String Subtitle
        {
            get
            {
                if(IsExpiredWithNoReport)
                {
                   return string.Empty;
                }
                
                switch(_state)
                {
                   case BenefitAnalyzerState.Idle:

                      return Resources.BenefitAnalyzer_PendingStart;

                   case BenefitAnalyzerState.InProgress:

                      return Resources.BenefitAnalyzer_InProgress;

                    case BenefitAnalyzerState.Complete:
                       
                      return Resources.BenefitAnalyzer_LastCompleted + LastRun;
                      
                   case BenefitAnalyzerState.CanceledBenefitAnalysis:

                      return Resources.BenefitAnalyzer_LastRunCancelled;

                   case BenefitAnalyzerState.Paused:

                      return Resources.BenefitAnalyzer_PausedPendingStart;
                      
                   default:

                      return string.Empty;
                }
            }
        }
        
        // has there been an error?
        public Boolean HasErrorOccurred
        {
           get { return (_error != 0); }
        }
        
        // gets the error message based on the error settings
        public String ErrorMessage
        {       
            get
            {
               if(!HasErrorOccurred)
               {
                  return string.Empty;
               }

               return Resources.BenefitAnalyzer_Error;
            }
        }
        
        public String WhatsNewTitle
        {
            get
            {
                return string.Format(Resources.BenefitAnalyzer_WhatsNew, ProductInfoHelper.Product);
            }
        }

        // returns the prefix + description needed before start analysis
        public String StartBenefitAnalysisDescription1Message 
        {
            get 
            { 
                if(_firstTime)
                {
                    return Resources.BenefitAnalyzer_NontrialwareMessage + " " + Resources.BenefitAnalyzer_Nagging;
                }
                else
                {   
					return Resources.BenefitAnalyzer_NontrialwareMessage;
				}
            }
        }

        // returns the postfix + description needed before start analysis
        public String StartBenefitAnalysisDescription2Message 
        {
            get 
            { 
				if(IsSkipButtonVisible)
				{
                    return Resources.BenefitAnalyzer_StartDescription + Resources.BenefitAnalyzer_ClickSkip;
				}
				else
				{   
					return Resources.BenefitAnalyzer_StartDescription;
				}
            }
        }
        
        // trial ware icon is either a warning or an expired
        public String TrialwareAlertIcon
        {
            get 
            {
               // is expired?
               if(_productData.IsExpired)
               {
                  return "/Images/Icons/Trialware/Expired.png";
               }
               
               // most be a warning
               return "/Images/Icons/Trialware/Warning.png";
            }
        }

        #endregion Title and subtitle properties
        
        #region Display details
        // indicates if we can save and print the benefit analysis report
        public bool CanSaveAndPrint
        {
          get { return (_state == BenefitAnalyzerState.Complete); }
        }

        // Workload before message
        public String WorkLoadBeforeMessage
        {
           get 
           {
               return _TotalThroughputBeforeAndAfter == null ? string.Empty : _TotalThroughputBeforeAndAfter.Before;
           }
        }
        
        // Workload after message
        public String WorkLoadAfterMessage
        {
           get 
           {
               return _TotalThroughputBeforeAndAfter == null ? string.Empty : _TotalThroughputBeforeAndAfter.After;
           }
        }

        // ios/per drive before message
        public String IosToDriveBeforeMessage
        {
           get
           {
               return _IosToDriveBeforeAndAfter == null ? string.Empty : _IosToDriveBeforeAndAfter.Before;
           }
        }

        // ios/per drive after message
        public String IosToDriveAfterMessage
        {
           get
           {
               return _IosToDriveBeforeAndAfter == null ? string.Empty : _IosToDriveBeforeAndAfter.After;
           }
        }
        
        // iops/per gig before message
        public String IosPerGigBeforeMessage
        {
           get
           {
               return _IosPerGigBeforeAndAfter == null ? string.Empty : _IosPerGigBeforeAndAfter.Before;
           }
        }

        // iops/per gig after message
        public String IosPerGigAfterMessage
        {
           get
           {
               return _IosPerGigBeforeAndAfter == null ? string.Empty : _IosPerGigBeforeAndAfter.After;
           }
        }
        
        // caching improvement as text
        public String CachingImprovementMessage
        {
           get { return _cachingImprovement.ToString() + "%"; }
        }
        
        // ios/per Gb improvement as text
        public String IosPerGigImprovementMessage
        {
           get 
           {
               return _IosPerGigBeforeAndAfter == null ? string.Empty : _IosPerGigBeforeAndAfter.Improved;
           }
        }

        // fragmentation prevented as text
        public String FragmentationMitigationImprovementMessage
        {
           get { return _fragmentationImprovement.ToString() + "%"; }
        }
        
        // frags prevented as text
        public String FragmentsPreventedMessage
        {
           get { return _fragsPreventedPercentage.ToString() + "%"; }
        }

        // avg IO throughput as text
        public String AvgIoThroughputMessage
        {
           get { return _avgIoThroughput.ToString() + "%"; }
        }
        
        // avg IO time as text
        public String AvgIoTimeMessage
        {
           get { return _avgIoTime.ToString() + "%"; }
        }
        
        // avg ios per sec improvement as text
        public String AvgIosPerSecMessage
        {
           get { return _avgIosPerSec.ToString() + "%"; }
        }
        
        // drive life span improvement as text
        public String DriveLifeSpanMessage
        {
           get { return _driveLifeSpan.ToString() + "%"; }
        }
        
        // ios saved as text
        public String IosSavedMessage
        {
            get 
            { 
                 return string.Format("{0:n0}", _iosSaved); 
            }
        }

        #endregion Display details

        #region Profile, menu and action option controls

        public bool IsProfileCompleted
        {
            get { return false; }
        }

        public bool IsShowHomeVisible
        {
            get
            {
                // show home option if benefit analysis is complete and non-trialware
                return (_state == BenefitAnalyzerState.Complete) && (!IsExpired);
            }
        }

        public bool IsStartVisible
        {
            get
            {
                // show start option if benefit analysis can be run
                return ((_state == BenefitAnalyzerState.Idle) ||
                        (_state == BenefitAnalyzerState.Paused) ||
                        (_state == BenefitAnalyzerState.CanceledBenefitAnalysis));
            }
        }

        public bool IsCancelVisible
        {
            get { return (_state == BenefitAnalyzerState.InProgress); }
        }

        // last run string
        public String LastRun
        {
           get 
           { 
               return _analysisTimeSpan == null ? string.Empty : _analysisTimeSpan[0].AnalysisPhaseString;
            }
        }
		
		#endregion Profile, menu and action option controls

        #region State booleans

        public bool IsInCanceledState
        {
            get { return (_state == BenefitAnalyzerState.CanceledBenefitAnalysis); }
        }

        public bool IsInPausedState
        {
            get { return (_state == BenefitAnalyzerState.Paused); }
        }

        public bool IsInProgress
        {
            get { return ((_state == BenefitAnalyzerState.InProgress)); }
        }

        public bool IsSkipButtonVisible
        {
            get 
            {
				return ((_state == BenefitAnalyzerState.Paused)  || (_firstTime)); 
			}
        }

        public bool IsInCanceledOrPausedState
        {
            get { return ((_state == BenefitAnalyzerState.CanceledBenefitAnalysis) || (_state == BenefitAnalyzerState.Paused)); }
        }

        public bool ShouldShowTrialwareBannerOnStart
        {
            get { return IsTrialware; }
        }

        // indicates if the benefit analyzer has not been started 
        public bool HasNotBeenStarted
        {
            get { return (_state == BenefitAnalyzerState.Idle); }
        }
        
        // indicates if the benefit analyzer is in idle state on startup   
        public bool IsInIdleState
        {
            get { return (((_state == BenefitAnalyzerState.Idle) || (_state == BenefitAnalyzerState.CanceledBenefitAnalysis) || (_state == BenefitAnalyzerState.Paused)) && (!IsExpired));}
        }

        // indicates if the benefit analyzer is in idle state on startup but expired with no report   
        public bool IsExpiredWithNoReport
        {
            get { return (((_state == BenefitAnalyzerState.Idle) || (_state == BenefitAnalyzerState.CanceledBenefitAnalysis) || (_state == BenefitAnalyzerState.Paused)) && (IsExpired)); }
        }


        // indicates if the benefit analyzer is in progress
        public bool IsAnalysisInProgress
        {
            get { return (_state == BenefitAnalyzerState.InProgress); }
        }

        // indicates if the benefit analyzer is complete
        public bool IsAnalysisComplete
        {
            get { return (_state == BenefitAnalyzerState.Complete); }
        }
        
        // gets the icon for the cancel screen, an alert or an image
        public String CanceledIcon
        {
            get 
            { 
                // alert?
                if(HasErrorOccurred)
                {
                   return "/Images/Icons/Trialware/Expired.png";
                }
                
                // info image
                return "/Images/Icons/SystemOverview/Information_icon.png";
             }
        }
        
        public override String HelpTopic
        {
            get { return "Benefit_Analysis_Report.htm"; }
        }
        
        // handle canceled/paused based on the what is passed in
        public String CanceledOrPausedMessage
        {       
           get
           {
              // is cancel analysis requested
              if (_state == BenefitAnalyzerState.CanceledBenefitAnalysis)
              {
                  // is the call due to an alert?
                  if (HasErrorOccurred)
                  {
                      return ErrorMessage + "\n\n" + this.StartBenefitAnalysisDescription2Message;
                  }
                  else
                  {
                      // show the canceled description
                      return Resources.BenefitAnalyzer_CanceledDescription + "\n\n" + this.StartBenefitAnalysisDescription2Message;
                  }
              }
              else
              {
                  if (_productData.IsTrialware)
                  {
                      // show paused
                      return Resources.BenefitAnalyzer_PausedDescription + " " + Resources.BenefitAnalyzer_Nagging + "\n\n" + this.StartBenefitAnalysisDescription2Message;
                  }
                  else
                  {
                      return Resources.BenefitAnalyzer_PausedDescription + "\n\n" + this.StartBenefitAnalysisDescription2Message;
                  }
              }
           }
        }
        
        #endregion State booleans
        
        #region Activation and Refresh
        /// <summary>
        /// Allows for execution of custom logic that needs to be performed any time the screen is accessed.
        /// </summary>
        public override void Activate()
        {
            Refresh();

        }
        
        public bool IsEmbedded { get; set;}

        /// <summary>
        /// Refreshes the data on the screen.
        /// </summary>
        public override void Refresh()
        {
            GetData();

            if (!IsActive)
            {
                return;
            }

            base.Refresh();
        }
        
        public void GetData()
        {
            _manager.RequestState();
        }
        
        #endregion Activation ad Refresh

        private UInt32 GetNumActiveDays()
		{
			return _productData.TotalTrialDays - _productData.TrialDaysLeft;
		}
		
		private Double GetNumExpiredDays()
		{
			return DateTime.Now.Subtract(_productData.TrialwareExpiredDate).TotalDays;
		}
		
		
		#region Trialware

	   public bool ShowExpired 
		{ 
           get { return IsExpired; }
		}
		
		public bool IsExpired
		{
			get { return _productData.IsExpired; }
		}

		public UInt32 TrialDaysLeft
		{
			get { return _productData.TrialDaysLeft; }
		}
		
		public String DaysUntilTrialwareExpiresMessageText
		{
			get
			{
			   // if expired
			   if(IsExpired)
			   {
                  return Resources.BenefitAnalyzer_CriticalTrialwareExpired;
			   }
			   else if(TrialDaysLeft != 1)
			   {
                  return String.Format(Resources.Trialware_Message_WillExpire, TrialDaysLeft);
			   }
			   else
			   {
                  return String.Format(Resources.Trialware_Message_WillExpireOneDay, TrialDaysLeft);
			   }
			}
		}
		
        #endregion Trialware

        /// <summary>
        /// Shows the System Monitoring actions on server and endpoint.
        /// </summary>
        public bool IsSystemMonitoringShown
        {
            get
            {
                return ProductInfoHelper.IsVlocityServer || ProductInfoHelper.IsVlocityEndpoint;
            }
        }
        
        /// <summary>
        /// Shows help.
        /// </summary>
        public void ShowHelp()
        {
            AppHelper.ShowHelp("Welcome.htm");
        }
		
		// timespan collection
		public ObservableCollection<BenefitAnalyzerTimeSpanViewModel> AnalysisTimeSpan
		{
      	   get { return _analysisTimeSpan; }
		}
		
		// IosToDrive
		 public BeforeAndAfterDetailsViewModel IosToDriveBeforeAndAfterDetails
		 {
          	get { return _IosToDriveBeforeAndAfter; }
		 }
		 
		 // IoResponseTime
		 public BeforeAndAfterDetailsViewModel IoResponseTimeBeforeAndAfterDetails
		 {
          	get { return _IoResponseTimeBeforeAndAfter; }
		 }
		 
		 // IopsPerSecond
		 public BeforeAndAfterDetailsViewModel IosPerSecondBeforeAndAfterDetails
		 {
          	get { return _IosPerSecondBeforeAndAfter; }
		 }

		 // KbPerIo
		 public BeforeAndAfterDetailsViewModel KbPerIoBeforeAndAfterDetails
		 {
          	get { return _KbPerIoBeforeAndAfter; }
		 }		 
		 
		// TotalThroughput
		 public BeforeAndAfterDetailsViewModel TotalThroughputBeforeAndAfterDetails
		 {
          	get { return _TotalThroughputBeforeAndAfter; }
		 }

		 // before and after details title
		 public String BeforeAndAfterTitle
		 {
          	get { return Resources.BenefitAnalyzer_BeforeAndAfterDetails + " - " + Shell.HostName; }
		 }
		 
		 // go home enabled
		 public bool IsGoHomeEnabled
		 {
          	get { return (_state == BenefitAnalyzerState.Complete); }
		 }
		 
		 // time to benefit message
		 public String TimeToCompleteMessage
		 {
            get
            {
                // get hours
                Int32 hours = (Int32)_minutesRemaining.TotalHours;
                
                // get minutes
                Int32 minutes = _minutesRemaining.Minutes;
                
                // return message
				return string.Format(Resources.BenefitAnalyzer_ProgressMessage, hours, minutes);
            }
		 }
		 
		 // report name
		 public override String ReportName
		 {
		   get { return "BenefitAnalyzerReport"; }
		 }
		 
		 // report save name
		 public override String ReportSaveName
		 {
		   get { return string.Format(Resources.Reports_BenefitAnalyzerReport_FileName, ProductInfoHelper.Product); }
		 }
		 
		public String AutoFragMitigationModeMessageInReport 
		{ 
		    get 
		    {
		        String mitigation = string.Empty;
		        switch(FragmentationMitigationInReport)
		        {
	                case AutoDefragSettingsViewModel.FragmentationMitigationMethod.Prevent:
	                   mitigation = Resources.BenefitAnalyzer_OnlyPreventFragmentation;
	                   break;
	                
	                case AutoDefragSettingsViewModel.FragmentationMitigationMethod.PreventAndEliminate:
	                   mitigation = Resources.BenefitAnalyzer_PreventAndEliminateOnlyCritical;
	                   break;

	                case AutoDefragSettingsViewModel.FragmentationMitigationMethod.Extensive:
	                   mitigation = Resources.BenefitAnalyzer_PreventAndEliminateExtensively;
	                   break;

	                case AutoDefragSettingsViewModel.FragmentationMitigationMethod.DependentOnStorageType:
	                   mitigation = Resources.VlocitySettingsView_FragmentationMitigatioDependentOnStorageType;
	                   break;
		        }
		        
		        return mitigation;
		    }
		}
       
       // gets the label for the first option
       public String DefragOption1Label   
       { 
           get { return _defragSettings.AutoDefragOption1Label; } 
       }
       
       // gets the label for the second option
       public String DefragOption2Label   
       { 
           get { return _defragSettings.AutoDefragOption2Label; } 
       }
       
       // gets the label for the third option
       public String DefragOption3Label   
       { 
           get { return _defragSettings.AutoDefragOption3Label; } 
       }

       // gets the label for the fourth option
       public String DefragOption4Label   
       { 
           get { return _defragSettings.AutoDefragOption4Label; } 
       }

       // is the 4th option visible
       public bool IsFourthDefragOptionVisible   
       { 
           get { return _defragSettings.IsFourthOptionVisible; } 
       }		 
		 
		 // report parameters
		 public override List<ReportParameter> ReportParameters 
		 { 
		   get 
		   { 
              // to return
              List<ReportParameter> reportParameters = new List<ReportParameter>();

              // set the parameters
              reportParameters.AddParameter("ReportTitle", Title + Subtitle);
              reportParameters.AddParameter("Product", ProductInfoHelper.Product);
              reportParameters.AddParameter("BeforeAndAfterHeader", BeforeAndAfterTitle);

              // header and individual seciton data for before and after
              reportParameters.AddParameter("IosToDriveHeader", IosToDriveBeforeAndAfterDetails.ItemName);
              reportParameters.AddParameter("IosToDriveBeforeHeader", IosToDriveBeforeAndAfterDetails.BeforeLabel);
              reportParameters.AddParameter("IosToDriveAfterHeader", IosToDriveBeforeAndAfterDetails.AfterLabel);
              reportParameters.AddParameter("IosToDriveImprovementHeader", IosToDriveBeforeAndAfterDetails.ImprovedPercentLabel);

              reportParameters.AddParameter("IosToDriveBefore", IosToDriveBeforeAndAfterDetails.Before);
              reportParameters.AddParameter("IosToDriveAfter", IosToDriveBeforeAndAfterDetails.After);
              reportParameters.AddParameter("IosToDriveImprovement", IosToDriveBeforeAndAfterDetails.Improved);

              reportParameters.AddParameter("IoResponseTimeHeader", IoResponseTimeBeforeAndAfterDetails.ItemName);
              reportParameters.AddParameter("IoResponseTimeBeforeHeader", IoResponseTimeBeforeAndAfterDetails.BeforeLabel);
              reportParameters.AddParameter("IoResponseTimeAfterHeader", IoResponseTimeBeforeAndAfterDetails.AfterLabel);
              reportParameters.AddParameter("IoResponseTimeImprovementHeader", IoResponseTimeBeforeAndAfterDetails.ImprovedPercentLabel);

              reportParameters.AddParameter("IoResponseTimeBefore", IoResponseTimeBeforeAndAfterDetails.Before);
              reportParameters.AddParameter("IoResponseTimeAfter", IoResponseTimeBeforeAndAfterDetails.After);
              reportParameters.AddParameter("IoResponseTimeImprovement", IoResponseTimeBeforeAndAfterDetails.Improved);

              reportParameters.AddParameter("IopsHeader", IosPerSecondBeforeAndAfterDetails.ItemName);
              reportParameters.AddParameter("IopsBeforeHeader", IosPerSecondBeforeAndAfterDetails.BeforeLabel);
              reportParameters.AddParameter("IopsAfterHeader", IosPerSecondBeforeAndAfterDetails.AfterLabel);
              reportParameters.AddParameter("IopsImprovementHeader", IosPerSecondBeforeAndAfterDetails.ImprovedPercentLabel);

              reportParameters.AddParameter("IopsTimeBefore", IosPerSecondBeforeAndAfterDetails.Before);
              reportParameters.AddParameter("IopsTimeAfter", IosPerSecondBeforeAndAfterDetails.After);
              reportParameters.AddParameter("IopsTimeImprovement", IosPerSecondBeforeAndAfterDetails.Improved);

              reportParameters.AddParameter("ThoughputHeader", Resources.BenefitAnalyzer_Throughput);
              reportParameters.AddParameter("BeforeHeader", Resources.BenefitAnalyzer_BeforeHeader);
              reportParameters.AddParameter("WorkloadHeader", Resources.BenefitAnalyzer_WorkloadHeader);
              reportParameters.AddParameter("WorkloadBefore", TotalThroughputBeforeAndAfterDetails.Before);
              reportParameters.AddParameter("IosPerGigHeader", Resources.BenefitAnalyzer_IosPerGig);

              reportParameters.AddParameter("IosPerGigBefore", _IosPerGigBeforeAndAfter.Before);
              reportParameters.AddParameter("AfterHeader", Resources.BenefitAnalyzer_AfterHeader); 
              reportParameters.AddParameter("WorkloadAfter", TotalThroughputBeforeAndAfterDetails.After);
              reportParameters.AddParameter("IosPerGigAfter", _IosPerGigBeforeAndAfter.After);
              reportParameters.AddParameter("ThroughputImprovementHeader", Resources.BenefitAnalyzer_AvgIosPerGigImprovement);
                             
              reportParameters.AddParameter("KbPerIoHeader", Resources.BenefitAnalyzer_KbPerIo);
              reportParameters.AddParameter("KbPerIoBeforeHeader", _KbPerIoBeforeAndAfter.BeforeLabel);
              reportParameters.AddParameter("KbPerIoBefore", _KbPerIoBeforeAndAfter.Before);
              reportParameters.AddParameter("KbPerIoAfterHeader", _KbPerIoBeforeAndAfter.AfterLabel);
              reportParameters.AddParameter("KbPerIoAfter", _KbPerIoBeforeAndAfter.After);
              reportParameters.AddParameter("KbPerIoImprovementHeader", KbPerIoBeforeAndAfterDetails.ImprovedPercentLabel);       
              reportParameters.AddParameter("KbPerIoImprovement", KbPerIoBeforeAndAfterDetails.Improved);

              reportParameters.AddParameter("VlocityBenefitsHeader", Resources.BenefitAnalyzer_VlocityBenefitsProvided);
              reportParameters.AddParameter("IosCachedHeader", Resources.BenefitAnalyzer_IosCached);
              reportParameters.AddParameter("FragmentsPreventedHeader", Resources.BenefitAnalyzer_FragsPrevented);
              reportParameters.AddParameter("IosCached", CachingImprovementMessage);
              reportParameters.AddParameter("FragmentsPrevented", FragmentsPreventedMessage );
              
              reportParameters.AddParameter("DriveLifespanImprovementHeader", Resources.BenefitAnalyzer_DriveLifeSpanTitle);
              reportParameters.AddParameter("DriveLifespanLabel", Resources.BenefitAnalyzer_DriveLifeSpan);
              reportParameters.AddParameter("ImprovedDriveLifespan", DriveLifeSpanMessage);
              
              reportParameters.AddParameter("SettingsHeader", Resources.BenefitAnalyzer_SettingsUtilized);
              reportParameters.AddParameter("IntelliMemoryEnabledHeader", Resources.BenefitAnalyzer_EnableIntelliMemory + ":");
              reportParameters.AddParameter("IntelliMemoryEnabledValue", IsImprovedCachingEnabledInReport == true ? Resources.Common_Enabled : Resources.Common_Disabled);              
              reportParameters.AddParameter("FragMitEnabledHeader", Resources.BenefitAnalyzer_EnableAutoFragmentationMitigation + ":");
              reportParameters.AddParameter("FragMitEnabledValue", IsAutoDefragmentationEnabledInReport == true ? Resources.Common_Enabled : Resources.Common_Disabled);
              reportParameters.AddParameter("FragMitModeHeader", Resources.BenefitAnalyzer_AutoFragMitigationMode + ":");
              reportParameters.AddParameter("FragMitMode", AutoFragMitigationModeMessageInReport);
              
              reportParameters.AddParameter("BenAnalysisTimespanHeader", Resources.BenefitAnalyzer_TimeSpan);
              reportParameters.AddParameter("AnalysisPhaseHeader", Resources.BenefitAnalyzer_AnalysisPhase);
              reportParameters.AddParameter("ImprovementPhaseHeader", Resources.BenefitAnalyzer_ImprovementPhase);
              reportParameters.AddParameter("PostAnalysisPhaseHeader", Resources.BenefitAnalyzer_PostAnalysis);            
              reportParameters.AddParameter("AnalysisPhaseDate", _analysisTimeSpan[0].AnalysisPhaseString);
              reportParameters.AddParameter("ImprovementPhaseDate", _analysisTimeSpan[0].ImprovementPhaseString);
              reportParameters.AddParameter("PostAnalysisPhaseDate", _analysisTimeSpan[0].PostAnalysisString);
              
              // return data
              return reportParameters; 
            } 
         } 
	
	
	
	     // report data source
	     public override List<ReportDataSource> ReportDataSources 
	     {   
	         get 
	         { 
                 // return the sources
                 return new List<ReportDataSource>();
             }
         }
		
		
		
		
        /// <summary>
        /// CanClose determines if whether it is okay to close this view model or not.
        /// </summary>
        public override bool CanClose()
        {
            _scheduleManager.SaveSchedule();
            return true;
        }
        
		#region In Progress Timer
		
        // benefit analyzer timer support
        private class InProgressTimer 
        {
            // 30 seconds
            private const int TIMER_PERIOD = 30 * 1000;    
            private System.Threading.Timer _timer;          
            private BenefitAnalyzerManager _manager;      
            private Boolean _isRunning;
     
            public InProgressTimer(BenefitAnalyzerManager manager)
            {
                // save manager and create timer but don't start it
                _manager = manager;     
                _timer = new System.Threading.Timer(this.Tick, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);     
                _isRunning = false; 
            }
            
            // start the timer
            public void Start()
            {
                _timer.Change(0, TIMER_PERIOD);
                _isRunning = true;
            }
            
            // stop the timer
            public void Stop()
            {
                _timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                _isRunning = false;
            }
            
            // returns the running state of the timer
            public Boolean IsRunning()
            {
                return _isRunning;
            }
            
            // on tick
            void Tick(object state)
            {
                _manager.RequestState();
            }
        }

        #endregion In Progress Timer
    }
}

/*
 * Presents the automatic fragmentation-mitigation settings as one shared view model obtained
 * through GetInstance. The on/off switch and the chosen mitigation method live in ScheduleManager
 * and are read on every get. Each setter writes through and then calls NotifyAllPropertiesChange
 * so that all the derived booleans refresh together. Four boolean properties act as a radio group
 * over FragmentationMitigationMethod, and the label properties read fixed resource strings by
 * index.
 */
namespace Zalvodor.ViewModels
{
    using System.Windows;

    using Zalvodor.Framework;
    using Zalvodor.Contracts;
    using Zalvodor.Utils;

    using DkUserCtrl;

    public class AutoDefragSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// These values are stored in ScheduleManager as integers through casts, so renumbering
        /// them changes what is saved and read back; a stored value outside 1 to 4 makes all four
        /// Is... properties false.
        /// </summary>
        public enum FragmentationMitigationMethod
        {
            Prevent = 1,
            PreventAndEliminate = 2,
            Extensive = 3,
            DependentOnStorageType = 4
        };

        private readonly ScheduleManager _scheduleManager;
        private readonly SettingsManager _settings;
       
        private FragmentationMitigationMethod _recommendedOption;
        private static AutoDefragSettingsViewModel _instance;

        /// <summary>
        /// Indexes 0 to 3 back AutoDefragOption1Label through AutoDefragOption4Label.
        /// GetOptionDescription does no range check, so any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
        private readonly string[] aryOptionLabel =
        {
            Properties.Resources.VlocitySettingsView_OnlyPreventFragmentation,
            Properties.Resources.VlocitySettingsView_FragmentationMitigationPrevent,
            Properties.Resources.VlocitySettingsView_FragmentationMitigationPreventAndEliminateExtensively,
            Properties.Resources.VlocitySettingsView_FragmentationMitigatioDependentOnStorageType
        };

        private string GetOptionDescription(int n)
        {
            return aryOptionLabel[n];
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards;
        /// because the constructor is private, this is the only way to get one.
        /// </summary>
        public static AutoDefragSettingsViewModel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AutoDefragSettingsViewModel();
            }
            return _instance;
        }

        private AutoDefragSettingsViewModel()
        {
            _scheduleManager = ScheduleManager.GetInstance();
            _settings = (SettingsManager)Container.Get<ISettingsManager>();
            // When IsVlocityServer, IsVlocityEndpoint or IsZalvodor is true, the recommended
            // method is DependentOnStorageType; every other product gets PreventAndEliminate.
            _recommendedOption = (ProductInfoHelper.IsVlocityServer || 
                                  ProductInfoHelper.IsVlocityEndpoint || 
                                  ProductInfoHelper.IsZalvodor) ? FragmentationMitigationMethod.DependentOnStorageType
                                                                 : FragmentationMitigationMethod.PreventAndEliminate;
        }

        public bool IsAutoDefragmentationTurnedOn
        {
            get
            {
                return _scheduleManager.IsFragMitigationEnabled();
            }

            set
            {
                _scheduleManager.SetFragMitigationEnabled(value);
                NotifyAllPropertiesChange();
            }
        }

        /// <summary>
        /// True only while mitigation is on and FragEliminationIsGP is false; for example,
        /// mitigation switched on with FragEliminationIsGP set still gives false.
        /// </summary>
        public bool IsAutoDefragEnabled
        {
            get
            {
                return (IsAutoDefragmentationTurnedOn && !_settings.Configuration.FragEliminationIsGP);
            }
        }

        public FragmentationMitigationMethod FragmentationMitigation
        {
            get
            {
                return (FragmentationMitigationMethod)_scheduleManager.GetFragMitigation();
            }

            set
            {
                _scheduleManager.SetFragMitigation((int)value);
                NotifyAllPropertiesChange();
            }
        }

        public bool IsFragmentationPreventedAndEliminated
        {
            get 
            { 
                return FragmentationMitigation == FragmentationMitigationMethod.PreventAndEliminate; 
            }

            // Only a true value does anything, as with a radio button: setting false leaves the
            // stored method unchanged, and the setter of the newly checked option makes the
            // switch.
            set
            {
                if (value)
                {
                    FragmentationMitigation = FragmentationMitigationMethod.PreventAndEliminate;
                }
            }
        }

        public bool IsFragmentationMitigationPrevented
        {
            get 
            { 
                return FragmentationMitigation == FragmentationMitigationMethod.Prevent; 
            }

            set
            {
                if (value)
                {
                    FragmentationMitigation = FragmentationMitigationMethod.Prevent;
                }
            }
        }
        
        public bool IsFragmentationMitigationExtensive
        {
            get
            {
                return FragmentationMitigation == FragmentationMitigationMethod.Extensive;
            }

            set
            {
                if (value)
                {
                    FragmentationMitigation = FragmentationMitigationMethod.Extensive;
                }
            }
        }

        public bool IsFragmentationMitigationDependentOnStorageType
        {
            get
            {
                return FragmentationMitigation == FragmentationMitigationMethod.DependentOnStorageType;
            }

            set
            {
                if (value)
                {
                    FragmentationMitigation = FragmentationMitigationMethod.DependentOnStorageType;
                }
            }
        }

        /// <summary>
        /// Uses the same product test as the recommended option in the constructor, so the fourth
        /// choice is shown exactly where DependentOnStorageType is the recommendation.
        /// </summary>
        public bool IsFourthOptionVisible
        {
            get
            {
                return (ProductInfoHelper.IsVlocityServer || ProductInfoHelper.IsVlocityEndpoint || ProductInfoHelper.IsZalvodor);
            }
        }

        public string AutoDefragOption1Label
        {
            get { return GetOptionDescription(0); }
        }

        public string AutoDefragOption2Label
        {
            get { return GetOptionDescription(1); }
        }

        public string AutoDefragOption3Label
        {
            get { return GetOptionDescription(2); }
        }

        public string AutoDefragOption4Label
        {
            get { return GetOptionDescription(3); }
        }
    }
}

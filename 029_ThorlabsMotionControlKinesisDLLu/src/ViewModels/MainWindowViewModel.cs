/*
 * Drives the main window: it lists every device type from DeviceTypeCollection sorted by name,
 * tracks the source and destination folders and the project type, and copies the files for the
 * selected devices. Changing the source folder re-verifies each device against it, marking
 * availability and then selecting all available devices. Item selections report back through
 * SelectionChanged, which keeps the tri-state IsAllItemChecked in step, and CanStart combines
 * folder validity with that state. StartCopy merges the file lists of the selected devices into
 * one set and passes it to DLLCopyUtility.CopyFiles.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Thorlabs.MotionControl.Kinesis.DLLutility.Model;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;
using MessageBox = System.Windows.MessageBox;

namespace Thorlabs.MotionControl.Kinesis.DLLutility.ViewModels
{
    public class MainWindowViewModel : ObservableObject, IDeviceTypeOwner
    {
        #region Fields
        private DLLCopyUtility _dllCopier;
        /// <summary>
        /// Starts at the folder of the running assembly.
        /// </summary>
        private string _sourcePath = App.ApplicationPath;
        private string _destinationPath;
        private bool? _isAllItemChecked;
        private DeviceTypeCollection _collection = new DeviceTypeCollection();
        private ObservableCollection<DeviceTypeViewModel> _devices;
        /// <summary>
        /// Set by the view; Initialize and both browse commands call it, so it must be assigned
        /// before they run.
        /// </summary>
        public IFolderBrowserFactory FolderBrowserFactory;
        private ICommand _getBrowseSourceRelayCommand;
        private ICommand _getBrowseDestinationRelayCommand;
        private ICommand _getCopyRelayCommand;
        private ICommand _getCloseRelayCommand;
        DLLCopyUtility.ProjectTypes _projectType;
        #endregion

        public IClosable Owner { get; set; }

        #region Commands
        /// <summary>
        /// Each command is created on first access and the same instance is returned afterwards.
        /// </summary>
        public ICommand ClickBrowseSourceCommand
        {
            get { return _getBrowseSourceRelayCommand ?? (_getBrowseSourceRelayCommand = new RelayCommand(BrowseSource)); }
        }

        public ICommand ClickBrowseDestinationCommand
        {
            get { return _getBrowseDestinationRelayCommand ?? (_getBrowseDestinationRelayCommand = new RelayCommand(BrowseDestination)); }
        }

        public ICommand ClickCopyCommand
        {
            get { return _getCopyRelayCommand ?? (_getCopyRelayCommand = new RelayCommand(StartCopy)); }
        }

        public ICommand ClickCloseCommand
        {
            get { return _getCloseRelayCommand ?? (_getCloseRelayCommand = new RelayCommand(Close)); }
        }

        #endregion

        #region Constructor
        public MainWindowViewModel()
        {
            // MatLab and Python are left out of the selectable project types; each remaining value
            // maps to its string attribute for display.
            ProjectTypes = EnumAttribute.EnumValues<DLLCopyUtility.ProjectTypes>()
                .Where(item => item != DLLCopyUtility.ProjectTypes.MatLab && item != DLLCopyUtility.ProjectTypes.Python)
                .ToDictionary(item => item, item => EnumAttribute.GetStringValue(item));
            // Devices is still null here; LabView leaves CopyAll false, so SelectAll, which walks
            // Devices, is not reached.
            ProjectType = DLLCopyUtility.ProjectTypes.LabView;
            var items = _collection.Devices.OrderBy(item => item.DisplayName).Select(item => new DeviceTypeViewModel(this, item));

            Devices = new ObservableCollection<DeviceTypeViewModel>(items);
            _dllCopier = new DLLCopyUtility();
        }

        public ObservableCollection<DeviceTypeViewModel> Devices {
            get => _devices;
            set
            {
                _devices = value;
                RaisePropertyChanged(() => Devices);
            }
        }
        #endregion

        #region Properties
        public string SourcePath
        {
            get => _sourcePath;
            set
            {
                // Compared before assigning, so devices are re-verified only when the path really
                // changes.
                var newPath = _sourcePath != value;
                _sourcePath = value;
                RaisePropertyChanged(() => SourcePath);
                RaisePropertyChanged(() => ValidSource);
                RaisePropertyChanged(() => CanStart);
                if (newPath) VerifyDevices();
            }
        }

        public string DestinationPath
        {
            get => _destinationPath;
            set
            {
                _destinationPath = value;
                RaisePropertyChanged(() => DestinationPath);
                RaisePropertyChanged(() => ValidDestination);
                RaisePropertyChanged(() => CanStart);
            }
        }

        /// <summary>
        /// Requires two existing, distinct folders and a non-empty list; then true (all selected)
        /// or null (some selected) allows a start and false (none selected) blocks it. Example: two
        /// of three devices selected gives null, so CanStart is true.
        /// </summary>
        public bool CanStart
        {
            get
            {
                if (ValidDestination && ValidSource && Devices.Count > 0)
                    return IsAllItemChecked ?? true;
                else
                    return false;
            }
        }
        
        /// <summary>
        /// Equal source and destination paths make both ValidSource and ValidDestination false.
        /// </summary>
        public bool ValidSource { get { return Directory.Exists(_sourcePath) && _sourcePath != _destinationPath; } }

        public bool ValidDestination { get { return Directory.Exists(_destinationPath) && _sourcePath != _destinationPath; } }

        public bool HasSelectedElements
        {
            get { return _devices.Any(item => item.Selected); }
        }

        public bool HasElements { get { return _devices.Any(item => item.IsAvailable); } }

        /// <summary>
        /// The setter ignores the incoming value and toggles: when currently true it deselects all,
        /// when false or null it selects all available devices.
        /// </summary>
        public bool? IsAllItemChecked
        {
            get => _isAllItemChecked;
            set
            {
                if (_isAllItemChecked != null && _isAllItemChecked.Value)
                    SelectAll(false);
                else
                    SelectAll(true);
            }
        }

        void SetIsAllSelected(bool? state)
        {
            _isAllItemChecked = state;
            RaisePropertyChanged(() => IsAllItemChecked);
        }

        /// <summary>
        /// Selecting picks only available devices, yet the select-all state is still set to true.
        /// </summary>
        void SelectAll(bool state)
        {
            foreach (var device in Devices)
            {
                device.SetSelected(state ? device.IsAvailable : false);
            }
            SetIsAllSelected(state);
        }

        public Dictionary<DLLCopyUtility.ProjectTypes, string> ProjectTypes { get; }
                
        /// <summary>
        /// For LabViewUI and WinForms, CopyAll forces every available device to be selected.
        /// </summary>
        public DLLCopyUtility.ProjectTypes ProjectType {
            get => _projectType;
            set
            {
                _projectType = value;
                RaisePropertyChanged(() => ProjectType);
                RaisePropertyChanged(() => CopyAll);
                if (CopyAll) SelectAll(true);
                RaisePropertyChanged(() => CanStart);
            }
        }
        public bool CopyAll
        {
           get { return ( _projectType == DLLCopyUtility.ProjectTypes.LabViewUI || _projectType == DLLCopyUtility.ProjectTypes.WinForms); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// If the default folder is missing the user is asked for one; the SourcePath setter then
        /// verifies when the path changed, and VerifyDevices here runs again regardless.
        /// </summary>
        public void Initialize()
        {
            if (!Directory.Exists(SourcePath))
            {
                SourcePath = FolderBrowserFactory.GetFolder(SourcePath, "Select location of Kinesis dlls", false);
            }
            RaisePropertyChanged(() => ValidSource);
            VerifyDevices();
        }

        /// <summary>
        /// Any selected and all selected gives true, some selected gives null, none selected gives
        /// false.
        /// </summary>
        public void SelectionChanged()
        {
            if (Devices.Any(item => item.Selected))
            {
                if(Devices.All(item => item.Selected))
                {
                    SetIsAllSelected(true);
                }
                else
                {
                    SetIsAllSelected(null);
                }
            }
            else
            {
                SetIsAllSelected(false);
            }
            RaisePropertyChanged(() => CanStart);
        }

        private void BrowseDestination()
        {
            DestinationPath = FolderBrowserFactory.GetFolder(DestinationPath, "Select location of development project", false);
        }

        private void BrowseSource()
        {
            // The setter verifies only on a changed path; the explicit call verifies again even
            // when the same folder is chosen.
            SourcePath = FolderBrowserFactory.GetFolder(SourcePath, "Select location of Kinesis dlls", false);
            VerifyDevices();
        }

        /// <summary>
        /// Ends with SelectAll(true), so each verification reselects every available device and
        /// discards earlier manual choices.
        /// </summary>
        private void VerifyDevices()
        {
            foreach(var device in Devices)
            {
                device.VerifyDevice(SourcePath);
            }
            RaisePropertyChanged(() => HasElements);
            RaisePropertyChanged(() => CanStart);
            SelectAll(true);
        }

        private void StartCopy()
        {
            // One set shared by all selected devices, so a file needed by several devices is
            // copied once.
            var filesToTransfer = new HashSet<string>();
            foreach(var item in Devices.Where(item => item.Selected).Select(item => item.Device).ToList())
            {
                item.BuildFileList(_projectType, filesToTransfer);
            }

            var result = _dllCopier.CopyFiles(SourcePath, DestinationPath, filesToTransfer);
            // A null or empty result from CopyFiles shows no message.
            if (!string.IsNullOrEmpty(result))
            {
                MessageBox.Show(result, "DLL Copy Result");
            }
        }

        private void Close()
        {
            if (Owner != null)
            {
                Owner.Close();
            }
        }

        #endregion
    }
}

/*
 * Wraps one DeviceType as an item in the device list, tracking whether it is selected and whether
 * its DLL exists in the source folder. Setting Selected notifies the owner so it can update its
 * select-all state, while SetSelected changes the flag without that callback.
 */
using System.Linq.Expressions;
using Thorlabs.MotionControl.Kinesis.DLLutility.Model;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.DLLutility.ViewModels
{
    /// <summary>
    /// Defines a DeviceType item in our view model world
    /// </summary>
    public class DeviceTypeViewModel : ObservableObject
    {
        #region Fields
        private bool _selected;
        readonly IDeviceTypeOwner _owner;
        private bool _isAvailable;
        #endregion

        #region Constructors        
        /// <summary>
        /// The owner may be null; selection changes are then not reported.
        /// </summary>
        public DeviceTypeViewModel(IDeviceTypeOwner owner, DeviceType deviceType)
        {
            _owner = owner;
            Device = deviceType;
            DeviceName = deviceType.DisplayName;
        }
        
        #endregion

        #region Properties for ViewModels

        public DeviceType Device { get; private set; }
        public string DeviceName { get; private set; }

        public bool Selected
        {
            get => _selected;
            set
            {
                SetSelected(value);
                if (_owner != null) _owner.SelectionChanged();
            }
        }

        /// <summary>
        /// Used by the owner for bulk changes, so it does not call back into SelectionChanged once
        /// per item.
        /// </summary>
        public void SetSelected(bool state)
        {
            _selected = state;
            RaisePropertyChanged(() => Selected);
        }

        public bool IsAvailable
        {
            get => _isAvailable;
            set
            {
                _isAvailable = value;
                RaisePropertyChanged(() => IsAvailable);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Looks for the device's native DLL in sourcePath; an unavailable device is deselected
        /// through Selected, which also notifies the owner.
        /// </summary>
        public bool VerifyDevice(string sourcePath)
        {
            IsAvailable = DLLCopyUtility.VerifyDevice(sourcePath, Device.DeviceDLL + ".dll");
            if (!IsAvailable) Selected = false;
            return IsAvailable;
        }
        #endregion

    }
}

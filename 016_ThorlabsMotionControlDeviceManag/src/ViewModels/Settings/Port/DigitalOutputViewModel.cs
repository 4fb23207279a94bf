using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels.Settings.Port
{
    /// <summary>
    /// One digital output: the bit it owns in the software state word and whether it is set high.
    /// </summary>
    public class DigitalOutputViewModel : ObservableObject
    {
        private readonly IEditableSource _owner;
        private bool _isHigh;

        public DigitalOutputViewModel(IEditableSource owner, uint index)
        {
            _owner = owner;
            Index = index;
        }

        public uint Index { get; }

        public bool IsHigh
        {
            get { return _isHigh; }
            set
            {
                _isHigh = value;
                _owner?.MarkAsModified();
                RaisePropertyChanged(() => IsHigh);
            }
        }
    }
}

/*
 * Abstract base that holds the bindable state of a laser channel: an enable flag, two flags for
 * the kind of laser, and four output readings kept as text. Each setter stores its value and then
 * raises a property change so bound views refresh. Nothing here reads the device or converts
 * values; the properties are filled in through their public setters.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    using System.Windows;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

    public abstract class GenericLaserViewModel : GenericChannelViewModel
    {
        private bool _isEnabled;
        private bool _isLaserDiode;
        private bool _isLaserSource;
        /// <summary>
        /// The readings are strings, so callers format the numbers before assigning them and no
        /// parsing or unit handling happens here.
        /// </summary>
        private string _outputCurrent;
        private string _outputPower;
        private string _photoCurrent;
        private string _outputVoltage;

        /// <summary>
        /// Every laser channel passes the fixed bay address 80 and an empty channel name to the
        /// base, whatever device is given.
        /// </summary>
        protected GenericLaserViewModel(GenericDeviceBase device)
            : base(device, 80, "")
        {

        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; RaisePropertyChanged(() => IsEnabled); }
        }

        public bool IsLaserDiode
        {
            get { return _isLaserDiode; }
            set { _isLaserDiode = value; RaisePropertyChanged(() => IsLaserDiode); }
        }

        public bool IsLaserSource
        {
            get { return _isLaserSource; }
            set { _isLaserSource = value; RaisePropertyChanged(() => IsLaserSource); }
        }

        public string OutputCurrent
        {
            get { return _outputCurrent; }
            set { _outputCurrent = value; RaisePropertyChanged(() => OutputCurrent); }
        }

        public string OutputPower
        {
            get { return _outputPower; }
            set { _outputPower = value; RaisePropertyChanged(() => OutputPower); }
        }

        public string PhotoCurrent
        {
            get { return _photoCurrent; }
            set { _photoCurrent = value; RaisePropertyChanged(() => PhotoCurrent); }
        }

        public string OutputVoltage
        {
            get { return _outputVoltage; }
            set { _outputVoltage = value; RaisePropertyChanged(() => OutputVoltage); }
        }
    }
}

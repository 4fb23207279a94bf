/*
 * Backs the notch filter tuning dialog for a TCubeQuadModel. The constructor reads the device's
 * current notch parameters once and keeps them as the restore point. When the model returns null
 * after a device error, a new default parameter object is kept instead. The three commands are
 * created on first access and then cached. OK closes and keeps whatever was last sent, while
 * Cancel restores first and then cancels.
 */
using System.Windows.Input;
using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.TCube.QuadUI.Model;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    /// <summary>
    /// Dialog that tunes the quad's notch filter centre frequency live: each new frequency (10 to
    /// 10000 Hz) is sent to the device at once; Reset and Cancel send back the frequency the device
    /// had when the dialog opened.
    /// </summary>
    public class FilterTunerViewModel : BaseViewModel
    {
        private readonly TCubeQuadModel _device;
        private readonly QuadNotchFilterParameters _originalParameters;
        private int _notchFilterCenterFrequency;

        private ICommand _getOKRelayCommand;
        private ICommand _getCancelRelayCommand;
        private ICommand _getResetRelayCommand;

        public FilterTunerViewModel(TCubeQuadModel device)
        {
            _device = device;
            // GetNotchFilterparams returns null when it reports a device exception, which is why
            // the fallback is needed here.
            _originalParameters = _device.GetNotchFilterparams() ?? new QuadNotchFilterParameters();
            _notchFilterCenterFrequency = (int)_originalParameters.NotchFilterCenterFrequency;
        }

        public IDialogCloseFactory DialogCloseFactory { get; set; }

        public ICommand ClickOKCommand
        {
            get { return _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK)); }
        }

        public ICommand ClickCancelCommand
        {
            get { return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel)); }
        }

        public ICommand ClickResetCommand
        {
            get { return _getResetRelayCommand ?? (_getResetRelayCommand = new RelayCommand(Reset)); }
        }

        public int NotchFilterCenterFrequency
        {
            get { return _notchFilterCenterFrequency; }
            set
            {
                // Out-of-range input is dropped without notice: setting 5 keeps the old value,
                // sends nothing to the device and raises no change.
                if (value < 10 || value > 10000)
                {
                    return;
                }
                _notchFilterCenterFrequency = value;
                // Only the centre frequency is filled in the new parameter object; its other
                // fields keep their defaults.
                _device.SetNotchFilterparams(new QuadNotchFilterParameters { NotchFilterCenterFrequency = value });
                RaisePropertyChanged(() => NotchFilterCenterFrequency);
            }
        }

        private void OK()
        {
            DialogCloseFactory.CloseDialog();
        }

        private void Cancel()
        {
            Reset();
            DialogCloseFactory.CancelDialog();
        }

        private void Reset()
        {
            // The whole original parameter object is sent back. The field is then set directly,
            // bypassing the setter's range check, and the binding is refreshed.
            _device.SetNotchFilterparams(_originalParameters);
            _notchFilterCenterFrequency = (int)_originalParameters.NotchFilterCenterFrequency;
            RaisePropertyChanged(() => NotchFilterCenterFrequency);
        }
    }
}

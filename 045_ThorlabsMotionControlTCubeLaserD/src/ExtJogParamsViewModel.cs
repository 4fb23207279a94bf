/*
 * Keeps the jog step text shown for a laser diode. Initialize resets the mode to constant current
 * and reads the step from the device when connected; RefreshParameters takes both values from
 * outside. Both end in RefreshDisplay, which formats JogStepStr. RefreshParameters needs
 * Initialize to have set a non-null model first, since it reads IsConnected directly.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    /// <summary>
    /// The jog step in the active mode's unit: mW in constant power, mA in constant current.
    /// </summary>
    public class ExtJogParamsViewModel : ObservableObject
    {
        private TCubeLaserDiodeModel _laserDiode;
        private decimal _stepSize;
        private bool _constP;
        private string _jogStepStr;

        public void Initialize(TCubeLaserDiodeModel laserDiode, LaserDiodeConfiguration deviceConfiguration, DeviceSettingsFactory createSettingsFactory)
        {
            _constP = false;
            _laserDiode = laserDiode;
            if (_laserDiode != null && _laserDiode.IsConnected)
            {
                // When disconnected, the earlier step is kept, which is 0 on first use.
                _stepSize = _laserDiode.Device.GetJogStepSize();
            }
            RefreshDisplay();
        }

        /// <summary>
        /// The mode is kept even when disconnected; the step only while connected.
        /// </summary>
        public void RefreshParameters(bool constP, decimal stepSize)
        {
            _constP = constP;
            if (_laserDiode.IsConnected)
            {
                _stepSize = stepSize;
            }
            RefreshDisplay();
        }

        public void RefreshDisplay()
        {
            // For example, a step of 2.5 in constant power shows "2.5 mW".
            JogStepStr = _stepSize + " " + (_constP ? "mW" : "mA");
        }

        public string JogStepStr
        {
            get { return _jogStepStr; }
            set
            {
                _jogStepStr = value;
                // Change notification lets bound views pick up the new text.
                RaisePropertyChanged(() => JogStepStr);
            }
        }
    }
}

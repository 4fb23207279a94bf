/*
 * Settings page that shows a polarizer's velocity, home position and three paddle jog sizes as
 * bounded up-down editors. GetSettings builds one editor per value from the device settings'
 * Parameters, and PutSettings copies the editors' values back, so GetSettings must have filled the
 * editors before PutSettings runs. The upper bound for the home position is the maximum travel
 * passed to the constructor.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public class ParameterSettingsViewModel : PolarizerSettingsViewModel
    {
        private decimal _maxTravel;

        public ParameterSettingsViewModel(IEditableSource owner, decimal maxTravel)
            : base(owner)
        {
            _maxTravel = maxTravel;
        }

        #region Overrides of SettingsBaseViewModel<IPolarizerDeviceSettings>

        public override void GetSettings(IPolarizerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid is cleared first and set true only after the editors are rebuilt. A settings
            // object with null Parameters therefore leaves the page invalid and keeps its earlier
            // editors.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            ParameterSettings ps = deviceSettings.Parameters;
            
            if (ps != null)
            {
                // _updateOwner is held false only while the five editors are created, and it is
                // restored before ActiveSettings and IsValid are set.
                _updateOwner = false;
                // Ranges: velocity runs 10 to 100 percent in steps of 1, home position 0 to
                // _maxTravel degrees, and each jog size 0.2 to 90 degrees, the last two in steps
                // of 0.1.
                Velocity = new IntegerUpDownViewModel(_owner, ps.Velocity, 10, 100, 1, "%", "");
                HomePosition = new DecimalUpDownViewModel(_owner, ps.HomePosition, 0, _maxTravel, (decimal)0.1, UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.degree_sign).ToString(), "");
                JogJogSize1 = new DecimalUpDownViewModel(_owner, ps.JogSize1, (decimal)0.2, (decimal)90.0, (decimal)0.1, UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.degree_sign).ToString(), "");
                JogJogSize2 = new DecimalUpDownViewModel(_owner, ps.JogSize2, (decimal)0.2, (decimal)90.0, (decimal)0.1, UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.degree_sign).ToString(), "");
                JogJogSize3 = new DecimalUpDownViewModel(_owner, ps.JogSize3, (decimal)0.2, (decimal)90.0, (decimal)0.1, UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.degree_sign).ToString(), "");
                _updateOwner = true;
                ActiveSettings = ps.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        /// <summary>
        /// Put the settings to the device
        /// </summary>
        /// <param name="deviceSettings"></param>
        public override void PutSettings(IPolarizerDeviceSettings deviceSettings)
        {
            // If Parameters is null nothing is written, and the settings object keeps its old
            // values.
            ParameterSettings ps = deviceSettings.Parameters;

            if (ps != null)
            {
                // Within the 10 to 100 range the velocity editor allows, the cast to ushort keeps
                // the value exact.
                ps.Velocity = (ushort)Velocity.Value;
               ps.HomePosition = HomePosition.Value;
               ps.JogSize1 = JogJogSize1.Value;
               ps.JogSize2 = JogJogSize2.Value;
               ps.JogSize3 = JogJogSize3.Value;
            }
        }
        #endregion

        private IntegerUpDownViewModel _velocity;
        public IntegerUpDownViewModel Velocity
        {
            get { return _velocity; }
            set
            {
                _velocity = value;
                RaisePropertyChanged(() => Velocity);
            }
        }

        private DecimalUpDownViewModel _homePosition;
        public DecimalUpDownViewModel HomePosition
        {
            get { return _homePosition; }
            set
            {
                _homePosition = value;
                RaisePropertyChanged(() => HomePosition);
            }
        }

        private DecimalUpDownViewModel _jogJogSize1;
        public DecimalUpDownViewModel JogJogSize1
        {
            get { return _jogJogSize1; }
            set
            {
                _jogJogSize1 = value;
                RaisePropertyChanged(() => JogJogSize1);
            }
        }

        private DecimalUpDownViewModel _jogJogSize2;
        public DecimalUpDownViewModel JogJogSize2
        {
            get { return _jogJogSize2; }
            set
            {
                _jogJogSize2 = value;
                RaisePropertyChanged(() => JogJogSize2);
            }
        }

        private DecimalUpDownViewModel _jogJogSize3;
        public DecimalUpDownViewModel JogJogSize3
        {
            get { return _jogJogSize3; }
            set
            {
                _jogJogSize3 = value;
                RaisePropertyChanged(() => JogJogSize3);
            }
        }
    }
}

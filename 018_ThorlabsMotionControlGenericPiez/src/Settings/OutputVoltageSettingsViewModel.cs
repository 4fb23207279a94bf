/*
 * Edits the maximum output voltage in a piezo device's voltage range settings. GetSettings reads
 * OutputVoltageRange into two places: MaxVoltage, a decimal alongside the list MaxVoltages of 75,
 * 100 and 150, and an integer up-down model. PutSettings writes back only one of the two, chosen
 * by the fixedRange flag given to the constructor. ShowMaxVoltage is a display flag and plays no
 * part in loading or saving.
 */
namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
    using Thorlabs.MotionControl.Tools.WPF;

    using Expression = System.Linq.Expressions.Expression;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    public class OutputVoltageSettingsViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        private decimal _maxVoltage;
        private bool _showMaxVoltage;
        /// <summary>
        /// Set once in the constructor; true makes PutSettings write MaxVoltage, and false makes it
        /// write the up-down model's value.
        /// </summary>
        private bool _fixedRange;
        private List<decimal> _maxVoltages = new List<decimal>
        {
            75.0M,
            100.0M,
            150.0M
        };
        private IntegerUpDownViewModel _maxVoltageViewModel;

        public OutputVoltageSettingsViewModel(IEditableSource owner, bool showMaxVoltage, bool fixedRange = true) : base(owner, false)
        {
            ShowMaxVoltage = showMaxVoltage;
            _fixedRange = fixedRange;
        }

        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);
            // The cast throws InvalidCastException when deviceSettings does not implement
            // IVoltageRangeDeviceSettings. A null range leaves IsValid false and nothing loaded.
            var settings = ((IVoltageRangeDeviceSettings)deviceSettings).OutputVoltageRange;
            if (settings != null)
            {
                // _updateOwner is cleared around these assignments, since the MaxVoltage setter
                // calls MarkAsModified.
                _updateOwner = false;
                MaxVoltage = settings.MaxOutputVoltage;
                // The int cast drops any fraction, so 99.7 V loads as 99 here while MaxVoltage
                // keeps 99.7.
                MaxVoltageViewModel = new IntegerUpDownViewModel(_owner, (int)(settings.MaxOutputVoltage), 0, 150, 1, "V", "");
                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
            var settings = ((IVoltageRangeDeviceSettings)deviceSettings).OutputVoltageRange;
            if (settings != null)
            {
                // Only one of the two edited values is written; whichever does not match
                // fixedRange is ignored.
                if (_fixedRange == true)
                {
                    settings.MaxOutputVoltage = MaxVoltage;
                }
                else
                {
                    settings.MaxOutputVoltage = MaxVoltageViewModel.Value;
                }
            }
        }

        public IntegerUpDownViewModel MaxVoltageViewModel
        {
            get
            {
                return _maxVoltageViewModel;
            }

            set
            {
                _maxVoltageViewModel = value;
                RaisePropertyChanged(() => MaxVoltageViewModel);
            }
        }

        public decimal MaxVoltage
        {
            get
            {
                return _maxVoltage;
            }

            set
            {
                _maxVoltage = value;
                RaisePropertyChanged(() => MaxVoltage);

                MarkAsModified();
            }
        }

        public List<decimal> MaxVoltages
        {
            get
            {
                return _maxVoltages;
            }

            set
            {
                _maxVoltages = value;
                RaisePropertyChanged(() => MaxVoltages);
            }
        }

        public bool ShowMaxVoltage
        {
            get
            {
                return _showMaxVoltage;
            }

            set
            {
                _showMaxVoltage = value;
                RaisePropertyChanged(() => ShowMaxVoltage);
            }
        }
    }
}

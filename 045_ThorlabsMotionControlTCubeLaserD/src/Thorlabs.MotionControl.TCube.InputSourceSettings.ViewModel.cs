/*
 * Shows the device's input-source flag word as three checkboxes and writes it back. GetSettings
 * copies the whole flag word into _flags and notifies the three booleans while owner updates are
 * off. Each boolean reads, sets or clears one bit, and PutSettings stores the word on the device
 * settings. A setter touches only its own bit, so any combination of the three, including none,
 * can be held.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerCLI;
    
    /// <summary>
    /// Encapsulates the InputSourceSettings object.
    /// </summary>
    public class InputSourceSettingsViewModel : LaserSettingsViewModel
    {
        /// <summary>
        /// Working copy of the device flag word, filled by GetSettings, edited bit by bit by the
        /// setters and read back by PutSettings.
        /// </summary>
        private InputSourceSettings.LaserDiodeInputSourceFlags  _flags;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="InputSourceSettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public InputSourceSettingsViewModel(IEditableSource owner) : 
            base(owner, false)
        {
        }

        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first so the page stays invalid when the device settings have no InputSource
            // section.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            InputSourceSettings inputSourceSettings = deviceSettings.InputSource;
            if (inputSourceSettings != null)
            {
                _updateOwner = false;  //ensure "modified" is not set

                // The whole word is copied, not built from the three properties, so bits these
                // properties don't expose are kept and later written back unchanged.
                _flags = inputSourceSettings.InputSource;
                RaisePropertyChanged(() => SoftwareOnly);
                RaisePropertyChanged(() => Potentiometer);
                RaisePropertyChanged(() => ExternalSignal);
                // Turned back on after the notifications so later user edits reach the owner
                // again.
                _updateOwner = true;

                // Marks the page active only when this section applies to the requested load
                // option.
                ActiveSettings = (inputSourceSettings as DeviceSettingsSectionBase).IsActiveSettings(settingsLoadOption);

                IsValid = true;
            }
        }
            

        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            InputSourceSettings inputSourceSettings = deviceSettings.InputSource;
            if (inputSourceSettings != null)
            {
                // A null InputSource section is skipped, so nothing is written in that case.
                inputSourceSettings.InputSource = _flags;
            }
        }

        public bool SoftwareOnly
        {
            get { return _flags.HasFlag(InputSourceSettings.LaserDiodeInputSourceFlags.LASERDIODEINPUTSOURCE_SOFTWAREONLY ); }
            set
            {
               if (value) 
               { 
                   // OR adds this bit and keeps the rest; with POTENTIOMETER already set, the word
                   // then holds both bits.
                   _flags |= InputSourceSettings.LaserDiodeInputSourceFlags.LASERDIODEINPUTSOURCE_SOFTWAREONLY;
               }
               else 
               {
                   // ANDing with the complement clears only this bit; the other two flags keep
                   // their values.
                   _flags &=  ~InputSourceSettings.LaserDiodeInputSourceFlags.LASERDIODEINPUTSOURCE_SOFTWAREONLY;
               }

               RaisePropertyChanged(() => SoftwareOnly);
            }
        }

        public bool Potentiometer
        {
            get { return _flags.HasFlag(InputSourceSettings.LaserDiodeInputSourceFlags.LASERDIODEINPUTSOURCE_POTENTIOMETER); }
            set
            {
                if (value)
                {
                    _flags |= InputSourceSettings.LaserDiodeInputSourceFlags.LASERDIODEINPUTSOURCE_POTENTIOMETER;
                }
                else
                {
                    _flags &= ~InputSourceSettings.LaserDiodeInputSourceFlags.LASERDIODEINPUTSOURCE_POTENTIOMETER;
                }

                RaisePropertyChanged(() => Potentiometer);
            }
        }

        public bool ExternalSignal
        {
            get { return _flags.HasFlag(InputSourceSettings.LaserDiodeInputSourceFlags.LASERDIODEINPUTSOURCE_EXTERNALSIGNAL); }
            set
            {
                if (value)
                {
                    _flags |= InputSourceSettings.LaserDiodeInputSourceFlags.LASERDIODEINPUTSOURCE_EXTERNALSIGNAL;
                }
                else
                {
                    _flags &= ~InputSourceSettings.LaserDiodeInputSourceFlags.LASERDIODEINPUTSOURCE_EXTERNALSIGNAL;
                }

                RaisePropertyChanged(() => ExternalSignal);
            }
        }

    }
}

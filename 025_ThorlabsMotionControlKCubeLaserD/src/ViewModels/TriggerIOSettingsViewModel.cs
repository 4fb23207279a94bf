/*
 * Edits the trigger mode and polarity of one numbered I/O port in the laser diode device settings.
 * The constructor builds the mode and polarity choices from enum descriptions, dropping both
 * analog modulation modes and Single from the mode list. GetSettings copies the port's mode and
 * polarity out of the TriggerIO settings with _updateOwner cleared, replacing either analog
 * modulation mode with Disabled, and PutSettings writes the two values back to the same port's
 * fields. Each TriggerMode change also recomputes TriggerPolarityActive.
 */
namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    using System.Collections.Generic;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
    using Thorlabs.MotionControl.Tools.Common;

    public class TriggerIOSettingsViewModel : LaserSettingsViewModel
    {
        #region Fields

        /// Trigger Modes
        private Dictionary<LaserDiodeTriggerIO.TriggerIOModes, string> _triggerModes;

        /// Trigger Polarity
        private Dictionary<LaserDiodeTriggerIO.TriggerPolarities, string> _triggerPolarities;

        /// Trigger Mode
        private LaserDiodeTriggerIO.TriggerIOModes _triggerMode;

        /// Trigger Polarity
        private LaserDiodeTriggerIO.TriggerPolarities _triggerPolarity;

        /// TriggerPolarityActive
        private bool _triggerPolarityActive = false;

        #endregion
        
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerIOSettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner">
        /// The owner.
        /// </param>
        /// <param name="ioPortNo">
        /// The io port no.
        /// </param>
        public TriggerIOSettingsViewModel(IEditableSource owner, int ioPortNo) : base(owner, false)
        {
            // Only ports 1 and 2 are handled in GetSettings and PutSettings; any other number
            // makes both read and write nothing.
            this.IOPortNo = ioPortNo;
            // For port 2 the title is "I/O 2 Configuration".
            this.Title = string.Format("I/O {0} Configuration", this.IOPortNo);
            // The removals below edit the dictionary that was just assigned, so the view only ever
            // offers the remaining modes.
            this.TriggerModes = EnumAttribute.EnumDescriptions<LaserDiodeTriggerIO.TriggerIOModes>();
            this.TriggerModes.Remove(LaserDiodeTriggerIO.TriggerIOModes.AnalogModulationHigh);
            this.TriggerModes.Remove(LaserDiodeTriggerIO.TriggerIOModes.AnalogModulationLow);

            // Single pulse mode is not currently implemented and should not be visible/available to use.
            this.TriggerModes.Remove(LaserDiodeTriggerIO.TriggerIOModes.Single);

            // All polarities are offered; none are removed.
            this.TriggerPolarities = EnumAttribute.EnumDescriptions<LaserDiodeTriggerIO.TriggerPolarities>();
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The get settings.
        /// </summary>
        /// <param name="deviceSettings">
        /// The device settings.
        /// </param>
        /// <param name="settingsLoadOption">
        /// The settings load option.
        /// </param>
        public override void GetSettings(
            ILaserDiodeDeviceSettings deviceSettings, 
            DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first so that IsValid stays false when TriggerIO is null and nothing is
            // loaded.
            this.IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            TriggerIOSettings triggerIOPortSettings = deviceSettings.TriggerIO;
            
            if (triggerIOPortSettings != null)
            {
                // Cleared while the loaded values are copied in, since both setters and
                // FilterTriggerModes call MarkAsModified; it is set back to true once both values
                // are in.
                this._updateOwner = false;

                if (this.IOPortNo == 1)
                {
                    // Polarity is assigned before mode; the mode setter then recomputes
                    // TriggerPolarityActive from the loaded mode.
                    this.TriggerPolarity = triggerIOPortSettings.TriggerPolarity1;
                    this.TriggerMode = this.FilterTriggerModes(triggerIOPortSettings.TriggerMode1);
                }
                
                if (this.IOPortNo == 2)
                {
                    this.TriggerPolarity = triggerIOPortSettings.TriggerPolarity2;
                    this.TriggerMode = this.FilterTriggerModes(triggerIOPortSettings.TriggerMode2);
                }

                this._updateOwner = true;

                this.IsValid = true;
                // Set after IsValid, and only when TriggerIO was present.
                this.ActiveSettings = triggerIOPortSettings.IsActiveSettings(settingsLoadOption);
            }
        }

        /// <summary>
        /// The filter trigger modes.
        /// </summary>
        /// <param name="mode">
        /// The mode.
        /// </param>
        /// <returns>
        /// The <see cref="LaserDiodeTriggerIO.TriggerIOModes"/>.
        /// </returns>
        private LaserDiodeTriggerIO.TriggerIOModes FilterTriggerModes(LaserDiodeTriggerIO.TriggerIOModes mode)
        {
            // AnalogModulationHigh and AnalogModulationLow modes are not valid trigger modes for the KCube Laser Diode
            if (mode == LaserDiodeTriggerIO.TriggerIOModes.AnalogModulationHigh
                || mode == LaserDiodeTriggerIO.TriggerIOModes.AnalogModulationLow)
            {
                // Flags the change, since the loaded analog mode is replaced; Disabled is returned
                // so the selected mode is one that TriggerModes still lists, e.g. a stored
                // AnalogModulationLow loads as Disabled.
                this.MarkAsModified();
                return LaserDiodeTriggerIO.TriggerIOModes.Disabled;
            }

            // Every other mode passes through as stored, including Single, which is not in
            // TriggerModes.
            return mode;
        }

        /// <summary>
        /// The put settings.
        /// </summary>
        /// <param name="deviceSettings">
        /// The device settings.
        /// </param>
        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            // When TriggerIO is null nothing is written and the device settings keep their values.
            TriggerIOSettings triggerIOPortSettings = deviceSettings.TriggerIO;
            
            if (triggerIOPortSettings != null)
            {
                // Port 1 and port 2 have separate fields, so each view model writes only the pair
                // for its own IOPortNo.
                if (this.IOPortNo == 1)
                {
                    triggerIOPortSettings.TriggerMode1 = this._triggerMode;
                    triggerIOPortSettings.TriggerPolarity1 = this._triggerPolarity;
                }

                if (this.IOPortNo == 2)
                {
                    triggerIOPortSettings.TriggerMode2 = this._triggerMode;
                    triggerIOPortSettings.TriggerPolarity2 = this._triggerPolarity;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the trigger io port no.
        /// </summary>
        public int IOPortNo { get; private set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets or sets TriggerModes.
        /// </summary>
        public Dictionary<LaserDiodeTriggerIO.TriggerIOModes, string> TriggerModes
        {
            get
            {
                return this._triggerModes;
            }

            set
            {
                this._triggerModes = value;
                this.RaisePropertyChanged(() => this.TriggerModes);
            }
        }

        /// <summary>
        /// Gets or sets TriggerPolarities.
        /// </summary>
        public Dictionary<LaserDiodeTriggerIO.TriggerPolarities, string> TriggerPolarities
        {
            get
            {
                return this._triggerPolarities;
            }

            set
            {
                this._triggerPolarities = value;
                this.RaisePropertyChanged(() => this.TriggerPolarities);
            }
        }

        /// <summary>
        /// Gets or sets TriggerMode.
        /// </summary>
        public LaserDiodeTriggerIO.TriggerIOModes TriggerMode
        {
            get
            {
                return this._triggerMode;
            }

            set
            {
                // Raises change and marks the settings modified on every set, even when the mode
                // is the same.
                this._triggerMode = value;
                this.RaisePropertyChanged(() => this.TriggerMode);
                this.MarkAsModified();

                // Must follow the field update, because ActiveTriggerPolarity reads _triggerMode.
                ActiveTriggerPolarity();
            }
        }

        /// <summary>
        /// Gets or sets TriggerPolarity.
        /// </summary>
        public LaserDiodeTriggerIO.TriggerPolarities TriggerPolarity
        {
            get
            {
                return this._triggerPolarity;
            }

            set
            {
                this._triggerPolarity = value;
                this.RaisePropertyChanged(() => this.TriggerPolarity);
                this.MarkAsModified();
            }
        }
  

        /// <summary>
        /// Gets or sets a value indicating whether TriggerPolarityActive.
        /// </summary>
        public bool TriggerPolarityActive
        {
            get
            {
                return this._triggerPolarityActive;
            }
            set
            {
                this._triggerPolarityActive = value;
                this.RaisePropertyChanged(() => this.TriggerPolarityActive);
            }
        }
        #endregion

        #region internal methods

        private void ActiveTriggerPolarity()
        {
            // default() of the enum is its member with value 0; every other mode makes the
            // polarity choice active, and that member makes it inactive.
            if (this._triggerMode != default(LaserDiodeTriggerIO.TriggerIOModes))
            {
                TriggerPolarityActive = true;
            }
            else 
            {
                TriggerPolarityActive = false;
            }        
        }
        #endregion
    }
}

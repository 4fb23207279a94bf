/*
 * Edits the trigger setup of two ports, each with a polarity and a port mode. The constructor
 * fills description dictionaries from the enum attributes for display. GetSettings copies the
 * TriggerConfig section into the four properties while blocking dirty marking. PutSettings writes
 * them back. Every property setter notifies the view and marks the owner modified, so user edits
 * after loading flag the settings as changed.
 */
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.SolenoidCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels
{
    public class TriggerConfigViewModel : KCubeSolenoidSettingsViewModel
    {
        #region Constructors

        public TriggerConfigViewModel(IEditableSource owner, int column = 1)
            : base(owner)
        {
            // Built once per instance from the enum description attributes. The keys are the enum
            // values and the values are their display strings.
            TriggerPolarities = EnumAttribute.EnumDescriptions<TriggerConfigSettings.TriggerPolarity>();
            TriggerPortModes = EnumAttribute.EnumDescriptions<TriggerConfigSettings.TriggerPortMode>();
        }

        #endregion

        #region Properties

        private Dictionary<TriggerConfigSettings.TriggerPortMode, string> _triggerPortModes;
        private Dictionary<TriggerConfigSettings.TriggerPolarity, string> _triggerPolarities;

        public Dictionary<TriggerConfigSettings.TriggerPolarity, string> TriggerPolarities
        {
            get { return _triggerPolarities; }
            set
            {
                _triggerPolarities = value;
                RaisePropertyChanged(() => TriggerPolarities);
            }
        }

        public Dictionary<TriggerConfigSettings.TriggerPortMode, string> TriggerPortModes
        {
            get { return _triggerPortModes; }
            set
            {
                _triggerPortModes = value;
                RaisePropertyChanged(() => TriggerPortModes);
            }
        }

        /// <summary>
        /// None of the four setters compares with the old value, so assigning the same value still
        /// raises a notification and calls MarkAsModified.
        /// </summary>
        private TriggerConfigSettings.TriggerPortMode _trigger1PortMode;
        public TriggerConfigSettings.TriggerPortMode Trigger1PortMode
        {
            get { return _trigger1PortMode; }
            set
            {
                _trigger1PortMode = value;
                RaisePropertyChanged(() => Trigger1PortMode);
                MarkAsModified();
            }
        }

        private TriggerConfigSettings.TriggerPolarity _trigger1Polarity;
        public TriggerConfigSettings.TriggerPolarity Trigger1Polarity
        {
            get { return _trigger1Polarity; }
            set
            {
                _trigger1Polarity = value;
                RaisePropertyChanged(() => Trigger1Polarity);
                MarkAsModified();
            }
        }

        private TriggerConfigSettings.TriggerPortMode _trigger2PortMode;
        public TriggerConfigSettings.TriggerPortMode Trigger2PortMode
        {
            get { return _trigger2PortMode; }
            set
            {
                _trigger2PortMode = value;
                RaisePropertyChanged(() => Trigger2PortMode);
                MarkAsModified();
            }
        }

        private TriggerConfigSettings.TriggerPolarity _trigger2Polarity;
        public TriggerConfigSettings.TriggerPolarity Trigger2Polarity
        {
            get { return _trigger2Polarity; }
            set
            {
                _trigger2Polarity = value;
                RaisePropertyChanged(() => Trigger2Polarity);
                MarkAsModified();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the page from the TriggerConfig section. On null settings it shows an error and
        /// returns with IsValid false, and the four fields keep their previous values.
        /// </summary>
        public override void GetSettings(IKCubeSolenoidDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first, so an early return leaves the page marked invalid.
            IsValid = false;
            //
            // Check settings are available
            //
            if (deviceSettings == null)
            {
                MessageBox.Show(@"Settings not available", @"Error");
                return;
            }
            var settings = deviceSettings.TriggerConfig;
            _updateOwner = false;                      // Block marking as dirty.
            // Each stored value passes through ValidateValue with a fallback: high-logic polarity
            // for polarities and TriggerDisabled for port modes.
            Trigger1Polarity = EnumAttribute.ValidateValue(settings.Trigger1Polarity, TriggerConfigSettings.TriggerPolarity.PortInputsHighLogic);
            Trigger1PortMode = EnumAttribute.ValidateValue(settings.Trigger1Mode, TriggerConfigSettings.TriggerPortMode.TriggerDisabled);
            Trigger2Polarity = EnumAttribute.ValidateValue(settings.Trigger2Polarity, TriggerConfigSettings.TriggerPolarity.PortInputsHighLogic);
            Trigger2PortMode = EnumAttribute.ValidateValue(settings.Trigger2Mode, TriggerConfigSettings.TriggerPortMode.TriggerDisabled);

            // Restored once all four fields are loaded, so later user edits mark the owner again.
            _updateOwner = true;

            ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
            // Set only after every field is loaded, so a true IsValid means the page reflects
            // deviceSettings.
            IsValid = true;
        }


        /// <summary>
        /// Copies the four properties back into TriggerConfig, with each port mode going to its
        /// TriggerNMode field. A null argument is ignored, and the values go in as the page holds
        /// them, without revalidation.
        /// </summary>
        public override void PutSettings(IKCubeSolenoidDeviceSettings deviceSettings)
        {
            if (deviceSettings != null)
            {
                var settings = deviceSettings.TriggerConfig;
                settings.Trigger1Polarity = Trigger1Polarity;
                settings.Trigger1Mode = Trigger1PortMode;
                settings.Trigger2Polarity = Trigger2Polarity;
                settings.Trigger2Mode = Trigger2PortMode;
            }
        }

        #endregion
    }

}

/*
 * Shows a K-Cube NanoTrak's two trigger ports for editing and keeps their enabled state and mode
 * in step with the device's IO routings. GetSettings loads each port's polarity and mode into the
 * properties and then applies the current routings. PutSettings writes the four values back into
 * the K-Cube settings. Every RoutingsChanged event from the injected IIORoutings reruns the same
 * routing check: port 1 follows the input routing and port 2 follows the output routing. The mode
 * and polarity setters call MarkAsModified, but the enabled flags do not.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
using Thorlabs.MotionControl.GenericNanoTrakCLI.Settings;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    public class KCubeTriggerConfigViewModel : NanoTrakSettingsViewModel
    {
        /// <summary>
        /// Lookups offered to the view. The mode list has DISABLED removed, so only the routing
        /// check can put a port into DISABLED.
        /// </summary>
        private Dictionary<KCubeTriggerConfigSettings.TriggerPortMode, String> _triggerPortModes;
        private Dictionary<KCubeTriggerConfigSettings.TriggerPolarity, String> _triggerPolarities;

        private KCubeTriggerConfigSettings.TriggerPortMode _trigger1PortMode;
        private KCubeTriggerConfigSettings.TriggerPolarity _trigger1Polarity;

        private KCubeTriggerConfigSettings.TriggerPortMode _trigger2PortMode;
        private KCubeTriggerConfigSettings.TriggerPolarity _trigger2Polarity;

        /// <summary>
        /// These come only from the routings, never from the stored settings, and are not written
        /// back by PutSettings.
        /// </summary>
        private Boolean _trigger1Enabled;
        private Boolean _trigger2Enabled;

        private readonly IIORoutings _ioRoutings;

        /// <summary>
        /// ioRoutings is used at once to subscribe, so it must not be null. The column argument is
        /// not read here.
        /// </summary>
        public KCubeTriggerConfigViewModel(IEditableSource owner, IIORoutings ioRoutings, int column = 1) : base(owner, false)
        {
            _ioRoutings = ioRoutings;
            _ioRoutings.RoutingsChanged += IORoutingsRoutingsChanged;

            TriggerPolarities = EnumAttribute.EnumDescriptions<KCubeTriggerConfigSettings.TriggerPolarity>();

            Dictionary<KCubeTriggerConfigSettings.TriggerPortMode, String> modes = EnumAttribute.EnumDescriptions<KCubeTriggerConfigSettings.TriggerPortMode>();
            modes.Remove(KCubeTriggerConfigSettings.TriggerPortMode.DISABLED);
            TriggerPortModes = modes;
        }

        private void IORoutingsRoutingsChanged(KIOSettings.SignalInputRoutings input, KIOSettings.SignalOutputRoutings output)
        {
            CheckPortStates(input, output);
        }

        /// <summary>
        /// A port whose routing is off is forced to DISABLED. When its routing comes back and the
        /// mode is still DISABLED, the mode returns to TRIGGER_IN; any other mode the user chose is
        /// kept. For example, input NO_INPUT_OR_INPUT_DISABLED, then any other input, takes port 1
        /// from DISABLED to TRIGGER_IN. These assignments go through the setters, so a routing
        /// change can mark the page modified.
        /// </summary>
        private void CheckPortStates(KIOSettings.SignalInputRoutings input, KIOSettings.SignalOutputRoutings output)
        {
            Trigger1Enabled = input != KIOSettings.SignalInputRoutings.NO_INPUT_OR_INPUT_DISABLED;
            if (!Trigger1Enabled)
            {
                Trigger1PortMode = KCubeTriggerConfigSettings.TriggerPortMode.DISABLED;
            }
            else
            {
                if (Trigger1PortMode == KCubeTriggerConfigSettings.TriggerPortMode.DISABLED)
                {
                    Trigger1PortMode = KCubeTriggerConfigSettings.TriggerPortMode.TRIGGER_IN;
                }
            }


            Trigger2Enabled = output != KIOSettings.SignalOutputRoutings.NO_OUTPUT_OR_TRIGin_ONLY;
            if (!Trigger2Enabled)
            {
                Trigger2PortMode = KCubeTriggerConfigSettings.TriggerPortMode.DISABLED;
            }
            else
            {
                if (Trigger2PortMode == KCubeTriggerConfigSettings.TriggerPortMode.DISABLED)
                {
                    Trigger2PortMode = KCubeTriggerConfigSettings.TriggerPortMode.TRIGGER_IN;
                }
            }
        }

        public override void GetSettings(INanoTrakDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false if the settings are not K-Cube NanoTrak settings; in that case
            // the method returns after the error box.
            IsValid = false;
            var settings = deviceSettings as IKCubeNanoTrakDeviceSettings;
            if (settings == null)
            {
                MessageBox.Show("Settings not available", "Error");
                return;
            }
            KCubeTriggerConfigSettings s = settings.TriggerConfigSettings;

            // _updateOwner is held false while the loaded values pass through setters that call
            // MarkAsModified. It is restored before ActiveSettings and the routing check.
            _updateOwner = false;

            // Each stored value goes through EnumAttribute.ValidateValue, with ACTIVE_HIGH or
            // TRIGGER_IN as the fallback argument.
            Trigger1Polarity = EnumAttribute.ValidateValue(s.Trigger1Polarity, KCubeTriggerConfigSettings.TriggerPolarity.ACTIVE_HIGH);
            Trigger1PortMode = EnumAttribute.ValidateValue(s.Trigger1Mode, KCubeTriggerConfigSettings.TriggerPortMode.TRIGGER_IN);

            Trigger2Polarity = EnumAttribute.ValidateValue(s.Trigger2Polarity, KCubeTriggerConfigSettings.TriggerPolarity.ACTIVE_HIGH);
            Trigger2PortMode = EnumAttribute.ValidateValue(s.Trigger2Mode, KCubeTriggerConfigSettings.TriggerPortMode.TRIGGER_IN);

            _updateOwner = true;
            ActiveSettings = s.IsActiveSettings(settingsLoadOption);

            // Runs after loading, so the current routing overrides a stored mode: a port with no
            // routing ends as DISABLED whatever the settings held.
            CheckPortStates(_ioRoutings.SignalInputRouting, _ioRoutings.SignalOutputRouting);

            IsValid = true;
        }

        public override void PutSettings(INanoTrakDeviceSettings deviceSettings)
        {
            // Non-K-Cube settings are ignored without a message. A DISABLED mode set by the
            // routing check is written back as it stands.
            var settings = deviceSettings as IKCubeNanoTrakDeviceSettings;

            if (settings != null)
            {
                KCubeTriggerConfigSettings s = settings.TriggerConfigSettings;
                s.Trigger1Polarity = Trigger1Polarity;
                s.Trigger1Mode = Trigger1PortMode;

                s.Trigger2Polarity = Trigger2Polarity;
                s.Trigger2Mode = Trigger2PortMode;
            }
        }
        public Dictionary<KCubeTriggerConfigSettings.TriggerPolarity, String> TriggerPolarities
        {
            get { return _triggerPolarities; }
            set
            {
                _triggerPolarities = value;
                RaisePropertyChanged(() => TriggerPolarities);
            }
        }

        public Dictionary<KCubeTriggerConfigSettings.TriggerPortMode, String> TriggerPortModes
        {
            get { return _triggerPortModes; }
            set
            {
                _triggerPortModes = value;
                RaisePropertyChanged(() => TriggerPortModes);
            }
        }

        public KCubeTriggerConfigSettings.TriggerPolarity Trigger1Polarity
        {
            get { return _trigger1Polarity; }
            set
            {
                _trigger1Polarity = value;
                RaisePropertyChanged(() => Trigger1Polarity);
                MarkAsModified();
            }
        }

        public KCubeTriggerConfigSettings.TriggerPortMode Trigger1PortMode
        {
            get { return _trigger1PortMode; }
            set
            {
                _trigger1PortMode = value;
                RaisePropertyChanged(() => Trigger1PortMode);
                MarkAsModified();
            }
        }

        public KCubeTriggerConfigSettings.TriggerPolarity Trigger2Polarity
        {
            get { return _trigger2Polarity; }
            set
            {
                _trigger2Polarity = value;
                RaisePropertyChanged(() => Trigger2Polarity);
                MarkAsModified();
            }
        }

        public KCubeTriggerConfigSettings.TriggerPortMode Trigger2PortMode
        {
            get { return _trigger2PortMode; }
            set
            {
                _trigger2PortMode = value;
                RaisePropertyChanged(() => Trigger2PortMode);
                MarkAsModified();
            }
        }

        public Boolean Trigger1Enabled
        {
            get { return _trigger1Enabled; }
            set
            {
                _trigger1Enabled = value;
                RaisePropertyChanged(() => Trigger1Enabled);
            }
        }

        public Boolean Trigger2Enabled
        {
            get { return _trigger2Enabled; }
            set
            {
                _trigger2Enabled = value;
                RaisePropertyChanged(() => Trigger2Enabled);
            }
        }
    }
}

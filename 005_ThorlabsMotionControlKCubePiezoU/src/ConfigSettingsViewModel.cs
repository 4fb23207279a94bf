/*
 * Builds the two settings pages, "Control" and "Advanced", for a piezo device editor. The MMI and
 * trigger-configuration view models are linked to each other, so they are kept in fields and torn
 * down later. BuildPageStructure creates the two, wires each to the other and places them on the
 * Advanced page. Unitialise then releases that link. Options, set once in the constructor,
 * supplies the voltage limits the pages are built with.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels; 
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using static Thorlabs.MotionControl.GenericPiezoCLI.Settings.InputSourceSettings;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KCube.PiezoUI.ViewModels
{
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        private KCubeMMISettingsViewModel _MMISettingsViewModel;
        private KCubeTriggerConfigViewModel _triggerConfigViewModel;

        private readonly FeedbackLoopControlViewModel.FeedbackControlMode _feedbackControlMode;

        public ConfigSettingsViewModel(PiezoSettingsOptions options, FeedbackLoopControlViewModel.FeedbackControlMode feedbackControlMode)
        {
            Options = options;
            _feedbackControlMode = feedbackControlMode;
        }

        /// <summary>
        /// Each call makes new page view models bound to the given owner and overwrites the two
        /// stored fields. The returned list holds Control first, then Advanced.
        /// </summary>
        public override List<SettingsPages<IPiezoDeviceSettings>> BuildPageStructure(IEditableSource owner)
        {
            var kCubeControlSettingsViewModel = new KCubeControlSettingsViewModel(owner);
            var settings = new List<SettingsPages<IPiezoDeviceSettings>>();

            // Both linked view models must exist before either Initialise call, since each
            // receives the other. MaxVoltage caps both, while the Control page's output-voltage
            // editor uses VariableMaxVoltage instead.
            _MMISettingsViewModel = new KCubeMMISettingsViewModel(owner, _feedbackControlMode, Options.MaxVoltage);
            _triggerConfigViewModel = new KCubeTriggerConfigViewModel(owner, _feedbackControlMode, Options.MaxVoltage, 1);
            _MMISettingsViewModel?.Initialise(_triggerConfigViewModel);
            _triggerConfigViewModel?.Initialise(_MMISettingsViewModel);

            // Control Page

            var controlPage = new SettingsPages<IPiezoDeviceSettings>("Control", new List<SettingsBaseViewModel<IPiezoDeviceSettings>>  
            {
                new FeedbackLoopControlViewModel(owner, _feedbackControlMode),  
                kCubeControlSettingsViewModel,
                new OutputVoltageSettingsViewModel(owner, Options.VariableMaxVoltage, true)
            });

            settings.Add(controlPage);

            // Advanced page

            var inputSourceDictionary = new Dictionary<PiezoInputSourceFlags, string>
            {
                [PiezoInputSourceFlags.SoftwareOnly] = EnumAttribute.GetStringValue(PiezoInputSourceFlags.SoftwareOnly),
                [PiezoInputSourceFlags.ExternalSignal] = EnumAttribute.GetStringValue(PiezoInputSourceFlags.ExternalSignal),
                [PiezoInputSourceFlags.Potentiometer] = "Software + Wheel"
            };

            var advancedPage = new SettingsPages<IPiezoDeviceSettings>("Advanced", new List<SettingsBaseViewModel<IPiezoDeviceSettings>>
            {
                new HubInputSettingsViewModel(owner),
                new InputSourceSettingsViewModel(owner, inputSourceDictionary),
                _MMISettingsViewModel,
                _triggerConfigViewModel
            });

            settings.Add(advancedPage);

            return settings;
        }

        #region Unitialise Logic

        /// <summary>
        /// Uninitialises each linked view model and clears its field, so a repeated call, or a call
        /// before BuildPageStructure, does nothing.
        /// </summary>
        public void Unitialise()
        {
            if (_MMISettingsViewModel != null)
            {
                _MMISettingsViewModel.Uninitialise();
                _MMISettingsViewModel = null;
            }

            if (_triggerConfigViewModel != null)
            {
                _triggerConfigViewModel.Uninitialise();
                _triggerConfigViewModel = null;
            }
        }

        #endregion

        #region Properties

        public PiezoSettingsOptions Options { get; private set; }

        #endregion
    }
}

/*
 * Builds the two pages of the T-Cube piezo settings dialog. The values each section needs come
 * from the options and the feedback control mode given to the constructor. Every page section gets
 * the same editable owner.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.TCube.PiezoUI.ViewModels
{
    /// <summary>
    /// Settings of the T-Cube piezo: loop mode, jog steps and output range on the "Control" page,
    /// the inputs and display on the "Advanced" page.
    /// </summary>
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        /// <summary>
        /// Passed unchanged to FeedbackLoopControlViewModel each time the pages are built.
        /// </summary>
        private readonly FeedbackLoopControlViewModel.FeedbackControlMode _feedbackControlMode;

        public ConfigSettingsViewModel(PiezoSettingsOptions options, FeedbackLoopControlViewModel.FeedbackControlMode feedbackControlMode)
        {
            Options = options;
            _feedbackControlMode = feedbackControlMode;
        }

        /// <summary>
        /// Read on every BuildPageStructure call, so it must be set before the pages are built.
        /// </summary>
        public PiezoSettingsOptions Options { get; private set; }

        /// <summary>
        /// Each call creates new section view models, none reused between calls. Options.MaxTravel
        /// goes to the control section. Options.VariableMaxVoltage goes to the output voltage
        /// section together with a true flag.
        /// </summary>
        public override List<SettingsPages<IPiezoDeviceSettings>> BuildPageStructure(IEditableSource owner)
        {
            return new List<SettingsPages<IPiezoDeviceSettings>>
            {
                new PiezoSettingsPages("Control", new List<SettingsBaseViewModel<IPiezoDeviceSettings>>
                {
                    new FeedbackLoopControlViewModel(owner, _feedbackControlMode),
                    new ControlSettingsViewModel(owner, Options.MaxTravel),
                    new OutputVoltageSettingsViewModel(owner, Options.VariableMaxVoltage, true)
                }),
                new PiezoSettingsPages("Advanced", new List<SettingsBaseViewModel<IPiezoDeviceSettings>>
                {
                    new InputSourceSettingsViewModel(owner),
                    new FeedbackLoopSettingsViewModel(owner),
                    new PiezoDisplaySettingsViewModel(owner)
                })
            };
        }
    }
}

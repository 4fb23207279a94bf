/*
 * Builds the device's settings dialog as four pages, Control, Trigger I/O, Defaults and Advanced,
 * in that order. The constructor captures the options, the reset handler and the loop mode.
 * BuildPageStructure wires these into newly created page view models bound to the given owner.
 * Each call creates new view models and replaces the held ControlSettingsViewModel with the new
 * one.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.Settings
{
    public class ConfigSettingsViewModel : ConfigSettingsBaseViewModel<IPiezoDeviceSettings>
    {
        #region Private Data

        private readonly bool _isClosedLoop;
        private ControlSettingsViewModel _controlSettings;
        private IResetParametersToDefaults _resetParametersToDefaultsHandler;
        /// <summary>
        /// Stays 0; it is the value handed to the MMI settings page.
        /// </summary>
        private int _maxVoltage;

        #endregion

        #region Construction

        public ConfigSettingsViewModel(PiezoSettingsOptions options, IResetParametersToDefaults resetParametersToDefaultsHandler, bool isClosedLoop)
        {
            _isClosedLoop = isClosedLoop;
            _resetParametersToDefaultsHandler = resetParametersToDefaultsHandler;
            Options = options;
            _maxVoltage = 0;
        }

        #endregion

        #region Public Properties

        public PiezoSettingsOptions Options { get; private set; }

        #endregion

        #region Pages

        public override  List<SettingsPages<IPiezoDeviceSettings>> BuildPageStructure(IEditableSource owner)
        {
            List<SettingsPages<IPiezoDeviceSettings>> pages = new List<SettingsPages<IPiezoDeviceSettings>>();
            SettingsPages<IPiezoDeviceSettings> controlPage;


            // A travel of 0 makes the control page's internal flags pick percentage over position,
            // though its ShowPosition and ShowPercentage properties both return false.
            _controlSettings = new ControlSettingsViewModel(owner, 0);

            // Maps the byte 64 to the label that the PID criteria page shows for that entry.
            Dictionary<byte, string> nearTargetScGain = new Dictionary<byte, string>();
            nearTargetScGain.Add(64, "Near Target");

            controlPage = new SettingsPages<IPiezoDeviceSettings>("Control", new List<SettingsBaseViewModel<IPiezoDeviceSettings>>
                {
                    new IOSettingsViewModel(owner, Options, true),
                    _controlSettings,
                    new MMISettingsViewModel(owner, new FeedbackLoopControlViewModel.FeedbackControlMode(PiezoControlModeTypes.OpenLoop, new GenericPiezoCLI.ControlParameters.FeedbackLoopConstants()), _maxVoltage),
                });
            pages.Add(controlPage);

            controlPage = new SettingsPages<IPiezoDeviceSettings>("Trigger I/O", new List<SettingsBaseViewModel<IPiezoDeviceSettings>>
                {
                    new KCubeStrainGaugeTriggerConfigViewModel(owner,1),
                });
            pages.Add(controlPage);

            controlPage = new SettingsPages<IPiezoDeviceSettings>("Defaults", new List<SettingsBaseViewModel<IPiezoDeviceSettings>>
                {
                    new ResetParametersToDefaultViewModel(owner, _resetParametersToDefaultsHandler, 1),
                });
            pages.Add(controlPage);

            // Both PID pages receive the loop mode fixed at construction, so a later mode change
            // shows up only when a new instance builds the pages.
            controlPage = new SettingsPages<IPiezoDeviceSettings>("Advanced", new List<SettingsBaseViewModel<IPiezoDeviceSettings>>
                {
                    new PIDConstantsSettingsArrayViewModel(owner, false, _isClosedLoop),
                    new PIDCriteriaSettingsArrayViewModel(owner, nearTargetScGain, 1, _isClosedLoop, false),
                });
            pages.Add(controlPage);

            return pages;
        }

        #endregion
    }

}

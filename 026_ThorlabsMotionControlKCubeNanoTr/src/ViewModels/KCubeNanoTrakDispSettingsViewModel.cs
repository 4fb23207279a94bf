/*
 * Builds the K-Cube NanoTrak display summary. UpdateValues passes the tracking and GUI settings to
 * the base display model. When the settings are the Thorlabs type, it adds the high-voltage IO
 * input source. It then rebuilds the display tooltip from the refreshed strings.
 */
namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    using System;

    using Thorlabs.MotionControl.GenericNanoTrakCLI;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
    using Thorlabs.MotionControl.GenericNanoTrakCLI.Settings;
    using TrackingSettingsBase = Thorlabs.MotionControl.GenericNanoTrakCLI.TrackingSettings;
    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
    using Thorlabs.MotionControl.KCube.NanoTrakCLI;

    using Tools.Common;

    public class KCubeNanoTrakDispSettingsViewModel : NanoTrakDispSettingsViewModel
    {
        #region Fields

        private HighVoltageIOSettingsSettings.FeedbackSources _signalSource;
        private string _signalSourceStr;

        #endregion // Fields

        #region Public Methods

        public void UpdateValues(KCubeNanoTrakDeviceSettings settings)
        {
            UpdateValues((TrackingSettingsBase)settings.Tracking, settings.GUI);

            // The input source is read only from the Thorlabs settings type. If this cast fails,
            // SignalSource and SignalSourceStr keep their values from an earlier call.
            ThorlabsNanoTrakSettings kCubesettings = settings as ThorlabsNanoTrakSettings;
            if (kCubesettings != null)
            {
                SignalSource = kCubesettings.IOSettings.InputSource;

                // This reads the field set just above, so it must follow the SignalSource
                // assignment.
                SignalSourceStr = EnumAttribute.GetStringValue(_signalSource);
            }

            // This runs last so the tooltip picks up strings from both the base update and the
            // signal source.
            UpdateDisplayTooltip();
        }

        #endregion // Public Methods

        #region Properties

        public HighVoltageIOSettingsSettings.FeedbackSources SignalSource
        {
            get { return _signalSource; }
            private set { _signalSource = value; RaisePropertyChanged(() => SignalSource); }
        }

        public String SignalSourceStr
        {
            get { return _signalSourceStr; }
            private set { _signalSourceStr = value; RaisePropertyChanged(() => SignalSourceStr); }
        }

        #endregion // Properties

        #region Protected Methods

        protected override void UpdateDisplayTooltip()
        {
            // Index 0 is a newline placed after each label and value, so each setting appears on
            // its own line.
            DisplayTooltip = String.Format("User Diameter:{1}{0}Frequency{2}{0}Phase Angles:{3}{0}Loop Gain:{4}{0}Signal Source:{5}{0}Circle Diameter Mode{6}{0}",
                Environment.NewLine,
                CircleDiameterStr,
                FrequencyStr,
                PhaseCompensationStr,
                GainStr,
                SignalSourceStr,
                CircleDiameterModeStr);
        }

        #endregion // Protected Methods
    }
}

/*
 * Extends the NanoTrak display view model with the cube's signal source, which is shown in the
 * tooltip text. UpdateValues loads tracking and GUI values through the base class. When the
 * settings are ThorlabsNanoTrakSettings, it also copies the input source and its string, then
 * rebuilds the tooltip.
 */
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.TCube.NanoTrakCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.TCube.NanoTrakUI.ViewModels
{
    public class TCubeNanoTrakDispSettingsViewModel : NanoTrakDispSettingsViewModel
    {

        #region Fields

        private IOSettingsSettings.FeedbackSources _signalSource;
        private string _signalSourceStr;

        #endregion Fields

        #region Methods

        public void UpdateValues(NanoTrakDeviceSettings settings)
        {
            base.UpdateValues(settings.Tracking, settings.GUI);
            // For other settings types, SignalSource and SignalSourceStr keep their previous
            // values, but the tooltip is still rebuilt.
            ThorlabsNanoTrakSettings cubeSettings = settings as ThorlabsNanoTrakSettings;
            if (cubeSettings != null)
            {
                SignalSource = cubeSettings.IOSettings.InputSource;
                SignalSourceStr = EnumAttribute.GetStringValue(_signalSource);
            }
            UpdateDisplayTooltip();
        }

        protected override void UpdateDisplayTooltip()
        {
            // The {0} argument is the newline placed after each field, so every field, including
            // the last, ends a line. For example, a GainStr of "5" gives the line "Loop Gain:5".
            DisplayTooltip = string.Format(
                "User Diameter:{1}{0}Frequency{2}{0}Phase Angles:{3}{0}Loop Gain:{4}{0}Signal Source:{5}{0}Circle Diameter Mode{6}{0}", System.Environment.NewLine,
                CircleDiameterStr, FrequencyStr, PhaseCompensationStr, GainStr, SignalSourceStr, CircleDiameterModeStr
            );
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// The setters are private, so only UpdateValues changes these values.
        /// </summary>
        public IOSettingsSettings.FeedbackSources SignalSource
        {
            get { return _signalSource; }
            private set
            {
                _signalSource = value;
                RaisePropertyChanged(() => SignalSource);
            }
        }

        public string SignalSourceStr
        {
            get { return _signalSourceStr; }
            private set
            {
                _signalSourceStr = value;
                RaisePropertyChanged(() => SignalSourceStr);
            }
        }

        #endregion Properties
    }
}

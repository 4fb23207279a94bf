/*
 * Keeps the values shown in a benchtop NanoTrak display tooltip and rebuilds the tooltip text from
 * them. UpdateValues passes the tracking and GUI sections to the inherited update. When the
 * settings are the Thorlabs type, it also adds the feedback signal source. It then regenerates
 * DisplayTooltip so the text reflects both the inherited strings and the signal source.
 */
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels
{
    // This concrete class formats the general tooltip for a benchtop cube device
    public class BenchtopNanoTrakDispSettingsViewModel : NanoTrakDispSettingsViewModel
    {
        #region Private Members
        // Local variables to record the values used to display the tool tip
        private IOSettingsSettings.FeedbackSources _signalSource;
        /// <summary>
        /// Cached display text for _signalSource. It keeps its previous value, or null before the
        /// first successful update, when UpdateValues receives settings that are not
        /// ThorlabsNanoTrakSettings.
        /// </summary>
        private string _signalSourceStr;
        #endregion  // Private Members

        #region Internal Methods
        public void UpdateValues(NanoTrakDeviceSettings settings)
        {
            // Update common parameters
            UpdateValues(settings.Tracking, settings.GUI);    

            ThorlabsNanoTrakSettings thorlabsNanoTrakSettings = settings as ThorlabsNanoTrakSettings;
            if (thorlabsNanoTrakSettings != null)
            {
                // Update parameter values
                SignalSource = thorlabsNanoTrakSettings.IOSettings.InputSource;
                // Reads the backing field that the SignalSource setter on the previous line has
                // just assigned, so these two lines must stay in this order.
                SignalSourceStr = _signalSource.GetStringValue();
            }

            // Runs whether or not the cast succeeded, so the inherited values are always refreshed
            // in the tooltip.
            UpdateDisplayTooltip();
        }

        // Method to update the tool tip overriding the default behaviour.
        protected override void UpdateDisplayTooltip()
        {
            // {0} is the newline, so each of the six entries sits on its own line and the text
            // ends with a trailing newline. A null SignalSourceStr formats as an empty string.
            DisplayTooltip = string.Format("User Diameter:{1}{0}"
                                        + "Frequency{2}{0}"
                                        + "Phase Angles:{3}{0}"
                                        + "Loop Gain:{4}{0}"
                                        + "Signal Source:{5}{0}"
                                        + "Circle Diameter Mode{6}{0}",
                    System.Environment.NewLine, CircleDiameterStr, FrequencyStr, PhaseCompensationStr,
                    GainStr, SignalSourceStr, CircleDiameterModeStr);
        }
        #endregion // Internal Methods

        #region Public Properties
        // Properties
        public IOSettingsSettings.FeedbackSources SignalSource
        {
            get => _signalSource;
            // The private setters mean these values change only through UpdateValues. Each
            // assignment raises change notification for binding.
            private set 
            { 
                _signalSource = value;
                RaisePropertyChanged(() => SignalSource);
            }
        }

        public string SignalSourceStr
        {
            get => _signalSourceStr;
            private set
            {
                _signalSourceStr = value;
                RaisePropertyChanged(() => SignalSourceStr);
            }
        }
        #endregion // Public Properties
    }
}

/*
 * Edits a piezo controller's feedback loop: the choice between open and closed loop, plus the
 * integral and proportional loop terms. A FeedbackControlMode object holds the mode and the loop
 * constants and is shared with whoever creates the view model. GetSettings copies the mode from it
 * and wraps its constants in two up-down editors, whose edits are written straight back into the
 * shared constants. Setting ControlMode asks for confirmation before closed loop, marks the
 * settings modified and pushes the mode back through SetState.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    public class FeedbackLoopControlViewModel : FeedbackLoopSettingsViewModel
    {
        /// <summary>
        /// Holds the mode and the loop constants outside the view model, so the caller and the view
        /// model see the same FeedbackLoopConstants instance.
        /// </summary>
        public class FeedbackControlMode
        {
            public delegate bool ControlModeChangedDelegate(PiezoControlModeTypes controlMode);
            public event ControlModeChangedDelegate ControlModeChanged;

            public FeedbackControlMode(PiezoControlModeTypes controlMode, GenericPiezoCLI.ControlParameters.FeedbackLoopConstants feedbackLoopConstants)
            {
                ControlMode = controlMode;
                FeedbackLoopConstants = feedbackLoopConstants;
            }

            public PiezoControlModeTypes ControlMode
            {
                get;
                private set;
            }

            public GenericPiezoCLI.ControlParameters.FeedbackLoopConstants FeedbackLoopConstants
            {
                get;
                private set;
            }

            /// <summary>
            /// Stores the mode and then notifies subscribers; the bool each handler returns is not
            /// read here.
            /// </summary>
            public void SetState(PiezoControlModeTypes controlMode)
            {
                ControlMode = controlMode;
                ControlModeChanged?.Invoke(controlMode); 
            }
        }

        private PiezoControlModeTypes _controlMode;
        private Dictionary<PiezoControlModeTypes, string> _controlModes;
        /// <summary>
        /// Set once in the constructor; the mode and the loop terms are read from it and written
        /// back to it.
        /// </summary>
        private readonly FeedbackControlMode _feedbackControlMode; 

        /// <summary>
        /// The mode list offers only open and closed loop, each shown with the string from its enum
        /// attribute.
        /// </summary>
        public FeedbackLoopControlViewModel(IEditableSource owner, FeedbackControlMode feedbackControlMode) : base(owner)
        {
            _feedbackControlMode = feedbackControlMode;
            ControlModes = new Dictionary<PiezoControlModeTypes, string>()
                {
                    {PiezoControlModeTypes.OpenLoop, EnumAttribute.GetStringValue(PiezoControlModeTypes.OpenLoop)},
                    {PiezoControlModeTypes.CloseLoop, EnumAttribute.GetStringValue(PiezoControlModeTypes.CloseLoop)}
                };
        }

        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid stays false while the editors are rebuilt, and is only set true once all
            // steps have finished.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            // Writes the backing field rather than the property, so loading skips the closed-loop
            // prompt, MarkAsModified and SetState.
            _controlMode = _feedbackControlMode.ControlMode;
            RaisePropertyChanged(() => ControlMode);

            // The editors are built while _updateOwner is false, and it is set back to true only
            // after both exist and are hooked up.
            _updateOwner = false;
            
            // Both terms are limited to 0 through 255.
            IntegralIndexViewModel = new IntegerUpDownViewModel(_owner,
                                                                _feedbackControlMode.FeedbackLoopConstants.IntegralTerm,
                                                               0, 255);
            ((ObservableObject)IntegralIndexViewModel).PropertyChanged += ViewModel_PropertyChanged;

            ProportionalIndexViewModel = new IntegerUpDownViewModel(_owner,
                                                                    _feedbackControlMode.FeedbackLoopConstants.ProportionalTerm,
                                                                    0, 255);
            ((ObservableObject)ProportionalIndexViewModel).PropertyChanged += ViewModel_PropertyChanged;            
            
            _updateOwner = true;
            // Always marked active, whatever settingsLoadOption says.
            ActiveSettings = true;
            IsValid = true;
        }

        /// <summary>
        /// Any property change on either editor copies that editor's current value into the shared
        /// constants.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == IntegralIndexViewModel)
            {
                // The narrowing to short is lossless inside the editor's 0 to 255 range.
                _feedbackControlMode.FeedbackLoopConstants.IntegralTerm = (short) IntegralIndexViewModel.Value;
            }
            if (sender == ProportionalIndexViewModel)
            {
                _feedbackControlMode.FeedbackLoopConstants.ProportionalTerm = (short)ProportionalIndexViewModel.Value;
            }
        }

        public Dictionary<PiezoControlModeTypes, string> ControlModes
        {
            get
            {
                return _controlModes;
            }
            set
            {
                _controlModes = value;
                RaisePropertyChanged(() => ControlModes);
            }
        }
        
        public PiezoControlModeTypes ControlMode
        {
            get
            {
                return _controlMode;
            }
            set
            {
                // Setting the same mode again skips the prompt, but still notifies, marks the
                // settings modified and calls SetState below.
                if (_controlMode != value)
                {
                    //Added a warning because this mode can cause the driver to set 
                    //the output voltage to max if no feedback signal is connected.
                    if (value == PiezoControlModeTypes.CloseLoop)
                    {
                        if (MessageBox.Show("Placing the unit into 'Closed Loop' mode in the absense of a feedback signal can cause the unit to generate maximum output voltage." + System.Environment.NewLine + "Only place the unit into 'Closed Loop' mode when a feedback signal is used (e.g. from a T-Cube Strain Gauge Reader).", "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                        {
                            // On Cancel the field keeps its old mode. The notification is queued
                            // on the dispatcher so it arrives after this setter returns, letting a
                            // bound control re-read the unchanged value.
                            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => RaisePropertyChanged(() => ControlMode)), null);
                            return;
                        }
                    }

                    _controlMode = value;
                }              
                
                RaisePropertyChanged(() => ControlMode);
                MarkAsModified();

                // The getter returns _controlMode, so the shared object receives the value just
                // stored.
                _feedbackControlMode.SetState(ControlMode);
            }
        }
    }
}

/*
 * Edits the X and Y feedback gains of the position demanding section, which the device stores as
 * signed values. GetSettings splits each signed gain into two parts. The magnitude goes into a
 * DoubleUpDownViewModel bounded by 0 and PositionAlignerConverter.MaxSignalGain with a step of
 * 1.0, and a DirectionSense is taken from the sign. PutSettings joins them back, negating the
 * magnitude when the sense is Negative. The choice list of senses is built once in the constructor
 * from the DirectionSense descriptions.
 */
namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    using DeviceManagerCLI;

    using DeviceManagerUI.ViewModels;

    using Tools.Common;

    using PositionAlignerCLI;

    using System.Collections.Generic;

    using static PositionAlignerCLI.PositionAlignerPosDemandParameters;

    public class PosDemandSettings2ViewModel : PositionAlignerSettingsViewModel
    {
        #region Public Constructors

        public PosDemandSettings2ViewModel(IEditableSource owner) : base(owner, false)
        {
            // Filled here rather than in GetSettings, so the same list serves every later reload
            // of the settings.
            DirectionSenses = EnumAttribute.EnumDescriptions<DirectionSense>();
        }

        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// Absolute value used to split the signed gains. For -0.0 the test val &lt; 0.0 is false,
        /// so that value is returned unchanged.
        /// </summary>
        private double Abs(double val)
        {
            return val < 0.0 ? -val : val;
        }        

        #endregion Private Methods

        #region Public Methods

        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            PositionDemandingSettings positionDemandingSettings = deviceSettings.PositionDemanding;
            if (positionDemandingSettings != null)
            {
                _updateOwner = false;
                // Example: a stored XFeedbackSignedGain of -2.5 gives a gain editor holding 2.5
                // and, on the next step, a Negative sense.
                XFeedbackGain = new DoubleUpDownViewModel(_owner, Abs(positionDemandingSettings.XFeedbackSignedGain),
                    0, PositionAlignerConverter.MaxSignalGain, 1.0, "", "");

                // Zero counts as Positive, so a zero gain round-trips as 0 with a Positive sense.
                XDirectionSense = positionDemandingSettings.XFeedbackSignedGain >= 0 ? DirectionSense.Positive :
                            DirectionSense.Negative;

                YFeedbackGain = new DoubleUpDownViewModel(_owner, Abs(positionDemandingSettings.YFeedbackSignedGain),
                    0, PositionAlignerConverter.MaxSignalGain, 1.0, "", "");

                YDirectionSense = positionDemandingSettings.YFeedbackSignedGain >= 0 ? DirectionSense.Positive :
                            DirectionSense.Negative;
                // The flag is restored before ActiveSettings, so that assignment runs with
                // _updateOwner set, unlike the loads above it.
                _updateOwner = true;
                ActiveSettings = positionDemandingSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
        {
            PositionDemandingSettings positionDemandingSettings = deviceSettings.PositionDemanding;
            if (positionDemandingSettings != null)
            {
                // Reverses the split made in GetSettings: a magnitude of 2.5 with a Negative sense
                // is written as -2.5, and with a Positive sense as 2.5.
                positionDemandingSettings.XFeedbackSignedGain = _xDirectionSense == DirectionSense.Positive ? _xFeedbackGain.Value : -_xFeedbackGain.Value;
                positionDemandingSettings.YFeedbackSignedGain = _yDirectionSense == DirectionSense.Positive ? _yFeedbackGain.Value : -_yFeedbackGain.Value;
            }
        }

        #endregion Public Methods

        #region Public Fields

        /// <summary>
        /// Backing field of XFeedbackGain. PutSettings reads its Value directly to build the signed
        /// gain.
        /// </summary>
        public DoubleUpDownViewModel _xFeedbackGain;

        public DoubleUpDownViewModel _yFeedbackGain;

        #endregion Public Fields

        #region Private Fields

        private DirectionSense _xDirectionSense;

        private DirectionSense _yDirectionSense;

        private Dictionary<DirectionSense, string> _directionSenses;

        #endregion Private Fields

        #region Public Properties

        public DoubleUpDownViewModel XFeedbackGain
        {
            get
            {
                return _xFeedbackGain;
            }
            set
            {
                _xFeedbackGain = value;
                RaisePropertyChanged(() => XFeedbackGain);
            }
        }

        public DoubleUpDownViewModel YFeedbackGain
        {
            get
            {
                return _yFeedbackGain;
            }
            set
            {
                _yFeedbackGain = value;
                RaisePropertyChanged(() => YFeedbackGain);
            }
        }

        public DirectionSense XDirectionSense
        {
            get
            {
                return _xDirectionSense;
            }
            set
            {
                _xDirectionSense = value;
                RaisePropertyChanged(() => XDirectionSense);
                // Changing a sense flips the sign that PutSettings writes without touching the
                // magnitude held in the gain editor.
                MarkAsModified();
            }
        }

        public DirectionSense YDirectionSense
        {
            get
            {
                return _yDirectionSense;
            }
            set
            {
                _yDirectionSense = value;
                RaisePropertyChanged(() => YDirectionSense);
                MarkAsModified();
            }
        }

        public Dictionary<DirectionSense, string> DirectionSenses
        {
            get
            {
                return _directionSenses;
            }
            set
            {
                _directionSenses = value;
                RaisePropertyChanged(() => DirectionSenses);
            }
        }
        #endregion Public Properties
    }
}

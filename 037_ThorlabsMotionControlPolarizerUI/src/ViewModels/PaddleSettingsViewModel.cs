/*
 * Edits which of up to three polarizer paddles are enabled, as one child of the settings page. The
 * paddle count given at construction decides which paddles exist. GetSettings copies the device's
 * enabled-paddle flags into three Boolean properties, and PutSettings rebuilds the flags from
 * them, dropping any paddle that does not exist. IsValid is true only after a load that found a
 * Paddles section, and the parent writes this model back only then.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.PolarizerCLI;


namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public class PaddleSettingsViewModel : PolarizerSettingsViewModel 
    {
        public PaddleSettingsViewModel(IEditableSource owner, Int32 paddleCount)
            : base(owner)
        {
            // A count of 2, for example, makes paddles 1 and 2 exist and paddle 3 not; zero or a
            // negative count makes none exist.
            Paddle1Exists = (paddleCount > 0);
            Paddle2Exists = (paddleCount > 1);
            Paddle3Exists = (paddleCount > 2);
        }

        public override void GetSettings(IPolarizerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // Cleared first so that a load that finds no Paddles section leaves the model invalid.
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            PaddleSettings paddleSettings = deviceSettings.Paddles;

            if (paddleSettings != null)
            {
                _updateOwner = false;
                PolarizerPaddleFlags paddles = paddleSettings.EnabledPaddles;

                // Flags are copied as stored, even for paddles that do not exist; PutSettings
                // filters those out again.
                Paddle1Enable = paddles.HasFlag(PolarizerPaddleFlags.PositionA);
                Paddle2Enable = paddles.HasFlag(PolarizerPaddleFlags.PositionB);
                Paddle3Enable = paddles.HasFlag(PolarizerPaddleFlags.PositionC);
                _updateOwner = true;

                ActiveSettings = paddleSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IPolarizerDeviceSettings deviceSettings)
        {
            PaddleSettings paddleSettings = deviceSettings.Paddles;

            if (paddleSettings != null)
            {
                // The mask starts empty and replaces EnabledPaddles whole, so every flag not
                // rebuilt here is cleared: with two paddles and all three boxes ticked the result
                // is PositionA | PositionB.
                PolarizerPaddleFlags paddles = (PolarizerPaddleFlags)(0);

                if (Paddle1Enable && Paddle1Exists)
                {
                    paddles |= PolarizerPaddleFlags.PositionA;
                }
                if (Paddle2Enable && Paddle2Exists)
                {
                    paddles |= PolarizerPaddleFlags.PositionB;
                }
                if (Paddle3Enable && Paddle3Exists)
                {
                    paddles |= PolarizerPaddleFlags.PositionC;
                }

                paddleSettings.EnabledPaddles = paddles;
            }
        }

        public Boolean Paddle1Exists { get; private set; }
        public Boolean Paddle2Exists { get; private set; }
        public Boolean Paddle3Exists { get; private set; }
        
        /// <summary>
        /// Each assignment raises change notification and marks the owner as modified.
        /// </summary>
        public Boolean Paddle1Enable
        {
            get { return _paddle1Enable; }
            set
            {
                _paddle1Enable = value;
                RaisePropertyChanged(() => Paddle1Enable);
                // mark the owner as modified
                _owner.MarkAsModified();
            }
        }
        public Boolean Paddle2Enable
        {
            get { return _paddle2Enable; }
            set
            {
                _paddle2Enable = value;
                RaisePropertyChanged(() => Paddle2Enable);
                // mark the owner as modified
                _owner.MarkAsModified();
            }
        }
        public Boolean Paddle3Enable
        {
            get { return _paddle3Enable; }
            set
            {
                _paddle3Enable = value;
                RaisePropertyChanged(() => Paddle3Enable);
                // mark the owner as modified
                _owner.MarkAsModified();
            }
        }

        private Boolean _paddle1Enable;
        private Boolean _paddle2Enable;
        private Boolean _paddle3Enable;
    }
}

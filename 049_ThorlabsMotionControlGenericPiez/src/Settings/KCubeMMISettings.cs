using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    /// <summary>
    /// Unlike the other wrappers, this one keeps only the item pointer and reads pData on every
    /// access, so a repointed pData is followed.
    /// </summary>
    public unsafe class KCubeMMISettings
    {
        private GenericPiezo.CKCubeMMISettingsItem* _pSettings;

        public enum KCubeJoystickMode
        {
            /// <summary>
            /// The labels differ from the member names: Velocity shows as "Adjust Voltage", Jog as
            /// "Jog Voltage" and Move as "Set Voltage".
            /// </summary>
            [StringValue("Adjust Voltage")]
            Velocity = 1,
            [StringValue("Jog Voltage")]
            Jog = 2,
            [StringValue("Set Voltage")]
            Move = 3,
        }

        public enum VoltageChangeRates
        {
            [StringValue("High")]
            High = 1,
            [StringValue("Medium")]
            Medium = 2,
            [StringValue("Low")]
            Low = 3,
        }

        public enum DirectionTypes
        {
            [StringValue("Forward")]
            Forward = 1,
            [StringValue("Reverse")]
            Reverse = 2,
        }

        public KCubeMMISettings(GenericPiezo.CKCubeMMISettingsItem* pSettings)
        {
            _pSettings = pSettings;
        }

        public KCubeMMISettings(System.IntPtr pSettings)
        {
            // Lets callers holding only an IntPtr build the wrapper; the pointer must address a
            // CKCubeMMISettingsItem.
            _pSettings = (GenericPiezo.CKCubeMMISettingsItem*)pSettings.ToPointer();
        }

        public KCubeJoystickMode JoystickMode
        {
            get 
            { 
                return (KCubeJoystickMode)(_pSettings->pData->joystickMode); 
            }

            set
            {
                _pSettings->pData->joystickMode= (short)value;
            }
        }

        public string JoystickModeStr
        {
            get
            {
                // A native value outside 1 to 3 still casts, leaving a mode with no label.
                KCubeJoystickMode mode = (KCubeJoystickMode)(_pSettings->pData->joystickMode);
                return mode.GetStringValue();
            }
        }

    }
}

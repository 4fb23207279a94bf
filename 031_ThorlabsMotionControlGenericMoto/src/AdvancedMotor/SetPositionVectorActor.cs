/*
 * Defines parameter definitions for a three-channel position vector. Each instance is bound to a
 * channel number that selects which UseChannel flag or Position field it reads and writes.
 * SetPositionVectorFunction converts between stored millimetre positions and displayed values with
 * FromMM and ToMM. Its UpdateSettings recomputes the allowed range and step from the motor's
 * physical and rotation settings, then raises ActorSettingsChanged. The position definition starts
 * disabled, and while disabled its Description returns an explanatory message.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public partial class UseChannelVectorFunction : FunctionParameterBoolDefinition<ISetPositionVectorFunction>
    {
        private short _channel;

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetValue(ISetPositionVectorFunction functionParameter)
        {
            // Channels outside 1–3 read as false.
            switch (_channel)
            {
                case 1:
                    return functionParameter.UseChannel1;
                case 2:
                    return functionParameter.UseChannel2;
                case 3:
                    return functionParameter.UseChannel3;
            }
            return false;
        }

        /// <summary>
        /// A write to a channel outside 1–3 matches no case and is dropped.
        /// </summary>
        public override void SetValue(ISetPositionVectorFunction functionParameter, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            switch (_channel)
            {
                case 1:
                    functionParameter.UseChannel1 = value;
                    break;

                case 2:
                    functionParameter.UseChannel2 = value;
                    break;

                case 3:
                    functionParameter.UseChannel3 = value;
                    break;
                default:
                    break;
            }
        }
    }

    public class SetPositionVectorFunction : MotorFunctionParameterDefinition<ISetPositionVectorFunction>
    {
        IGenericDeviceCLI _device;
        private short _channel;

        /// <summary>
        /// Starts with IsEnabled false, so Description returns the unavailable-channel message
        /// until IsEnabled is set.
        /// </summary>
        public SetPositionVectorFunction(IGenericDeviceCLI device, short channel, string shortName, string longName)
            : base(shortName, longName, 0)
        {
            _device = device;
            _channel = channel;
            IsEnabled = false;
        }

        /// <summary>
        /// Unlike the UseChannel definition, an unknown channel falls back to Position1, so channel
        /// 0 or 4 behaves like channel 1.
        /// </summary>
        public override decimal GetValue(ISetPositionVectorFunction functionParameter)
        {
            switch (_channel)
            {
                case 1:
                    return FromMM(functionParameter.Position1);
                case 2:
                    return FromMM(functionParameter.Position2);
                case 3:
                    return FromMM(functionParameter.Position3);
            }
            return FromMM(functionParameter.Position1);
        }

        /// <summary>
        /// A write uses the same fallback: any channel other than 2 or 3 writes Position1.
        /// </summary>
        public override void SetValue(ISetPositionVectorFunction functionParameter, decimal value)
        {
            switch (_channel)
            {
                case 1:
                    functionParameter.Position1 = ToMM(value);
                    break;

                case 2:
                    functionParameter.Position2 = ToMM(value);
                    break;

                case 3:
                    functionParameter.Position3 = ToMM(value);
                    break;
                default:
                    functionParameter.Position1 = ToMM(value);
                    break;
            }
        }

        public override void UpdateSettings(MotorDeviceSettings motorSettings)
        {
            // These extremes of the device-unit integer range are used only in RotationalUnlimited
            // mode, where they are converted into real lengths to serve as the bounds.
            int MinPosition = int.MinValue;
            int MaxPosition = int.MaxValue;

            base.UpdateSettings(motorSettings);
            PhysicalSettings physicalSettings = motorSettings.Physical;

            // Determine whether this is a true Linear Motor or if this a rotational motor being operated in a Linear Range.
            RotationSettings.RotationModes rotationMode = RotationSettings.RotationModes.LinearRange;

            // Only rotational stages consult Rotation.RotationMode; any other travel mode is
            // treated as LinearRange.
            if (motorSettings.Physical.TravelMode == PhysicalSettings.TravelModes.Rotational)
            {
                rotationMode = motorSettings.Rotation.RotationMode;
            }

            switch (rotationMode)
            {
                case (RotationSettings.RotationModes.LinearRange):
                    MinValue = FromMM(physicalSettings.MinPosUnit);
                    MaxValue = FromMM(physicalSettings.MaxPosUnit);
                    break;

                case (RotationSettings.RotationModes.RotationalUnlimited):
                    // If the device is not a GenericAdvancedMotorCLI, MinValue and MaxValue keep
                    // whatever values they already had.
                    GenericAdvancedMotorCLI advanceMotor = _device as GenericAdvancedMotorCLI;

                    if (advanceMotor != null)
                    {
                        DeviceUnitConverter converter = advanceMotor.UnitConverter;

                        // Unlimited Mode doesn't have limits.  Instead, this Actor's extremes are set to the Integer maximums.

                        // Re-calculate the MinPosition
                        decimal tempPosition = converter.DeviceUnitToReal(MinPosition, DeviceUnitConverter.UnitType.Length, false);
                        MinValue = FromMM(tempPosition);

                        // Re-calculate the MaxPosition
                        tempPosition = converter.DeviceUnitToReal(MaxPosition, DeviceUnitConverter.UnitType.Length, false);
                        MaxValue = FromMM(tempPosition);
                    }
                    break;

                // Any other rotation mode takes its bounds from the physical MinPosUnit and
                // MaxPosUnit, the same way LinearRange does.
                default:
                    MinValue = FromMM(physicalSettings.MinPosUnit);
                    MaxValue = FromMM(physicalSettings.MaxPosUnit);
                    break;
            }

            // Step is recomputed after the new range is set, so it follows the new span. The event
            // then passes the current Units() and Factor() to listeners.
            Step = Utility.GetBestStep(MinValue, MaxValue, 100, false);
            raise_ActorSettingsChanged(this, new ActorSettingsChangedEventArgs(Units(), Factor()));
        }

        public override string Description
        {
            get
            {
                if (this.IsEnabled)
                {
                    return base.Description;
                }
                
                return "Channel is not available. If you require this channel ensure an actuator is plugged in and that the channel is loaded in Kinesis.";
            }
        }
    }
}

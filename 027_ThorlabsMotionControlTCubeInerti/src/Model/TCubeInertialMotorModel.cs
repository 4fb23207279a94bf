/*
 * Presents a T-Cube inertial motor to the UI as a device model holding one channel wrapper for
 * each of its four channels. Settings, configuration and status calls first check the device, then
 * report any DeviceException and return null or false instead of throwing. PopulateHidInputs
 * registers joystick actions with the shared HidActionManager. The select actions set the targeted
 * channel that the targeted zero, jog and drive actions use. Continuous drives record an active
 * channel, which Stop halts and clears, and while one is recorded no further jog starts.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;


using DevInfo = Thorlabs.MotionControl.DeviceManagerCLI.SingleDeviceInfo;
using MotorChannel = Thorlabs.MotionControl.TCube.InertialMotorCLI.InertialMotorStatus.MotorChannels;

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.Model
{
    /// <summary>
    /// Device model for the inertial motor; the base class supplies verification, error reporting
    /// and device-info helpers used throughout.
    /// </summary>
    public class TCubeInertialMotorModel : GenericDeviceModel
    {
        /// <summary>
        /// The one device object behind Device, Controller, BaseDevice and every channel wrapper.
        /// </summary>
        private readonly TCubeInertialMotor _inertialMotor;

        public TCubeInertialMotorModel(TCubeInertialMotor inertialMotor)
        {
            _inertialMotor = inertialMotor;

            // Only these four keys are ever added, so the indexer and every private action can
            // look up only Channel1 to Channel4; any other key throws KeyNotFoundException.
            _channels.Add(MotorChannel.Channel1, new InertialMotorChannel(_inertialMotor, MotorChannel.Channel1));
            _channels.Add(MotorChannel.Channel2, new InertialMotorChannel(_inertialMotor, MotorChannel.Channel2));
            _channels.Add(MotorChannel.Channel3, new InertialMotorChannel(_inertialMotor, MotorChannel.Channel3));
            _channels.Add(MotorChannel.Channel4, new InertialMotorChannel(_inertialMotor, MotorChannel.Channel4));
        }

        public TCubeInertialMotor InertialMotor { get { return _inertialMotor; } }

        /// <summary>
        /// Returns the channel wrapper built in the constructor for the given channel.
        /// </summary>
        public InertialMotorChannel this[MotorChannel index]
        {
            get { return _channels[index]; }
        }

        /// <summary>
        /// Set by Jog only when the channel's jog mode is continuous, and cleared by Stop; while it
        /// has a value, Jog starts no new movement on any channel.
        /// </summary>
        private MotorChannel? _activeChannel;
        /// <summary>
        /// Set only by TargetChannel from the joystick select actions; until the first selection,
        /// the targeted Zero, JogStep and JogContinuous return false without touching the device.
        /// </summary>
        private MotorChannel? _targetedChannel;

        private Dictionary<MotorChannel,InertialMotorChannel> _channels = new Dictionary<MotorChannel, InertialMotorChannel>();

        /// <summary>
        /// Requires a connected device, not just a present one; the settings are written before the
        /// actors are updated from the same object, and a DeviceException is reported rather than
        /// rethrown.
        /// </summary>
        public void SetSettings(DeviceSettings deviceSettings, bool persist)
        {
            try
            {
                VerifyDeviceConnected(GetCurrentMethod());

                Device.SetSettings(deviceSettings,persist);
                Device.UpdateActors(deviceSettings);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
            }
        }

        /// <summary>
        /// Returns null when verification or the device call raises a DeviceException, so callers
        /// must check the result.
        /// </summary>
        public InertialMotorConfiguration GetInertialMotorConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            try
            {
                VerifyDevice(GetCurrentMethod());

                return Device.GetInertialMotorConfiguration(deviceID, startupSettingsMode);
            }
            catch (DeviceException ex)
            {
                ReportDeviceExceptions(ex);
                return null;
            }

        }

        /// <summary>
        /// Yields null instead of throwing when the device fails verification.
        /// </summary>
        public ThorlabsInertialMotorSettings InertialMotorDeviceSettings
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());

                    return Device.InertialMotorDeviceSettings;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Reports false both when the settings are unknown and when the device check fails, so
        /// false alone does not tell the two apart.
        /// </summary>
        public bool IsSettingsKnown
        {
            get
            {
                try
                {
                    VerifyDevice(GetCurrentMethod());

                    return Device.IsSettingsKnown;
                }
                catch (DeviceException ex)
                {
                    ReportDeviceExceptions(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// BaseDevice, Device and Controller all return the same motor object through different
        /// interfaces.
        /// </summary>
        public override IGenericDeviceCLI BaseDevice
        {
            get
            {
                return Device;
            }
        }

        public IInertialMotor Device
        {
            get
            {
                return _inertialMotor;
            }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get
            {
                return _inertialMotor;
            }
        }

        public override void FetchDeviceInfo()
        {
            // The "as" cast leaves DeviceInfo null if the returned info is not a SingleDeviceInfo,
            // before the serial number check runs on it.
            DeviceInfo = GetDeviceInfo(DeviceInfoType.ControllerInfo) as DevInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }

        public DevInfo DeviceInfo { get; private set; }

        /// <summary>
        /// Acts only on the channel Jog recorded, not on the one a joystick action named, and
        /// returns true even when nothing was moving.
        /// </summary>
        private bool Stop()
        {
            if (_activeChannel.HasValue)
            {
                if (_channels[_activeChannel.Value].IsMoving)
                {
                    // Passes 100 to the channel's Stop; the active channel is cleared afterwards
                    // whether or not it was still moving.
                    _channels[_activeChannel.Value].Stop(100);
                }
                _activeChannel = null;
            }
            return true;
        }

        private bool Jog(MotorChannel channel, InertialMotorJogDirection direction)
        {
            bool retVal = true;
            // A jog is issued only when the device reports no motion and no continuous jog is
            // recorded as active; otherwise the request is dropped silently.
            if ((!retVal) || (!Device.IsMoving()) && (!_activeChannel.HasValue))
            {
                //jog direction
                _channels[channel].Jog(direction);  

                //see if jog mode is continuous
                if (Device.GetJogParameters(channel).JogMode == InertialMotorJogMode.Continuous)
                {
                    // Stepped jogs are not recorded, so after one ends, the next jog is held back
                    // only while the device still reports motion.
                    _activeChannel = channel;
                }
            }
            // Stays true whether or not a jog was issued.
            return retVal;

        }

        private bool JogStep(MotorChannel channel, InertialMotorJogDirection direction)
        {
            JogParams joggingParams;

            // If the channel is in continuous mode, it is switched to stepped, and the new
            // parameters are written to both the device and the channel wrapper before jogging.
            joggingParams = _channels[channel].GetJogParams();
            if (joggingParams.JogMode != InertialMotorJogMode.Stepped)
            {
                joggingParams.JogMode = InertialMotorJogMode.Stepped;
                Device.SetJogParameters(channel, joggingParams);
                _channels[channel].SetJogParams(joggingParams);
            }

            return Jog(channel, direction);
        }

        private bool JogStep(InertialMotorJogDirection direction)
        {
            // Short-circuits to false when no channel has been targeted.
            return _targetedChannel.HasValue && JogStep(_targetedChannel.Value, direction);
        }

        private bool JogContinuous(MotorChannel channel, InertialMotorJogDirection direction)
        {
            JogParams joggingParams;

            // Mirrors JogStep: forces continuous mode on device and wrapper when needed, so Jog
            // then records this channel as active.
            joggingParams = _channels[channel].GetJogParams();
            if (joggingParams.JogMode != InertialMotorJogMode.Continuous)
            {
                joggingParams.JogMode = InertialMotorJogMode.Continuous;
                Device.SetJogParameters(channel, joggingParams);
                _channels[channel].SetJogParams(joggingParams);
            }

            return Jog(channel, direction);
        }

        private bool JogContinuous(InertialMotorJogDirection direction)
        {
            return _targetedChannel.HasValue && JogContinuous(_targetedChannel.Value, direction);
        }


        /// <summary>
        /// Zeroes the channel's position counter through its wrapper; returns true whatever the
        /// device does.
        /// </summary>
        private bool Zero(MotorChannel channel)
        {
            _channels[channel].ZeroPosition();

            return true;
        }

        private bool Zero()
        {
            return _targetedChannel.HasValue && Zero(_targetedChannel.Value);
        }

        /// <summary>
        /// Only records the choice; the next targeted action reads it, and it persists until
        /// another select action replaces it.
        /// </summary>
        private bool TargetChannel(MotorChannel channel)
        {
            _targetedChannel = channel;

            return true;
        }

        public override void PopulateHidInputs(string deviceID)
        {
            // The base registration runs first, then this device's actions are added to the same
            // singleton manager under the given device ID.
            base.PopulateHidInputs(deviceID);

            HidActionManager actionManager = HidActionManager.Instance();
            //Add FireAction to map
            actionManager.AddAction(new FireAction(deviceID, "Select Channel1", () => TargetChannel(MotorChannel.Channel1)),"Fire 4");
            actionManager.AddAction(new FireAction(deviceID, "Select Channel2", () => TargetChannel(MotorChannel.Channel2)),"Fire 5");
            actionManager.AddAction(new FireAction(deviceID, "Select Channel3", () => TargetChannel(MotorChannel.Channel3)),"Fire 6");
            actionManager.AddAction(new FireAction(deviceID, "Select Channel4", () =>TargetChannel(MotorChannel.Channel4)),"Fire 7");

            actionManager.AddAction(new FireAction(deviceID, "Zero Targeted Channel", Zero), "Fire 1");
            actionManager.AddAction(new FireAction(deviceID, "Zero Channel1", () => Zero(MotorChannel.Channel1)), null);
            actionManager.AddAction(new FireAction(deviceID, "Zero Channel2", () => Zero(MotorChannel.Channel2)), null);
            actionManager.AddAction(new FireAction(deviceID, "Zero Channel3", () => Zero(MotorChannel.Channel3)), null);
            actionManager.AddAction(new FireAction(deviceID, "Zero Channel4", () => Zero(MotorChannel.Channel4)), null);

            // Targeted jogs use JogStep, so they can switch the channel from continuous to stepped
            // mode.
            actionManager.AddAction(new FireAction(deviceID, "Jog Targeted Channel (forward)", () => JogStep(InertialMotorJogDirection.Forward)), "Fire 2");
            actionManager.AddAction(new FireAction(deviceID, "Jog Targeted Channel (reverse)", () => JogStep(InertialMotorJogDirection.Reverse)), "Fire 3");
            actionManager.AddAction(new FireAction(deviceID, "Jog Ch1 (forward)", () => JogStep(MotorChannel.Channel1, InertialMotorJogDirection.Forward)), null);
            actionManager.AddAction(new FireAction(deviceID, "Jog Ch1 (reverse)", () => JogStep(MotorChannel.Channel1, InertialMotorJogDirection.Reverse)), null);
            actionManager.AddAction(new FireAction(deviceID, "Jog Ch2 (forward)", () => JogStep(MotorChannel.Channel2, InertialMotorJogDirection.Forward)), null);
            actionManager.AddAction(new FireAction(deviceID, "Jog Ch2 (reverse)", () => JogStep(MotorChannel.Channel2, InertialMotorJogDirection.Reverse)), null);
            actionManager.AddAction(new FireAction(deviceID, "Jog Ch3 (forward)", () => JogStep(MotorChannel.Channel3, InertialMotorJogDirection.Forward)), null);
            actionManager.AddAction(new FireAction(deviceID, "Jog Ch3 (reverse)", () => JogStep(MotorChannel.Channel3, InertialMotorJogDirection.Reverse)), null);
            actionManager.AddAction(new FireAction(deviceID, "Jog Ch4 (forward)", () => JogStep(MotorChannel.Channel4, InertialMotorJogDirection.Forward)), null);
            actionManager.AddAction(new FireAction(deviceID, "Jog Ch4 (reverse)", () => JogStep(MotorChannel.Channel4, InertialMotorJogDirection.Reverse)), null);

            // Each press action pairs a continuous drive with Stop, which halts whichever channel
            // Jog recorded as active rather than the channel this action named.
            actionManager.AddAction(new PressAction(deviceID, "Drive Targeted Channel (forward)", () => JogContinuous(InertialMotorJogDirection.Forward), Stop), "Hold Button 1");
            actionManager.AddAction(new PressAction(deviceID, "Drive Targeted Channel (reverse)", () => JogContinuous(InertialMotorJogDirection.Reverse), Stop), "Hold Button 2");
            actionManager.AddAction(new PressAction(deviceID, "Drive Ch1 (forward)", () => JogContinuous(MotorChannel.Channel1, InertialMotorJogDirection.Forward), Stop), null);
            actionManager.AddAction(new PressAction(deviceID, "Drive Ch1 (reverse)", () => JogContinuous(MotorChannel.Channel1, InertialMotorJogDirection.Reverse), Stop), null);
            actionManager.AddAction(new PressAction(deviceID, "Drive Ch2 (forward)", () => JogContinuous(MotorChannel.Channel2, InertialMotorJogDirection.Forward), Stop), null);
            actionManager.AddAction(new PressAction(deviceID, "Drive Ch2 (reverse)", () => JogContinuous(MotorChannel.Channel2, InertialMotorJogDirection.Reverse), Stop), null);
            actionManager.AddAction(new PressAction(deviceID, "Drive Ch3 (forward)", () => JogContinuous(MotorChannel.Channel3, InertialMotorJogDirection.Forward), Stop), null);
            actionManager.AddAction(new PressAction(deviceID, "Drive Ch3 (reverse)", () => JogContinuous(MotorChannel.Channel3, InertialMotorJogDirection.Reverse), Stop), null);
            actionManager.AddAction(new PressAction(deviceID, "Drive Ch4 (forward)", () => JogContinuous(MotorChannel.Channel4, InertialMotorJogDirection.Forward), Stop), null);
            actionManager.AddAction(new PressAction(deviceID, "Drive Ch4 (reverse)", () => JogContinuous(MotorChannel.Channel4, InertialMotorJogDirection.Reverse), Stop), null);
        }


    }
}

/*
 * Provides the device class for stepper motors built into their stages. Three device prefixes are
 * registered with the device factory, and CreateDevice maps each one to its stage subclass.
 * Connect opens motor channel 1 and then installs a fixed set of named motion actors. Settings and
 * configuration are chosen per device type: the cage rotator subclass overrides the settings type,
 * and the potentiometer block can be read, or reset by subclasses, once the core state machine has
 * been checked.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsCLI
{
    /// <summary>
    /// A stepper motor built into its stage: a single motor channel with a potentiometer.
    /// The device prefix says which stage it is.
    /// </summary>
    public class IntegratedStepperMotor : GenericAdvancedMotorCLI
    {
        public const int DevicePrefixLongTravelStage = 45;

        public const int DevicePrefixLabJack = 49;

        public const int DevicePrefixCageRotator = 55;


        /// <summary>
        /// Protected, so instances come from CreateDevice or from the subclasses.
        /// </summary>
        protected IntegratedStepperMotor(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefixLongTravelStage, DevicePrefixLabJack, DevicePrefixCageRotator };
        }

        public static List<int> RegisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.RegisterDevice(devicePrefix, CreateDevice);
            }
            return list;
        }

        public static List<int> UnregisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.UnregisterDevice(devicePrefix);
            }
            return list;
        }

        /// <summary>
        /// Any prefix other than the three constants yields a plain IntegratedStepperMotor. For
        /// example, 55 gives CageRotator and 49 gives LabJack.
        /// </summary>
        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            switch (devicePrefix)
            {
                case DevicePrefixCageRotator:
                    return new CageRotator(serialNo);
                case DevicePrefixLabJack:
                    return new LabJack(serialNo);
                case DevicePrefixLongTravelStage:
                    return new LongTravelStage(serialNo);
            }
            return new IntegratedStepperMotor(serialNo);
        }

        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // The motor is always opened on channel 1, matching the single channel of these
            // devices.
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, 1));
            // A new collection replaces any earlier one, so calling Connect again installs a fresh
            // set of actors bound to this device. Each actor is stored under the key name used to
            // look it up.
            _functionActorCollection = new FunctionActorCollection();
            _functionActorCollection.SetFunctionActor("Home", new HomeActor(this));
            _functionActorCollection.SetFunctionActor("MoveTo", new MoveToActor(this));
            _functionActorCollection.SetFunctionActor("MoveRelative", new MoveRelativeActor(this));
            _functionActorCollection.SetFunctionActor("Jog", new JogActor(this));
            _functionActorCollection.SetFunctionActor("Stop", new StopMoveActor(this));
            _functionActorCollection.SetFunctionActor("Wait", new WaitActor(this));
        }

        /// <summary>
        /// startupSettingsMode is not used; DeviceTypeNo is passed on so that the settings factory
        /// is registered for this device's type.
        /// </summary>
        public override MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            return new IntegratedStepperMotorConfiguration(serialNo, (uint)DeviceTypeNo);
        }

        protected override MotorDeviceSettings GetCurrentMotorSettings(MotorConfiguration configuration)
        {
            // Subclasses can override this to read a richer settings type, as CageRotator does.
            return configuration.GetCurrentDeviceSettings<ThorlabsIntegratedStepperMotorSettings>();
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus => ThorlabsConnectionManager.CommsStatusType.OK;

        public override ThorlabsConnectionManager.DeviceTypes DeviceType => ThorlabsConnectionManager.DeviceTypes.SingleDevice;

        public PotentiometerParameters_DeviceUnit GetPotentiometerParams_DeviceUnit()
        {
            // The state machine is verified before the potentiometer blocks are read; 1 is passed
            // here and 2 in ResetStageParameters.
            VerifyCoreStateMachine(1);
            return GetPotentiometerBlocks();
        }

        /// <summary>
        /// Puts the stage parameters back to their defaults.
        /// </summary>
        protected void ResetStageParameters()
        {
            VerifyCoreStateMachine(2);
            // A default-constructed PotentiometerParameters_DeviceUnit is written, which replaces
            // all of the potentiometer blocks.
            SetPotentiometerBlocks(new PotentiometerParameters_DeviceUnit());
        }
    }

    public class CageRotator : IntegratedStepperMotor
    {
        /// <summary>
        /// protected internal: the factory in this assembly can create it, and outside code must go
        /// through DeviceFactory.
        /// </summary>
        protected internal CageRotator(string serialNo)
            : base(serialNo)
        {
        }

        protected override MotorDeviceSettings GetCurrentMotorSettings(MotorConfiguration configuration)
        {
            // The cage rotator reads CageRotatorMotorSettings, which adds hardware triggering to
            // the integrated settings.
            return configuration.GetCurrentDeviceSettings<CageRotatorMotorSettings>();
        }

        public void ResetStageToDefaults()
        {
            // Makes the protected reset public for the cage rotator only.
            ResetStageParameters();
        }
    }

    public class LabJack : IntegratedStepperMotor
    {
        protected internal LabJack(string serialNo)
            : base(serialNo)
        {
        }
    }

    public class LongTravelStage : IntegratedStepperMotor
    {
        protected internal LongTravelStage(string serialNo)
            : base(serialNo)
        {
        }
    }

    /// <summary>
    /// The configuration of an integrated stepper motor of the given device type.
    /// </summary>
    public class IntegratedStepperMotorConfiguration : MotorConfiguration
    {
        public IntegratedStepperMotorConfiguration(string serialNo, uint deviceTypeID)
            : base(serialNo)
        {
            // Registers the integrated stepper settings factory for the given device type before
            // its settings are used; the base constructor takes the serial number.
            PrivateInternal.Motor.IntegratedStepperMotorSettingsCollection.RegisterDeviceSettingsFactory(deviceTypeID);
        }
    }
}

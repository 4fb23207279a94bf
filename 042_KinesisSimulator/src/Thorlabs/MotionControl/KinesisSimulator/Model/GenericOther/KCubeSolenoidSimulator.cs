/*
 * Seeds a solenoid bay's stored display, trigger and operating-mode values, then runs the base
 * initialization.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class KCubeSolenoidSimulator : SolenoidSimulator
    {
        public KCubeSolenoidSimulator(long deviceID, int deviceType, byte deviceAddress, SolenoidDevice solenoid)
            : base(deviceID, deviceType, deviceAddress, solenoid, 1)

        {
           
        }

        /// <summary>
        /// The values are written before base.InitializeSimulation runs. The base call's result is
        /// discarded, and true is always returned.
        /// </summary>
        public override bool InitializeSimulation(long deviceID, string actuator)
        {
            // Set intial values    

            // configure display
            Device.UpdateData(DeviceConstants.Getters.HW_GET_MMI_PARAMS, DeviceAddress,
                new MMIParameters
                {
                    DisplayIntensity = 60,
                    DisplayTimeout = 10,
                    DisplayDimIntensity = 2
                }
                );
            // configure trigger

            Device.UpdateData(DeviceConstants.Getters.HW_TRIGGERCONFIGURATION_GET, DeviceAddress,
                new TriggerConfigParameters
                {
                    Trigger1Mode = TriggerPortModes.TrigDisabled,
                    Trigger2Mode = TriggerPortModes.TrigDisabled,
                    Trigger1Polarity = TriggerPortPolaritys.TrigPolarityHigh,
                    Trigger2Polarity = TriggerPortPolaritys.TrigPolarityHigh
                }
            );

            // Stores operating mode 2 as a ushort under SD_GET_OPERATINGMODE for this bay, so
            // later reads of that getter return it.
            Device.UpdateData(DeviceConstants.Getters.SD_GET_OPERATINGMODE, DeviceAddress, (ushort)2);

            // Runs after the writes above, so any value the base writes to the same getters
            // replaces the ones set here.
            base.InitializeSimulation(deviceID, actuator);
            
            return true;
        }
    }

}

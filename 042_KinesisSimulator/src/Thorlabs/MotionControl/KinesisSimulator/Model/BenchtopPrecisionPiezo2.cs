/*
 * Simulates a two-channel benchtop precision piezo controller that reports device type 95. It
 * registers the same extra piezo commands as the single-channel model. It builds one core device
 * simulation under key 80, plus one precision piezo simulation per channel under keys 33 and 34.
 * Handlers reach the right simulation through the destination passed with each message.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class BenchtopPrecisionPiezo2 : BenchtopPiezo
    {
        public BenchtopPrecisionPiezo2(long deviceID, string serialNumber) : 
            base(DeviceTypeName, deviceID, serialNumber, 2,3)
        {
        }

        public static int DeviceTypeID => 95;
        public static string DeviceTypeName => "PPC102 Precision Piezo";

        public override int DeviceType => DeviceTypeID;

        /// <summary>
        /// The base handlers are registered first. The status acknowledgement and zero actions then
        /// look up the piezo simulation for the message destination. The two channel-aware
        /// getter/setter registrations cover output voltage and EEPROM parameters.
        /// </summary>
        protected override void  InitializeCommandHandlers()
        {
 	         base.InitializeCommandHandlers();
        
            // PZ_ACK_PZSTATUSUPDATE
            AddAction(DeviceConstants.Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) => GetSimulation<PiezoSimulator>(destination).AckStatus(cmd));

            // PZ_SET_ZERO
            AddAction(DeviceConstants.Commands.PZ_SET_ZERO, (cmd, destination, bytes) => GetSimulation<PiezoSimulator>(destination).SimulateZero(cmd));
            
            AddGetterSetterWithChannel(
                DeviceConstants.Getters.PZ_REQ_OUTPUTVOLTAGE,
                DeviceConstants.Setters.PZ_SET_OUTPUTVOLTAGE,
                DeviceConstants.Requests.PZ_GET_OUTPUTVOLTAGE);

            AddGetterSetterWithChannel(
             DeviceConstants.Getters.PZ_GET_EEPROMPARAMS,
             DeviceConstants.Setters.PZ_SET_EEPROMPARAMS,
             DeviceConstants.Requests.PZ_REQ_EEPROMPARAMS);
        }

        /// <summary>
        /// The core simulation carries the controller-level header with this model's type name.
        /// Each channel simulation gets a header keyed by its own channel number and the
        /// single-unit description.
        /// </summary>
        protected override bool InitializeSimulators()
        {
            CoreDeviceSimulator coreDevice = new CoreDeviceSimulator(DeviceID, DeviceType,
                80, this);
            coreDevice.PopulateHeader(17, (uint)DeviceID, "PPC102",
                18, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion,0,0, 2);

            if (coreDevice.InitializeSimulation(DeviceID))
                AddSimulation(80, coreDevice);

            // The byte loop runs for 33 and 34 inclusive, giving two channel simulations. Each one
            // is registered under its channel number only if its InitializeSimulation succeeds.
            for (byte channel = 33; channel <= 34; ++channel)
            {
                var piezodrive = new PrecisionPiezoSimulator(DeviceID, DeviceType, channel, this);

                piezodrive.PopulateHeader((byte)channel, (uint)DeviceID, "PPC102", 18, new DeviceVersion((byte)HardwareVersion, 0, 1),"PPC001 Precision Piezo Unit", (ushort)HardwareVersion,0,0, 1);

                if (piezodrive.InitializeSimulation(DeviceID))
                    AddSimulation(channel, piezodrive);
            }
            // One core simulator plus two channels should give 3; any fewer means an
            // InitializeSimulation call failed and startup is reported as failed.
            return SimulatorCount == 3;
        }
    }
}

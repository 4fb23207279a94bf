/*
 * Simulates a single-channel benchtop precision piezo controller that reports device type 44. Its
 * command handlers are added after the inherited ones. They route status acknowledgements and zero
 * requests to the piezo simulation chosen by the message destination. InitializeSimulators creates
 * one precision piezo simulation, registered under key 80.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class BenchtopPrecisionPiezo1 : BenchtopPiezo
    {
        public BenchtopPrecisionPiezo1(long deviceID, string serialNumber) : 
            base(DeviceTypeName, deviceID, serialNumber, 1,3)
        {
        }

        public static int DeviceTypeID => 44;
        public static string DeviceTypeName => "PPC001 Precision Piezo";

        public override int DeviceType => DeviceTypeID;

        /// <summary>
        /// The base handlers are registered first, then these are added. The two
        /// AddGetterSetterWithChannel calls each pair a getter, a setter and a request code, one
        /// set for output voltage and one for EEPROM parameters.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
 	         base.InitializeCommandHandlers();

            // PZ_ACK_PZSTATUSUPDATE
            AddAction(DeviceConstants.Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) => GetSimulation<PiezoSimulator>(destination).AckStatus(cmd));

            //PZ_SET_ZERO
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
        /// The simulation is added only when InitializeSimulation succeeds, so the method returns
        /// true only once that single simulation is registered.
        /// </summary>
        protected override bool InitializeSimulators()
        {
            var piezodrive = new PrecisionPiezoSimulator(DeviceID, DeviceType, 80, this);

            piezodrive.PopulateHeader(80,(uint)DeviceID, "PPC001", 18,new DeviceVersion((byte)HardwareVersion,0,1), "PPC001 Precision Piezo Unit", (ushort)HardwareVersion,0,0, 1);

            if (piezodrive.InitializeSimulation(DeviceID))
                AddSimulation(80, piezodrive);

            return SimulatorCount == 1;
        }
    }
}

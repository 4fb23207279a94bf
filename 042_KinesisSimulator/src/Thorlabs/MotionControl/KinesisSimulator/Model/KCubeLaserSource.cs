/*
 * Simulates a laser source cube on top of GenericLaserSource. The constructor adds three
 * device-wide parameters to ParameterStore2, and InitializeCommandHandlers adds an
 * interlock/EEPROM getter-setter pair after the base handlers. InitializeSimulators builds a
 * single KCubeLaserSourceSimulator at the channel-base destination.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class KCubeLaserSource : GenericLaserSource
    {
        #region Properties

        public static int DeviceTypeID { get { return 0x38; } }

        public static string DeviceTypeName { get { return "KLSnnn Laser Source"; } }

        public override int DeviceType { get { return DeviceTypeID; } }

        #endregion

        #region Constructor

        public KCubeLaserSource(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
            : base(simulationTypeID, DeviceTypeName, deviceID, serialNumber)
        {
            // These parameters take no channel byte, so they are added as a plain list rather than
            // as parameter/channel pairs.
            ParameterStore2.AppendSubStore(new List<DeviceConstants.SubParameters>
            {
                DeviceConstants.SubParameters.Parameter10,  //Power 
                DeviceConstants.SubParameters.Parameter12,  //POWER_CTRL_MODE 
                DeviceConstants.SubParameters.Parameter14   //CURNT_CTRL_MODE
            });
        }

        #endregion

        #region Initialization

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();

            // Pairs the interlock getter with the EEPROM setter and request. It is registered
            // after the base handlers.
            AddGetterSetter(DeviceConstants.Getters.MOT_ENGAGE_MOVE_INTERLOCKS_EX, DeviceConstants.Setters.MOT_SET_EEPROMPARAMS, DeviceConstants.Requests.MOT_GET_EEPROMPARAMS);
        }

        protected override bool InitializeSimulators()
        {
            KCubeLaserSourceSimulator sim = new KCubeLaserSourceSimulator(DeviceID, DeviceType, (byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, this);
            sim.PopulateHeader((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, (uint)DeviceID, "KLSnnn", 0x0015, new GenericModules.DeviceVersion((byte)HardwareVersion, 0x00, 0x01), DeviceTypeName, (ushort)HardwareVersion, 0x0000, 0x0000, 0x1);
            // The simulator is registered only when initialization succeeds. The count check below
            // then reports whether that happened.
            if (sim.InitializeSimulation(DeviceID))
            {
                AddSimulation((byte)GenericDeviceBase.DestinationFilter.CHANNEL_BASE, sim);
            }
            // True only if exactly one simulation is registered.
            return SimulatorCount == 1;
        }
        #endregion
    }
}

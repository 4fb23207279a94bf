/*
 * Abstract base for paddle polarizer controllers; subclasses supply the product name and paddle
 * count. Jog, home, absolute move, stop and EEPROM commands are routed to the PolarizerSimulator
 * for the message's destination. Position counter and polarizer parameters use
 * getter/setter/request entries. Status update requests work differently: they are answered from
 * per-channel byte arrays cached by SetStatusData. A request is answered only once data for that
 * channel has been stored. GetSimulator and Jog let other code drive the simulator at address 0x50
 * directly.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    using System.Collections.Generic;
    using GenericModules;
    using GenericOther;
    using Transport;

    public abstract class Polarizer : GenericModules.GenericDeviceType1
    {
        public static int DeviceTypeID
        {
            get { return 0x26; }
        }

        public string ProductName { get; set; }

        /// <summary>
        /// Cached status replies keyed by channel: only 0x1, 0x2 and 0x4 are accepted. A null entry
        /// means no status has been stored, so requests for that channel get no reply.
        /// </summary>
        private Dictionary<short, byte[]> _statusData = new Dictionary<short, byte[]> { { 0x1, null }, { 0x2, null }, { 0x4, null } };


        protected Polarizer(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string deviceTypeName, string serialNumber, ushort paddles) :
            base(DeviceConstants.ModelTypes.Polarizer, simulationTypeID, deviceTypeName, deviceID, serialNumber, 1, 1, 1, new List<int>() { 1, 2, 3 }, new TransportInfo(SimulationServer.CommsModeType.PipeServer))
        {
            // PaddleCount is written into the simulator header by InitializeSimulators.
            PaddleCount = paddles;
        }

        public ushort PaddleCount { get; private set; }

        public override int DeviceType
        {
            get { return DeviceTypeID; }
        }

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            AddAction(DeviceConstants.Commands.MOT_MOVE_JOG, (cmd, destination, bytes) => { return GetSimulation<PolarizerSimulator>(destination).MoveJog(cmd, bytes); }); // move jog
            AddAction(DeviceConstants.Commands.MOT_MOVE_HOME, (cmd, destination, bytes) => { return GetSimulation<PolarizerSimulator>(destination).Home(cmd, bytes); }); // home
            AddAction(DeviceConstants.Commands.MOT_MOVE_ABSOLUTE, (cmd, destination, bytes) => { return GetSimulation<PolarizerSimulator>(destination).MoveAbsolute(cmd, bytes); });
            AddAction(DeviceConstants.Commands.MOT_EEPROMPARAMS, (cmd, destination, bytes) => { return GetSimulation<PolarizerSimulator>(destination).EEPROMParams(cmd); }); // eeprom params
            AddAction(DeviceConstants.Commands.MOT_MOVE_STOP, (cmd, destination, bytes) => { return GetSimulation<PolarizerSimulator>(destination).MoveStop(cmd, bytes); });

            AddGetterSetterWithChannelEx(DeviceConstants.Getters.MOT_GET_DCSTATUSUPDATE, DeviceConstants.Requests.MOT_REQ_DCSTATUSUPDATE);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_POSCOUNTER, DeviceConstants.Setters.MOT_SET_POSCOUNTER, DeviceConstants.Requests.MOT_REQ_POSCOUNTER);
            AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_POLPARAMS, DeviceConstants.Setters.MOT_SET_POLPARAMS, DeviceConstants.Requests.MOT_REQ_POLPARAMS);
        }

        /// <summary>
        /// Registers only a request handler, with no setter, answered by ProcessStatusRequest.
        /// Nothing is registered if either id is zero.
        /// </summary>
        protected void AddGetterSetterWithChannelEx(DeviceConstants.Getters getValue, DeviceConstants.Requests requestValue)
        {
            if (requestValue != 0 && getValue != 0)
            {
                AddRequest(requestValue, (cmd, destination, bytes) => { return ProcessStatusRequest(getValue, destination, bytes); });
            }
        }

        /// <summary>
        /// Stores the reply bytes for a channel. Channels other than the preset keys are ignored.
        /// The byte channel converts implicitly to the short dictionary key.
        /// </summary>
        public void SetStatusData(byte channel, byte[] data)
        {
            if (_statusData.ContainsKey(channel))
            {
                _statusData[channel] = data;
            }
        }

        /// <summary>
        /// The request must be exactly two bytes, with the channel in the first byte. For example,
        /// {0x02, 0x00} sends the cached array for channel 2 unchanged. Otherwise, or when nothing
        /// is cached, it returns false.
        /// </summary>
        private bool ProcessStatusRequest(DeviceConstants.Getters command, byte destination, byte[] parameterData)
        {
            if (parameterData != null && parameterData.Length == 2)
            {
                var channel = parameterData[0];
                if (_statusData.ContainsKey(channel))
                {
                    var status = _statusData[channel];
                    if (status != null)
                    {
                        WriteByteArrayMessage((ushort)command, destination, status);
                        return true;
                    }
                }
            }
            return false;
        }
       

        #region GenericModules.GenericDeviceBase

        protected override bool InitializeSimulators()
        {
            var simulator = new PolarizerSimulator(DeviceID, DeviceType, 0x50, this);
            // The header carries the subclass's ProductName and ends with PaddleCount.
            simulator.PopulateHeader((byte)0x50, (uint)DeviceID, ProductName, 0, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceName, (ushort)HardwareVersion, 0, 0, PaddleCount);
            if (simulator.InitializeSimulation(DeviceID, DeviceName))
            {
                AddSimulation((byte)0x50, simulator);
            }

            return (SimulatorCount == 1);
        }

        /// <summary>
        /// Returns the single simulator registered under address 0x50 by InitializeSimulators.
        /// </summary>
        public PolarizerSimulator GetSimulator()
        {
            return GetSimulation<PolarizerSimulator>((byte)0x50);
        }

        public void Jog(GenericMotors.MoveSimulator.Directions direction)
        {
            var simulator = GetSimulator();
            // Builds the parameter bytes directly, a fixed 0x01 followed by the direction cast to
            // a byte. The null-conditional call makes this a no-op when no simulator is
            // registered.
            simulator?.MoveJog(DeviceConstants.Commands.MOT_MOVE_JOG, new byte[] { 0x01, (byte)direction });
        }

        #endregion

    }
}

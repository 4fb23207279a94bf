namespace Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopBrushless
{
    using System;
    using System.Collections.Generic;

    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

    /// <summary>
    /// BeanchTop Brushless BBD3 series controller - BBD301, BBD303.
    /// </summary>
    public class BenchtopBrushlessBBD3Series : BenchtopBrushlessBase
    {
        #region Fields

        /// <summary>
        /// The ethernet card serial no prefix.
        /// </summary>
        public const int ETHERNET_CARD_SERIAL_NO_PREFIX = 107;

        /// <summary>
        /// The brushless servo virtual control card prefix.
        /// </summary>
        public const int BRUSHLESS_SERVO_VIRTUAL_CONTROL_CARD_PREFIX = 104;

        /// <summary>
        /// The number of bays.
        /// </summary>
        private int _noOfBays;

        private string _modelCode;

        #endregion

        #region Init properties

        /// <summary>
        /// Gets the device type id.
        /// </summary>
        /// <value>
        /// The device type id.
        /// </value>
        public int DeviceTypeID { get; }

        /// <summary>
        /// Gets device type.
        /// </summary>
        public override int DeviceType { get { return DeviceTypeID; } }
        /// <summary>
        /// Gets the name of the device type.
        /// </summary>
        /// <value>
        /// The name of the device type.
        /// </value>
        public string DeviceTypeName { get; }

        /// <summary>
        /// Gets the ethernet card address.
        /// </summary>
        /// <value>
        /// The ethernet card address.
        /// </value>
        public byte EthernetCardAddress { get; }

        /// <summary>
        /// Gets the name of the card.
        /// </summary>
        /// <value>
        /// The name of the card.
        /// </value>
        public string CardName { get { return string.Format("{0} Motor Channel", "BBD10X"); } }
        #endregion

        #region Properties



        /// <summary>
        /// The channel code.
        /// </summary>
        private string _channelCode = "BMM100";
        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="BenchtopBrushlessBBD3Series"/> class.
        /// </summary>
        /// <param name="definition">
        /// The construction definition.
        /// </param>
        /// <param name="simulationTypeID">
        /// The simulation type id.
        /// </param>
        /// <param name="deviceID">
        /// The device id.
        /// </param>
        /// <param name="serialNumber">
        /// The serial number.
        /// </param>
        /// <param name="deviceTypeName">
        /// The device type name.
        /// </param>
        /// <param name="modelCode">
        /// The model code.
        /// </param>
        /// <param name="noOfBays">
        /// The number of bays.
        /// </param>
        /// <param name="deviceTypeID">
        /// The device type id.
        /// </param>
        /// <param name="ethernetCardAddress">
        /// The ethernet card address.
        /// </param>
        public BenchtopBrushlessBBD3Series(
            ConstructionDefinition definition, 
            GenericDeviceBase.LookupID simulationTypeID, 
            long deviceID, 
            String serialNumber,
            string deviceTypeName,
            string modelCode,
            int noOfBays,
            int deviceTypeID,
            byte ethernetCardAddress)
            : base(definition, simulationTypeID, deviceID, serialNumber, deviceTypeName, noOfBays)
        {
            _modelCode = modelCode;
            DeviceTypeName = deviceTypeName;
            DeviceTypeID = deviceTypeID;
            _noOfBays = noOfBays;
            EthernetCardAddress = ethernetCardAddress;
            // The parameter store is keyed by the ethernet card address, so it is created here
            // before any simulator is built.
            ParameterStore.CreateStore(EthernetCardAddress);
        }

        #endregion

        #region Initialization


        /// <summary>
        /// Initializes the simulators.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        protected override bool InitializeSimulators()
        {
            MotherboardSimulator mobo = new MotherboardSimulator(DeviceID, DeviceType, 17, this);
            mobo.PopulateHeader(0x11, (uint)DeviceID, _modelCode, (ushort)StateFlags.Active, new DeviceVersion((byte)HardwareVersion, 0, 1), DeviceTypeName, (ushort)HardwareVersion, 0, 0, (ushort)_noOfBays);

            // configure ethernet card if we are using ethernet communications
            if (CommsMode == SimulationServer.CommsModeType.Ethernet)
            {
                CoreDeviceSimulator sim = new CoreDeviceSimulator(DeviceID, DeviceType, 0x50, this);

                string devIDStr = DeviceID.ToString();
                // The card serial is the prefix 107 followed by the last six digits of the device
                // ID, e.g. DeviceID 83000123 gives 107000123. A device ID shorter than six digits
                // makes Substring throw, and a result above uint range makes Parse throw.
                uint cardID = uint.Parse(ETHERNET_CARD_SERIAL_NO_PREFIX.ToString() + devIDStr.Substring(devIDStr.Length - 6));
                sim.PopulateHeader(this.EthernetCardAddress, cardID, _modelCode, (ushort)StateFlags.Active, new DeviceVersion((byte)this.HardwareVersion, 0, 1), DeviceTypeName, (ushort)this.HardwareVersion, 0, 0, (ushort)_noOfBays);

                if (sim.InitializeSimulation(DeviceID))
                {
                    AddSimulation(0x50, sim);
                }
            }
            
            int idDigits = BRUSHLESS_SERVO_VIRTUAL_CONTROL_CARD_PREFIX;
            int channelIndex = 1;

            List<MotorSimulator> embeddedSims = new List<MotorSimulator>();
            // Bays are addressed from 0x21 upward, one per bay, and channel definitions are
            // indexed from zero by address minus 0x21, so the definition must list at least as
            // many channels as there are bays.
            for (byte i = 0x21; i < 0x21 + _noOfBays; i++)
            {
                // Each channel ID keeps the parent's low digits but swaps the type prefix for 104
                // and adds a 1-based index, e.g. DeviceID 67000123 with type 0x67 (103) gives
                // 104000124 for the first bay.
                long subDeviceID = DeviceID + (idDigits - DeviceType) * 1000000 + channelIndex++;

                MotorSimulator m = new BBD30XSimulator(subDeviceID, idDigits, i, this);
                embeddedSims.Add(m);
                m.PopulateHeader(i, (uint)subDeviceID, _channelCode, (ushort)StateFlags.InUse, new DeviceVersion((byte)HardwareVersion, 0, 1), CardName, (ushort)HardwareVersion, 0, 0, 1);

                if (m.InitializeSimulation(subDeviceID, ConstructionDefinition.Channels[i-0x21].ActuatorName, MotorSimulator.MotorVersion.Brushless))
                {
                    AddSimulation(i, m);
                }
            }

            // The motherboard is initialised after the channel loop because it is handed the list
            // of channel simulators; the list includes channels whose own initialisation failed.
            if (mobo.InitializeSimulation(DeviceID, embeddedSims))
            {
                AddSimulation(0x11, mobo);
            }
          

            // Success expects the motherboard, one simulator per bay and, when used, the ethernet card.
            int expectedCount = 1 + _noOfBays + (CommsMode == SimulationServer.CommsModeType.Ethernet ? 1 : 0);
            return SimulatorCount == expectedCount;
        }


        public override void UpdateActuator(MotorSimulator simulator, string actuator)
        {
            if (simulator == null) return;

            long subDeviceID = DeviceID + (BRUSHLESS_SERVO_VIRTUAL_CONTROL_CARD_PREFIX - DeviceType) * 1000000 + (simulator.Bay - 0x20);
            simulator.PopulateHeader(simulator.Bay, (uint)subDeviceID, _channelCode, (ushort)StateFlags.InUse, new DeviceVersion((byte)this.HardwareVersion, 0, 1), CardName, (ushort)this.HardwareVersion, 0, 0, 1);
            // The channel of the construction definition matching the simulator's bay is updated.
            ConstructionDefinition.Channels[simulator.Bay - 0x21].ActuatorName = actuator;
            simulator.InitializeSimulation(subDeviceID, actuator, MotorSimulator.MotorVersion.Brushless);
        }


        #endregion

        #region InitCommandHandlers


        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
            this.AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_LCDMOVEPARAMS, DeviceConstants.Setters.MOT_SET_LCDMOVEPARAMS, DeviceConstants.Requests.MOT_REQ_LCDMOVEPARAMS);
            this.AddGetterSetter(DeviceConstants.Getters.MOT_GET_LCDDISPLAYPARAMS, DeviceConstants.Setters.MOT_SET_LCDDISPLAYPARAMS, DeviceConstants.Requests.MOT_REQ_LCDDISPLAYPARAMS);
            this.AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_TRIGGERIOCONFIG, DeviceConstants.Setters.MOT_SET_TRIGGERIOCONFIG, DeviceConstants.Requests.MOT_REQ_TRIGGERIOCONFIG);
            this.AddGetterSetterWithChannel(DeviceConstants.Getters.MOT_GET_POSTRIGENSTATE, DeviceConstants.Setters.MOT_SET_POSTRIGENSTATE, DeviceConstants.Requests.MOT_REQ_POSTRIGENSTATE);
            // Synchronised move commands are all routed to the motherboard simulator at the
            // destination address, so they fail when that address holds no motherboard.
            this.AddAction(DeviceConstants.Commands.MOT_SET_MOVESYNCHARRAY, (cmd, destination, bytes) =>
                {
                    return this.GetSimulation<MotherboardSimulator>(destination).SetSyncMoveArray(bytes);
                } );
            this.AddAction(DeviceConstants.Commands.MOT_SET_MOVESYNCHPARAMS, (cmd, destination, bytes) => 
                {
                    return this.GetSimulation<MotherboardSimulator>(destination).SetSyncMoveParams(bytes);
                } );

            this.AddAction(DeviceConstants.Commands.MOT_MOVE_SYNCHSTART, (cmd, destination, bytes) =>
                {
                    return this.GetSimulation<MotherboardSimulator>(destination).StartMultiChannelMoveArray(cmd, destination, bytes);
                } );

            this.AddGetterSetter(DeviceConstants.Getters.MOD_GET_IOCONFIG, DeviceConstants.Setters.MOD_SET_IOCONFIG, DeviceConstants.Requests.MOD_REQ_IOCONFIG);
            this.AddGetterSetter(DeviceConstants.Getters.MOD_GET_AUXIOCONFIG, DeviceConstants.Setters.MOD_SET_AUXIOCONFIG, DeviceConstants.Requests.MOD_REQ_AUXIOCONFIG);
            this.AddGetterSetter(DeviceConstants.Getters.MOD_GET_ANALOGMONITORCONFIG, DeviceConstants.Setters.MOD_SET_ANALOGMONITORCONFIG, DeviceConstants.Requests.MOD_REQ_ANALOGMONITORCONFIG);
            this.AddGetterSetter(DeviceConstants.Getters.MOT_GET_RASTERMOVEPARAMS, DeviceConstants.Setters.MOT_SET_RASTERMOVEPARAMS, DeviceConstants.Requests.MOT_REQ_RASTERMOVEPARAMS);
            this.AddAction(DeviceConstants.Commands.MOT_RASTER_SCAN_MOVE, (cmd, destination, bytes) =>
                {
                    // Raster scan moves are only acknowledged and not simulated.
                    return CommandSink(cmd, destination);
                } );

        }

        protected override bool ProcessRequest(DeviceConstants.Getters command, byte destination, byte[] parameterData)
        {
            // A two-byte request carries a mask in its second byte; that byte is cleared before
            // lookup so the stored parameter is found by channel alone, and -1 marks that no mask
            // was sent.
            int bitMask = -1;
            if (parameterData.Length == 2)
            {
                bitMask = parameterData[1];
                parameterData[1] = 0;
            }
            if (destination == 0x11)
            {
                // channel must be 1
                parameterData[0] = 0x01;
            }
            byte[] resultArray = RetrieveParameter(command, destination, parameterData);

            if (command == DeviceConstants.Getters.MOT_GET_PMDCURRENTLOOPPARAMS || command == DeviceConstants.Getters.MOT_GET_PMDPOSITIONLOOPPARAMS)
            {
                // For the loop-parameter replies the mask is written back into the fourth- and
                // third-last bytes, low byte first; a mask of zero is not written back.
                if (bitMask > 0 && resultArray != null)
                {
                    resultArray[resultArray.Length - 3] = (byte)(bitMask >> 8);
                    resultArray[resultArray.Length - 4] = (byte)(bitMask & 0xFF);
                }
            }

            if (resultArray != null)
            {
                // A one-byte result goes out as a header-only message with the channel byte;
                // longer results go out as a data message followed by the first two request bytes.
                if (resultArray.Length == 1)
                {
                    WriteHeaderMessage((ushort)command, destination, resultArray.JoinTo(parameterData.Subset(0, 1)));
                }
                else
                {
                    WriteByteArrayMessage((ushort)command, destination, resultArray.JoinTo(parameterData.Subset(0, 2)));
                }
                return true;
            }
            // False tells the caller that no stored parameter matched the request.
            return false;
        }

        #endregion
    }
}

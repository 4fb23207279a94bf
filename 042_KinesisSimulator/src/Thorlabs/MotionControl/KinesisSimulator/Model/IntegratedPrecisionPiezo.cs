/*
 * Models a single-channel integrated piezo device for the simulator. InitializeCommandHandlers
 * extends the base command table with piezo actions and getter/setter/request entries, most of
 * them per channel. Actions are routed to the PiezoSimulator registered for the message's
 * destination. InitializeSimulators creates one IntegratedPrecisionPiezoSimulator, fills in its
 * identification header and registers it under address 0x50. ProcessRequest overrides how requests
 * are answered: it normalises the parameter bytes, looks up the stored value and sends the reply
 * in one of two message forms, depending on the length of that value.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
	using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
	using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;

	public class IntegratedPrecisionPiezo : GenericPiezo.GenericPiezoDevice
	{
		public static int DeviceTypeID
		{
			get { return 92; }
		}

		public static string DeviceTypeName
		{
			get { return "CT1P Integrated Precision Piezo"; }
		}

		/// <summary>
		/// Product badge text that InitializeSimulators places in the simulator header.
		/// </summary>
		public readonly string _deviceBadgeName = "CT1P";

		public IntegratedPrecisionPiezo(GenericDeviceBase.LookupID simulationTypeID, long deviceID, string serialNumber)
			: base(DeviceConstants.ModelTypes.OTHER, simulationTypeID, DeviceTypeName, deviceID, serialNumber, 1, 1, 2)
		{
		}

		public override int DeviceType
		{
			get { return DeviceTypeID; }
		}

		/// <summary>
		/// The base handlers are registered first, and the piezo-specific entries below are added
		/// on top of them.
		/// </summary>
		protected override void InitializeCommandHandlers()
		{
			base.InitializeCommandHandlers();

			// Piezo function - acknowledge status update
			AddAction(DeviceConstants.Commands.PZ_ACK_PZSTATUSUPDATE, (cmd, destination, bytes) => { return GetSimulation<PiezoSimulator>(destination).AckStatus(cmd); });

			// output voltage
			AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_OUTPUTVOLTS, DeviceConstants.Setters.PZ_NULL, DeviceConstants.Requests.PZ_REQ_OUTPUTVOLTS);

			// analogue control inputs
			AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_INPUTVOLTSSRC, DeviceConstants.Setters.PZ_SET_INPUTVOLTSSRC, DeviceConstants.Requests.PZ_REQ_INPUTVOLTSSRC, DoOnSet);

			// Piezo configuration
			AddAction(DeviceConstants.Commands.PZ_RESET_PARAMETERS, (cmd, destination, bytes) => { return CommandSink(cmd, destination); }); // reset and restore factory defaults


			// io settings
			AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_IOSETTINGS, DeviceConstants.Setters.PZ_SET_IOSETTINGS, DeviceConstants.Requests.PZ_REQ_IOSETTINGS);
			// Maximum output voltage and zero settings use the same per-channel
			// getter/setter/request pattern as the IO settings above.
			AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_MAXOUTVOLTS, DeviceConstants.Setters.PZ_SET_MAXOUTVOLTS, DeviceConstants.Requests.PZ_REQ_MAXOUTVOLTS);
			AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_ZERO, DeviceConstants.Setters.PZ_SET_ZERO, DeviceConstants.Requests.PZ_REQ_ZERO);

			// Get current extension
			AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_POSOUTPUT, DeviceConstants.Setters.PZ_SET_POSOUTPUT, DeviceConstants.Requests.PZ_REQ_POSOUTPUT);

			// Get current sense voltage
			AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_PIEZOVOLTS, DeviceConstants.Setters.PZ_SET_PIEZOVOLTS, DeviceConstants.Requests.PZ_REQ_PIEZOVOLTS);

			// the value of the piezo input voltage, as a percentage of max
			AddGetterSetterWithChannel(DeviceConstants.Getters.PZ_GET_OUTPUTLUTVALUE, DeviceConstants.Setters.PZ_SET_OUTPUTLUTVALUE, DeviceConstants.Requests.PZ_REQ_OUTPUTLUTVALUE);

			// jump to zero (factory calibration)
			AddAction(DeviceConstants.Commands.PZ_SET_ZERO, (cmd, destination, bytes) => { return GetSimulation<PiezoSimulator>(destination).SimulateZero(cmd); });
		}

		/// <summary>
		/// Returns true only when the simulator initialised and was registered, so that exactly one
		/// simulation exists. If InitializeSimulation fails, nothing is added and the result is
		/// false.
		/// </summary>
		protected override bool InitializeSimulators()
		{
			var simulator = new IntegratedPrecisionPiezoSimulator(DeviceID, DeviceType, 0x50, this);
			simulator.PopulateHeader((byte)0x50, (uint)DeviceID, _deviceBadgeName, (ushort)18, new DeviceVersion((byte)HardwareVersion, (byte)0, (byte)1), DeviceTypeName, (ushort)HardwareVersion, (ushort)0, (ushort)0, (ushort)1);
			// The simulator is added only if its simulation initialises with these values.
			if (simulator.InitializeSimulation(DeviceID, 140, 2500))
			{
				AddSimulation((byte)0x50, simulator);
			}

			return (SimulatorCount == 1);
		}


		/// <summary>
		/// Replies to a parameter request from the stored parameter values and returns whether a
		/// reply was written.
		/// </summary>
		protected override bool ProcessRequest(DeviceConstants.Getters command, byte destination, byte[] parameterData)
		{
			// A two-byte request always has its second byte cleared before lookup, so {0x01, 0x05}
			// is treated as {0x01, 0x00}.
			if (parameterData.Length == 2)
			{
				parameterData[1] = 0;
			}

			// handle requests independently
			var toSend = RetrieveParameter(command, destination, parameterData);

			// depending on the request, we might need to get a payload size
			if (toSend != null)
			{
				// A single-byte value is sent as a header message, joined with one leading
				// parameter byte. A longer value is sent as a byte-array message, joined with the
				// first two parameter bytes.
				if(toSend.Length == 1)
				{
					WriteHeaderMessage((ushort)command, destination, toSend.JoinTo(parameterData.Subset(0, 1)));
				}
				else
				{
					WriteByteArrayMessage((ushort)command, destination, toSend.JoinTo(parameterData.Subset(0, 2)));
				}
				// Now get the device to send anything else
				return true;
			}

			// No stored value for this request, so no message is written.
			return false;
		}
	}
}

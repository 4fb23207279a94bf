/*
 * Base for simulated devices that present as a single-bay T-Cube over the pipe server and keep
 * sub-indexed parameters in a ParameterStoreType2. Subclasses register getter, setter and request
 * codes through AddSubGetterSetter. Incoming set messages then land in StoreSubParameter, and
 * request messages are answered by ProcessSubRequest, which reads back from the same store.
 * UpdateData and RetrieveData let simulator code write and read typed values in that store
 * directly, by sub-parameter id and channel.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public abstract class GenericDeviceType3 : GenericDeviceBase
    {
        /// <summary> Gets the parameter store 2 </summary>
        /// <value> The parameter store 2. </value>
        protected ParameterStoreType2 ParameterStore2
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericDeviceType3"/> class.
        /// </summary>
        /// <param name="simulationTypeID">SimulationLookupID</param>
        /// <param name="deviceName">Name of device as used in Start_Server command</param>
        /// <param name="deviceID">Device serial number</param>
        /// <param name="serialNumber">ASCII serial number to be encoded in hardware info</param>
        /// <param name="hardwareVersion">HW version - defaults to 1</param>
        protected GenericDeviceType3(LookupID simulationTypeID, string deviceName, long deviceID, string serialNumber, int hardwareVersion = 1)
            :base(DeviceConstants.ModelTypes.TCUBE, simulationTypeID, deviceName, deviceID, serialNumber, hardwareVersion, null, new Transport.TransportInfo(SimulationServer.CommsModeType.PipeServer))
        {
            // The store is created with the device id cast to int.
            ParameterStore2 = new ParameterStoreType2((int)deviceID);
        }

        /// <summary>
        /// Reflects this instance to construct a Device Definition describing the device
        /// </summary>
        /// <returns>
        /// Definition describing the device
        /// </returns>
        public override string GetDefinition()
        {
            // model type, device name, num bays, num channels
            return String.Format("{0},{1},1,1,False", DeviceType, DeviceName);
        }

        protected override void InitializeCommandHandlers()
        {
            base.InitializeCommandHandlers();
        }

        // Handle a Get/Set/Req sub-Command
        protected void AddSubGetterSetter(DeviceConstants.Getters getValue, DeviceConstants.Setters setValue, DeviceConstants.Requests requestValue )
        {
            // Both handlers are keyed on the getter code, so neither is registered when it is
            // zero. A zero setter or request code skips only that one handler.
            if(setValue != 0 && getValue != 0)
                AddSetter(setValue, (cmd, destination, bytes) => StoreSubParameter(getValue, destination, bytes) );
            if(requestValue != 0 && getValue != 0)
                AddRequest(requestValue, (cmd, destination, bytes) => ProcessSubRequest(getValue, destination, bytes));
        }

        private bool ProcessSubRequest(DeviceConstants.Getters command, byte destination, byte[] parameterData)
        {
            // This is null unless the request payload is exactly two bytes long.
            var responseData = RetrieveSubParameter(command, destination, parameterData);

            if (responseData != null)
            {
                // Byte 0 of the request is the sub-parameter id. Byte 1 is read as the channel
                // only for sub-parameters that need one; otherwise the channel is 0.
                var subID = (DeviceConstants.SubParameters)Utilities.DeserializeMsg<byte>(parameterData);
                byte channel = ParameterStore2.NeedsChannelParameter(subID) ? Utilities.DeserializeMsg<byte>(parameterData, 1) : (byte)0;

                // The reply echoes the sub id as a 16-bit value, and the channel as a 16-bit value
                // only when it is nonzero. These bytes are joined with the stored bytes and sent
                // with the getter code as the message id.
                var data = Utilities.SerializeMessage((short)subID);
                if (channel > 0)
                {
                    data = Utilities.JoinWith(data, Utilities.SerializeMessage((short)channel));
                }
                WriteByteArrayMessage((ushort)command, destination, Utilities.JoinTo(responseData, data));
                return true;
            }
            // No reply is sent when the payload size is unsupported.
            return false;
        }

        private byte[] RetrieveSubParameter(DeviceConstants.Getters command, byte bay, byte[] parameterData)
        {
            // Example: a payload of {5, 2} for a channel-based sub id reads index ToIndex(5, 2),
            // while a three-byte payload returns null.
            if (parameterData.Length == 2) // message is 2 bytes for a get request parameter
            {
                var subID = (DeviceConstants.SubParameters)Utilities.DeserializeMsg<byte>(parameterData);
                byte channel = ParameterStore2.NeedsChannelParameter(subID) ? Utilities.DeserializeMsg<byte>(parameterData, 1) : (byte)0;

                return ParameterStore2.RetrieveSubParameter(ParameterStoreType2.ToIndex(subID, channel));
            }
            return null;
        }

        protected virtual bool StoreSubParameter(DeviceConstants.Getters command, byte bay, byte[] parameterData)
        {
            // Set payloads start with a 16-bit sub id. Four bytes is the minimum even for
            // sub-parameters that have no channel.
            if (parameterData.Length >= 4)
            {
                var subParam = (DeviceConstants.SubParameters)Utilities.DeserializeMsg<Int16>(parameterData);
                // With a channel, the channel is the 16-bit value at offset 2 and the value starts
                // at offset 4. Without one, the value starts at offset 2. Example: a 6-byte
                // payload with channel 1 stores the bytes from offset 4 under ToIndex(id, 1).
                if (ParameterStore2.NeedsChannelParameter(subParam))
                {
                    byte channel = (byte)Utilities.DeserializeMsg<Int16>(parameterData, 2);
                    return ParameterStore2.StoreSubParameter(ParameterStoreType2.ToIndex(subParam, channel), Utilities.Subset(parameterData, 4, -1));
                }
                else
                {
                    return ParameterStore2.StoreSubParameter(ParameterStoreType2.ToIndex(subParam, 0), Utilities.Subset(parameterData, 2, -1));
                }
            }
            return false;
        }

        public bool UpdateData<T>(byte channel, DeviceConstants.SubParameters subID, T data, bool newData = false) where T : struct
        {
            var serializedMesg = Utilities.SerializeMessage<T>(data);
            if (serializedMesg != null && serializedMesg.Length > 0)
            {
                // Setting newData skips the size check; it is used to create an entry the first
                // time.
                if (newData)
                {
                    // Data not been stored before, store directly
                    return ParameterStore2.StoreSubParameter(ParameterStoreType2.ToIndex(subID, channel), serializedMesg);
                }
                else
                {
                    // Check size before uploading
                    if (ParameterStore2.Size(ParameterStoreType2.ToIndex(subID, channel)) == serializedMesg.Length)
                    {
                        // Reached only when the serialized size equals the stored size, so an
                        // entry keeps its size. For example, a 2-byte Int16 entry rejects a 4-byte
                        // Int32 update and the method returns false.
                        return ParameterStore2.StoreSubParameter(ParameterStoreType2.ToIndex(subID, channel), serializedMesg);
                    }
                }
            }
            // Also reached when serialization gives null or no bytes.
            return false;
        }

        public T? RetrieveData<T>(byte channel, DeviceConstants.SubParameters subID) where T : struct
        {
            if (ParameterStore2.Exists(ParameterStoreType2.ToIndex(subID, channel)))
            {
                var type = typeof(T);
                Marshal.SizeOf(type);
                // The stored size must equal the marshalled size of T. Otherwise null is returned
                // rather than reading the bytes as a T.
                if (ParameterStore2.Size(ParameterStoreType2.ToIndex(subID, channel)) == Marshal.SizeOf(type))
                {
                    return Utilities.DeserializeMsg<T>(ParameterStore2.RetrieveSubParameter(ParameterStoreType2.ToIndex(subID, channel)));
                }
            }
            return null;
        }
    }
}

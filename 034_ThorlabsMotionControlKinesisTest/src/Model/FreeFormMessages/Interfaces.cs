/*
 * Defines the abstract bases for free-form device messages and their typed parameters, plus the
 * small owner and factory interfaces that view models use to call back into their containers.
 * MessageBase seeds each new message's MessageID and Destination from static caches shared by
 * every instance, so each message created afterwards starts from whatever values the caches hold
 * at that moment. Both base classes carry XmlInclude lists so that XmlSerializer can round-trip
 * their derived types through a base-class reference. Derived types supply cloning, byte output
 * and value access through the abstract members.
 */
using System;
using System.Linq;
using Common = Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    /// <summary>
    /// XmlSerializer only handles derived types it has been told about, so every concrete message
    /// type that may sit behind a MessageBase reference must be listed here, or serializing it
    /// fails.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlInclude(typeof(HeaderMessageSimple))]
    [System.Xml.Serialization.XmlInclude(typeof(HeaderMessageWithID))]
    [System.Xml.Serialization.XmlInclude(typeof(HeaderMessageWithChannel))]

    [System.Xml.Serialization.XmlInclude(typeof(LongMessage))]
    [System.Xml.Serialization.XmlInclude(typeof(LongMessageWithID))]
    [System.Xml.Serialization.XmlInclude(typeof(LongMessageWithChannel))]
    [System.Xml.Serialization.XmlInclude(typeof(LongMessageBase))]
    public abstract class MessageBase
    {
        /// <summary>
        /// These static caches are shared across all message instances, and the constructor below
        /// reads MessageCache and DestinationCache when it builds a new message.
        /// </summary>
        public static ushort MessageCache { get; set; }
        public static byte DestinationCache { get; set; }
        public static byte RefIDCache { get; set; }


        /// <summary>
        /// Each member carries a StringValue attribute that gives it display text.
        /// </summary>
        public enum MessageTypes
        {
            [Common.StringValue("Simple Header")]
            SimpleHeader,
            [Common.StringValue("Header with Channel")]
            ChannelHeader,                              //Headers including Channel
            [Common.StringValue("Header with ID")]
            IDHeader,                                   //Headers including ID
            [Common.StringValue("Simple Data Message")]
            SimpleData,
            [Common.StringValue("Data Message with channel")]
            ChannelData,                                //Data messages Including channel
            [Common.StringValue("Data Message with ID")]
            IDData                                      //Data messages Including ID
        }

        //Called when user creates a new message. Initialises fields so they are ready for binding to controls
        protected MessageBase(MessageTypes messageType)
        {
            // A new message takes MessageID and Destination from the shared caches, and
            // MessageName stays null until it is set.
            MessageType = messageType;
            MessageID = MessageCache;
            Destination = DestinationCache;
        }

        //Called when a message it cloned
        protected MessageBase(MessageBase source)
        {
            // This copies only the four base properties, so state declared in derived types is not
            // copied here.
            MessageType = source.MessageType;
            MessageName = source.MessageName;
            MessageID = source.MessageID;
            Destination = source.Destination;
        }

        /// <summary>
        /// XmlAttribute makes these properties serialize as attributes of the message element
        /// rather than as child elements.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string MessageName { get; set; }
        [System.Xml.Serialization.XmlAttribute()]
        public MessageTypes MessageType { get; set; }
        [System.Xml.Serialization.XmlAttribute()]
        public ushort MessageID { get; set; }
        [System.Xml.Serialization.XmlAttribute()]
        public byte Destination { get; set; }



        public abstract MessageBase CloneMessage();

        public override string ToString()
        {
            return "Base Message";
        }

        /// <summary>
        /// Derived types build the byte sequence for their own message layout.
        /// </summary>
        public abstract System.Collections.Generic.List<byte> OutputBytes();
    }

    /// <summary>
    /// As with MessageBase, every concrete parameter type must be listed for XmlSerializer to
    /// handle it through a MessageParameterBase reference.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlInclude(typeof(MessageParameterByte))]
    [System.Xml.Serialization.XmlInclude(typeof(MessageParameterFloat))]
    [System.Xml.Serialization.XmlInclude(typeof(MessageParameterInt16))]
    [System.Xml.Serialization.XmlInclude(typeof(MessageParameterInt32))]
    [System.Xml.Serialization.XmlInclude(typeof(MessageParameterUInt16))]
    [System.Xml.Serialization.XmlInclude(typeof(MessageParameterUInt32))]
    public abstract class MessageParameterBase
    {
        public enum MessageParameterDataTypes
        {
            [Common.StringValue("Byte (8 bits)")]
            Byte,
            [Common.StringValue("Float (16 bits)")]
            Float,
            [Common.StringValue("Short (16 bits)")]
            Int16,
            [Common.StringValue("Long (32 bits)")]
            Int32,
            [Common.StringValue("Unsigned short (16 bits)")]
            UInt16,
            [Common.StringValue("Unsigned long (32 bits)")]
            UInt32,
        }

        public MessageParameterDataTypes ParameterDataType { get; set; }
        public string ParameterName { get; set; }

        protected MessageParameterBase(MessageParameterDataTypes parameterDataType)
        {
            ParameterDataType = parameterDataType;
        }

        protected MessageParameterBase(MessageParameterBase source)
        {
            ParameterDataType = source.ParameterDataType;
            ParameterName = source.ParameterName;
        }
        public abstract MessageParameterBase CloneParameter();

        public abstract int Size();
        public abstract string DataType();
        public abstract System.Collections.Generic.List<byte> GetBytes();
        /// <summary>
        /// Together with SetLongValue, this exposes each parameter's value as a long, whatever its
        /// declared data type.
        /// </summary>
        public abstract long LongValue();
        public abstract void SetLongValue(long longValue);
        /// <summary>
        /// Aggregate appends each byte as two uppercase hex digits with no separator. For example,
        /// {0x0A, 0xFF} gives "[0AFF]", an empty list gives "[]", and a null list throws
        /// ArgumentNullException.
        /// </summary>
        protected static string BytesToString(System.Collections.Generic.List<byte> bytes)
        {
            return "[" +
                   bytes.Aggregate("", (current, item) => current + $"{item:X2}") +
                   "]";
        }
        public override string ToString()
        {
            return "base parameter";
        }
    }
}

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels
{
    /// <summary>
    /// Implemented by the container of a device view, so that the device can ask to be closed.
    /// </summary>
    public interface IDeviceHolderOwner
    {
        void CloseDevice();
    }

    //Devices are in panels that are either static or scrolling, this interface provides the scrolling panel with the commannds that it needs
    //from the device holder view model
    public interface IGroupOwner
    {
        /// <summary>
        /// The implementer receives the CatagoriesViewModel that raised the selection along with
        /// the selected item's text.
        /// </summary>
        void SetSelected(CatagoriesViewModel source, string selectedItem);
    }
}

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    //Devices select the function that they want to perform using a combo box. Functions are either setup or action functions and are placed in a tab with other
    //functions of the same type. The device panel needs to be able to select the correct tab to display.
    public interface ISetterOwner
    {
        void SetInvokeCommand(int n);
    }
}

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    public interface IFreeMessageOwner
    {
        /// <summary>
        /// The implementer receives a message to keep and returns a bool result to the caller.
        /// </summary>
        bool StoreMessage(Model.FreeFormMessages.MessageBase message);
    }
}

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels
{
    /// <summary>
    /// The four overloads add an output entry from plain text, from text with a dictionary of extra
    /// data, from text with an exception, or from a ready-made OutputItem.
    /// </summary>
    public interface IOutputView
    {
        void AddItem(OutputViewModel.OutputTypes outputType, string text);
        void AddItem(OutputViewModel.OutputTypes outputType, string text, System.Collections.Generic.Dictionary<string, object> data);
        void AddItem(OutputViewModel.OutputTypes outputType, string text, Exception ex);
        void AddItem(OutputViewModel.OutputItem item);
    }

    /// <summary>
    /// Gives child view models access to their owner's IOutputView, so they can write entries to
    /// it.
    /// </summary>
    public interface IOutputViewOwner
    {
        IOutputView OutputView { get; }
    }
}

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FactoryInterfaces
{
    /// <summary>
    /// View models call these factory interfaces to show dialogs without creating the windows
    /// themselves.
    /// </summary>
    public interface IAboutBoxFactory
    {
        void ShowAboutBox();
    }


    public interface IShowDeviceSettingsFactory
    {
        void ShowDeviceSettings();
    }

    public interface IShowHistoryFactory
    {
        /// <summary>
        /// The caller passes the history text that the dialog should display.
        /// </summary>
        void ShowHistory(string historyText);
    }
}

using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    /// <summary>
    /// Base for view models of a whole message; the ID and destination fields write back to the
    /// model and refresh the shared caches.
    /// </summary>
    public abstract class FreeMessageItemBaseViewModel : Tools.WPF.ObservableObject
    {
        protected readonly MessageBase _baseMessage;
        private IntegerParameterViewModel _destinationViewModel;
        private IntegerParameterViewModel _messageIdViewModel;
        #region Delegates


        public delegate void ParameterChangedDelegate(FreeMessageItemBaseViewModel message, string displayString);
        #endregion

        public ParameterChangedDelegate ParameterChanged;

        protected FreeMessageItemBaseViewModel(MessageBase message)
        {
            _baseMessage = message;
            // Both ID and destination are fixed unsigned hex fields: a 16-bit ID and an 8-bit
            // destination.
            MessageIDViewModel = new IntegerParameterViewModel(message.MessageID, new IntegerParameterViewModel.Int16ParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, true));
            MessageIDViewModel.UpdateSourceValue += MessageIDViewModel_UpdateSourceValue;

            DestinationViewModel = new IntegerParameterViewModel(message.Destination, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, true));
            DestinationViewModel.UpdateSourceValue += DestinationViewModelOnUpdateSourceValue;
        }

        protected void BroadcastParameterChanged()
        {
            if (ParameterChanged != null)
            {
                string displayString = _baseMessage.ToString();
                ParameterChanged(this, displayString);
            }
        }

        /// <summary>
        /// Constructor Map
        ///   Key: Messages Types
        ///   Value: Functions pointers to MessageID ViewModel Constructors
        /// 
        ///   Used for constructing new ViewModels for a specific MessageType
        ///   ie.  CreateViewModel(MessageBase.MessageTypes.ChannelData)
        /// </summary>
        private static readonly Dictionary<MessageBase.MessageTypes, Func<FreeMessageItemBaseViewModel>> _factories
            = new Dictionary<MessageBase.MessageTypes, Func<FreeMessageItemBaseViewModel>>
            {
                { MessageBase.MessageTypes.SimpleHeader, () => new FreeMessagHeaderViewModel() },
                { MessageBase.MessageTypes.ChannelHeader, () => new FreeMessagHeaderChannelViewModel() },
                { MessageBase.MessageTypes.IDHeader, () => new FreeMessagHeaderIdViewModel() },
                { MessageBase.MessageTypes.SimpleData, () => new FreeMessagDataViewModel() },
                { MessageBase.MessageTypes.ChannelData, () => new FreeMessagDataChannelViewModel() },
                { MessageBase.MessageTypes.IDData, () => new FreeMessagDataIdViewModel() }
            };

        /// <summary>
        /// Builds a view model around an existing message; each cast yields null if the message
        /// class does not match its declared type.
        /// </summary>
        private static readonly Dictionary<MessageBase.MessageTypes, Func<MessageBase, FreeMessageItemBaseViewModel>> _factoriesFromMessage
            = new Dictionary<MessageBase.MessageTypes, Func<MessageBase, FreeMessageItemBaseViewModel>>
            {
                { MessageBase.MessageTypes.SimpleHeader, message => new FreeMessagHeaderViewModel(message as HeaderMessageSimple) },
                { MessageBase.MessageTypes.ChannelHeader, message => new FreeMessagHeaderChannelViewModel(message as HeaderMessageWithChannel) },
                { MessageBase.MessageTypes.IDHeader, message => new FreeMessagHeaderIdViewModel(message as HeaderMessageWithID) },
                { MessageBase.MessageTypes.SimpleData, message => new FreeMessagDataViewModel(message as LongMessage) },
                { MessageBase.MessageTypes.ChannelData, message => new FreeMessagDataChannelViewModel(message as LongMessageWithChannel) },
                { MessageBase.MessageTypes.IDData, message => new FreeMessagDataIdViewModel(message as LongMessageWithID) }
            };

        /// <summary>
        /// Public accessor for MessageBase reference
        /// </summary>
        public MessageBase Message => _baseMessage;

        /// <summary>
        /// Public accessor for MessageType enum
        /// </summary>
        public MessageBase.MessageTypes MessageType => _baseMessage.MessageType;

        /// <summary>
        /// Public accessor to the MessageBase MessageID ViewModel
        /// </summary>
        public IntegerParameterViewModel MessageIDViewModel { get { return _messageIdViewModel; } set { _messageIdViewModel = value; RaisePropertyChanged(() =>MessageIDViewModel); } }

        public IntegerParameterViewModel DestinationViewModel { get { return _destinationViewModel; } set { _destinationViewModel = value; RaisePropertyChanged(() => DestinationViewModel); } }

        /// <summary>
        /// Returns a ViewModel of the desired MessageType,
        /// useful for when we create new Message templates by Type.  
        /// </summary>
        public static FreeMessageItemBaseViewModel CreateViewModel(MessageBase.MessageTypes messageType)
        {
            // Look up message-specific ViewModel based on MessageType
            // Return null if there's not match
            return _factories.ContainsKey(messageType) ? _factories[messageType]() : null;
        }

        public static FreeMessageItemBaseViewModel CreateViewModel(MessageBase message)
        {
            // Look up message-specific ViewModel based on MessageType
            // Return null if there's not match
            if (_factoriesFromMessage.ContainsKey(message.MessageType))
            {
                // A failing constructor is logged and turned into a null result instead of
                // propagating.
                try
                {
                    return _factoriesFromMessage[message.MessageType](message);
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(20), "Unhandled exception", e);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a string, the Message to be output, and display 
        /// by the current message ViewModel
        /// </summary>
        public string OutputDisplayString()
        {
            return _baseMessage.ToString();
        }

        /// <summary>
        /// Returns a list of bytes, the Message to be output and sent to the 
        /// device by the current message ViewModel
        /// </summary>
        public List<byte> OutputBytes()
        {
            return _baseMessage.OutputBytes();
        }

        /// <summary>
        /// Method for ParameterViewModel click-update for Destination field
        /// Destination is a byte type.
        /// </summary>
        private void DestinationViewModelOnUpdateSourceValue(long value)
        {
            // The descriptor clamps to 0..255, so Convert.ToByte does not overflow here.
            _baseMessage.Destination = Convert.ToByte(value);
            // Set the destination cache to that value so subsequent messages
            // have the same starting destination
            MessageBase.DestinationCache = _baseMessage.Destination;
            // Broadcast that a parameter for this message has changed
            BroadcastParameterChanged();
        }

        /// <summary>
        /// Method for ParameterViewModel click-update for MessageID field
        /// </summary>
        private void MessageIDViewModel_UpdateSourceValue(long value)
        {
            // The Int16 descriptor is unsigned here, so the value is within 0..65535 for
            // Convert.ToUInt16.
            _baseMessage.MessageID = Convert.ToUInt16(value);
            // Set the message ID cache to that value so subsequent messages
            // have the same starting ID value
            MessageBase.MessageCache = _baseMessage.MessageID;
            // Broadcast that a parameter for this message has changed
            BroadcastParameterChanged();
        }
    }
}

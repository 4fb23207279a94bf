/*
 * Backs an editor for one free-form device message: the user picks a message type, which swaps in
 * a matching item view model, edits its fields, and can then write the message's bytes to the
 * device or hand the message to an owner for storage. Each item view model reports field edits
 * through its ParameterChanged delegate, and this class routes them into OutputDisplayString so
 * the preview text follows the edits. Initialize or SetMessage has to run before MessageName,
 * IsNameValid or either command is used, since they all read through Message.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Xml.Serialization;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    public class FreeMessageViewModel : Tools.WPF.ObservableObject
    {
        private readonly IGenericDeviceCLI _genericDevice;
        private IOutputView _outputView;
        private FreeMessageItemBaseViewModel _message;
        private MessageBase.MessageTypes _messageType;
        private Dictionary<MessageBase.MessageTypes, string> _messageTypes;
        private string _outputDisplayString;
        private readonly IFreeMessageOwner _owner;
        private ICommand _getSendOutputDataRelayCommand;
        private ICommand _getStoreRelayCommand;

        /// <summary>
        /// Each command object is created on first access and then reused, so the view always binds
        /// to the same instance.
        /// </summary>
        public ICommand ClickSendOutputCommand => _getSendOutputDataRelayCommand ?? (_getSendOutputDataRelayCommand = new RelayCommand(SendToOutput));

        public ICommand ClickStoreMessageCommand => _getStoreRelayCommand ?? (_getStoreRelayCommand = new RelayCommand(Store));

        public FreeMessageViewModel(IFreeMessageOwner owner, IGenericDeviceCLI genericDevice, IOutputView outputView)
        {
            _owner = owner;

            // default the Message Types
            MessageTypes = EnumAttribute.EnumDescriptions<MessageBase.MessageTypes>();
            _genericDevice = genericDevice;
            _outputView = outputView;
        }
        public void Initialize()
        {
            //set the default type
            MessageType = MessageBase.MessageTypes.SimpleHeader;
            // The MessageType setter rebuilds only when the value changes, so this direct call
            // makes sure a SimpleHeader item exists even when _messageType already held that
            // value.
            SetMessageType(MessageBase.MessageTypes.SimpleHeader);
            OutputDisplayString = Message.OutputDisplayString();
        }

        public void SetMessage(MessageBase message)
        {
            // Wraps the given message instead of a new template. _messageType is then written to
            // the field directly, so the MessageType setter does not replace this item with a
            // fresh template.
            Message = FreeMessageItemBaseViewModel.CreateViewModel(message);
            Message.ParameterChanged += ParameterChanged;
            OutputDisplayString = Message.OutputDisplayString();
            RaisePropertyChanged(() => MessageName);
            RaisePropertyChanged(() => IsNameValid);
            _messageType = message.MessageType;
            RaisePropertyChanged(() => MessageType);
        }

        private void SetMessageType(MessageBase.MessageTypes messageType)
        {
            // The name is read from the outgoing item before it is replaced and then copied onto
            // the new template, so switching type keeps the name. On the first call Message is
            // null, so the name becomes null.
            var oldName = Message?.Message.MessageName;
            Message = FreeMessageItemBaseViewModel.CreateViewModel(messageType);
            MessageName = oldName;
            // The old message's handler is not detached.
            Message.ParameterChanged += ParameterChanged;
            OutputDisplayString = Message.OutputDisplayString();
        }
        private void ParameterChanged(FreeMessageItemBaseViewModel message, string displayString)
        {
            OutputDisplayString = displayString;
        }

        public string MessageName
        {
            get { return Message.Message.MessageName; }
            set
            {
                Message.Message.MessageName = value;
                RaisePropertyChanged(() => MessageName);
                RaisePropertyChanged(() => IsNameValid);
            }
        }

        /// <summary>
        /// Null and empty names both count as invalid, and Store checks this before handing the
        /// message on.
        /// </summary>
        public bool IsNameValid => !string.IsNullOrEmpty(MessageName);

        public FreeMessageItemBaseViewModel Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// ViewModel material for data binding to view
        ///
        /// When the message type has changed, replace the view model for message
        /// </summary>
        public MessageBase.MessageTypes MessageType
        {
            get { return _messageType; }
            set
            {
                if (_messageType != value)
                {
                    _messageType = value;
                    RaisePropertyChanged(() => MessageType);
                    SetMessageType(_messageType);
                }
            }
        }

        public Dictionary<MessageBase.MessageTypes,string> MessageTypes { get { return _messageTypes; } set { _messageTypes = value; RaisePropertyChanged(()=> MessageTypes); } }

        /// <summary>
        /// Action that gets hooked up to the "Click to Output" button
        /// 
        /// Writes the bytes of the current message to the device.
        /// </summary>
        private void SendToOutput()
        {
            // Bytes are taken from the current item's model at click time, so every field edit
            // already written back into the model is included.
            List<byte> bytes = Message.OutputBytes();
            _genericDevice.TestClientWrite(bytes.ToArray());
        }

        public string OutputDisplayString
        {
            get { return _outputDisplayString; }
            set
            {
                _outputDisplayString = value;
                RaisePropertyChanged(() => OutputDisplayString);
            }
        }

        private void Store()
        {
            if (IsNameValid)
            {
                // Stores the underlying MessageBase rather than the item view model. With no owner
                // set, nothing happens.
                _owner?.StoreMessage(Message.Message);
            }
        }
    }
}

/*
 * Connects the free-form message editor to the shared MessageStoreManager store of named messages.
 * It owns one FreeMessageViewModel, to which it passes itself as owner. It keeps Messages as the
 * list of stored names and refreshes it after each successful store, delete or rename. The
 * commands are created on first access and call private actions that act on _selectedMessageName.
 * The public LoadMessage overload also sets that selection.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;
    using Thorlabs.MotionControl.Tools.WPF;

  
    public class FreeMessageManagerViewModel : ObservableObject, IFreeMessageOwner
    {
        private FreeMessageViewModel _freeMessage;
        private List<string> _messages;
        private string _selectedMessageName;
        private string _renameString;
        private bool _isOpen;

        #region Event Handlers
        private ICommand _getLoadMessageRelayCommand;

        public ICommand ClickLoadMessageCommand
        {
            // The command is created on the first get and then cached, so later gets return the
            // same instance.
            get { return _getLoadMessageRelayCommand ?? (_getLoadMessageRelayCommand = new RelayCommand(LoadMessage)); }
        }

        private ICommand _getStoreMessageRelayCommand;

        public ICommand ClickStoreMessageCommand
        {
            get { return _getStoreMessageRelayCommand ?? (_getStoreMessageRelayCommand = new RelayCommand(StoreMessage)); }
        }

        private ICommand _getDeleteMessageRelayCommand;

        public ICommand ClickDeleteMessageCommand
        {
            get { return _getDeleteMessageRelayCommand ?? (_getDeleteMessageRelayCommand = new RelayCommand(DeleteMessage)); }
        }

        private ICommand _getNewMessageRelayCommand;

        public ICommand ClickNewMessageCommand
        {
            get { return _getNewMessageRelayCommand ?? (_getNewMessageRelayCommand = new RelayCommand(NewMessage)); }
        }

        private ICommand _getRenameMessageRelayCommand;

        public ICommand ClickRenameMessageCommand
        {
            get { return _getRenameMessageRelayCommand ?? (_getRenameMessageRelayCommand = new RelayCommand(RenameMessage)); }
        }

        #endregion Event Handlers

        public FreeMessageManagerViewModel(IGenericDeviceCLI genericDevice, IOutputView outputView)
        {
            // initialise messages

            FreeMessage = new FreeMessageViewModel(this, genericDevice, outputView);

            // Each refresh replaces Messages with a new list rather than changing the old one. The
            // setter's PropertyChanged then updates bindings.
            Messages = MessageStoreManager.Instance.MessageNames();


        }
        public FreeMessageViewModel FreeMessage
        {
            get { return _freeMessage; }
            private set
            {
                _freeMessage = value;
                RaisePropertyChanged(() => FreeMessage);
            }
        }
        public List<string> Messages { get { return _messages; } set { _messages = value; RaisePropertyChanged(() => Messages); } }

        public string SelectedMessageName { get { return _selectedMessageName; } set { _selectedMessageName = value; RaisePropertyChanged(() => SelectedMessageName); } }

        public bool IsOpen { get { return _isOpen; } set { _isOpen = value; RaisePropertyChanged(() => IsOpen); } }
        public string RenameString { get { return _renameString; } set { _renameString = value; RaisePropertyChanged(() => RenameString); } }

        public void LoadMessage(string messageName)
        {
            // Names not in the cached list are ignored, which leaves the selection and the editor
            // unchanged. This includes names stored after the last refresh of Messages.
            if (Messages.Contains(messageName))
            { 
                SelectedMessageName = messageName;
                FreeMessage.SetMessage(MessageStoreManager.Instance.GetMessage(messageName));
            }
        }

        /// <summary>
        /// This is the command path. It loads whatever _selectedMessageName holds without checking
        /// it against Messages.
        /// </summary>
        private void LoadMessage()
        {
            FreeMessage.SetMessage(MessageStoreManager.Instance.GetMessage(_selectedMessageName));
        }

        private void NewMessage()
        {
            // Replaces the editor's content with a new simple header message. Nothing reaches the
            // store until StoreMessage runs.
            FreeMessage.SetMessage(new HeaderMessageSimple());
        }

        private void DeleteMessage()
        {
            // The name list is reloaded only when the store reports that the message was removed.
            if (MessageStoreManager.Instance.RemoveMessage(_selectedMessageName))
            {
                Messages = MessageStoreManager.Instance.MessageNames();
            }
        }

        private void  RenameMessage()
        {
            // IsOpen is cleared first, so it ends up false whether or not the rename succeeds.
            IsOpen = false;
            if (MessageStoreManager.Instance.RenameMessage(_selectedMessageName, _renameString))
            {
                Messages = MessageStoreManager.Instance.MessageNames();
            }

        }


        private void StoreMessage()
        {
            // Stores the message that the editor currently holds.
            StoreMessage(FreeMessage.Message.Message);
        }

        /// <summary>
        /// Returns the store's result. On failure Messages is left as it was.
        /// </summary>
        public bool StoreMessage(MessageBase message)
        {

            if (MessageStoreManager.Instance.UpdateMessage(message))
            {
                Messages = MessageStoreManager.Instance.MessageNames();
                return true;
            }

            return false;
        }
    }
}

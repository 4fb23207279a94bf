/*
 * Edits the 16-bit data field of a simple header message through one integer editor built with an
 * Int16 descriptor and the CanToggle option. Each edit is cast to ushort, stored in the message,
 * and broadcast. The parameterless constructor creates a new message and starts the editor at 0.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;

    public class FreeMessagHeaderViewModel : FreeMessageItemBaseViewModel
    {
        private IntegerParameterViewModel _dataViewModel;
        private readonly HeaderMessageSimple _message;

        public FreeMessagHeaderViewModel() : base(new HeaderMessageSimple())
        {
            _message = _baseMessage as HeaderMessageSimple;
            // Starts at 0 rather than reading the new message's Data. The other constructor reads
            // _message.Data.
            DataViewModel = new IntegerParameterViewModel(0, new IntegerParameterViewModel.Int16ParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.CanToggle, false, false));
            DataViewModel.UpdateSourceValue += DataViewModel_UpdateSourceValue;

        }

        public FreeMessagHeaderViewModel(HeaderMessageSimple  message) : base(message)
        {
            _message = message;  
            DataViewModel = new IntegerParameterViewModel(_message.Data, new IntegerParameterViewModel.Int16ParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.CanToggle, false, false));
            DataViewModel.UpdateSourceValue += DataViewModel_UpdateSourceValue;

        }

        private void DataViewModel_UpdateSourceValue(long value)
        {
            // The (ushort) cast keeps only the low 16 bits and does not throw. For example, 65536
            // becomes 0 and -1 becomes 65535.
            _message.Data = (ushort) value;
            BroadcastParameterChanged();
        }

        public IntegerParameterViewModel DataViewModel
        {
            get { return _dataViewModel; }
            set
            {
                _dataViewModel = value;
                RaisePropertyChanged(() => DataViewModel);
            }
        }
    }
}

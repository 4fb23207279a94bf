/*
 * Edits a header message that carries a data byte and an ID byte. Each field gets its own
 * byte-range integer editor, and each edit is written into the message and then broadcast. Data is
 * stored with a truncating cast. ID uses Convert.ToByte, which throws when the value is out of
 * range. The parameterless constructor creates its own message and starts the data editor at 0
 * rather than at the message's Data.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;

    public class FreeMessagHeaderIdViewModel : FreeMessageItemBaseViewModel
    {
        private IntegerParameterViewModel _dataViewModel;
        private readonly HeaderMessageWithID _message;
        private IntegerParameterViewModel _IDViewModel;

        public FreeMessagHeaderIdViewModel() : base(new HeaderMessageWithID())
        {
            _message = _baseMessage as HeaderMessageWithID;
            // The data editor starts at literal 0 here. The other constructor seeds it from
            // message.Data.
            DataViewModel = new IntegerParameterViewModel(0, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, false));
            DataViewModel.UpdateSourceValue += DataViewModel_UpdateSourceValue;

            // If the as cast yields null, the ?? 0 starts the ID editor at zero.
            IdViewModel = new IntegerParameterViewModel(_message?.ID ?? 0, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, true));
            IdViewModel.UpdateSourceValue += IDViewModel_UpdateSourceValue;
        }

        public FreeMessagHeaderIdViewModel(HeaderMessageWithID message) : base(message)
        {
            _message = message;
            DataViewModel = new IntegerParameterViewModel(message.Data, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, false));
            DataViewModel.UpdateSourceValue += DataViewModel_UpdateSourceValue;

            IdViewModel = new IntegerParameterViewModel(message.ID, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, true));
            IdViewModel.UpdateSourceValue += IDViewModel_UpdateSourceValue;

        }

        private void DataViewModel_UpdateSourceValue(long value)
        {
            // The (byte) cast truncates silently. For example, 257 becomes 1.
            _message.Data = (byte)value;
            BroadcastParameterChanged();
        }

        private void IDViewModel_UpdateSourceValue(long value)
        {
            // Convert.ToByte throws OverflowException for values outside 0 to 255. For example,
            // 256 throws rather than wrapping to 0.
            _message.ID = System.Convert.ToByte(value);
            BroadcastParameterChanged();
        }

        public IntegerParameterViewModel IdViewModel
        {
            get { return _IDViewModel; }
            set
            {
                _IDViewModel = value;
                RaisePropertyChanged(() => IdViewModel);
            }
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

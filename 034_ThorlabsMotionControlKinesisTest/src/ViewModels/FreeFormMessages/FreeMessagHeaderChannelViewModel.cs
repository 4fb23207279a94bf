/*
 * Edits a header message that carries a data byte and a channel byte. Each field gets its own
 * byte-range integer editor, and each editor's UpdateSourceValue handler writes the new value into
 * the message and calls BroadcastParameterChanged. The two handlers convert differently: data uses
 * a truncating cast, while channel uses Convert.ToByte, which throws when the value is out of
 * range. The parameterless constructor builds a new message and starts its data editor at a
 * literal 0 instead of reading the message.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;

    public class FreeMessagHeaderChannelViewModel : FreeMessageItemBaseViewModel
    {
        private IntegerParameterViewModel _dataViewModel;
        private readonly HeaderMessageWithChannel _message;
        private IntegerParameterViewModel _channelViewModel;

        public FreeMessagHeaderChannelViewModel() : base(new HeaderMessageWithChannel())
        {
            _message = _baseMessage as HeaderMessageWithChannel;
            // The data editor starts at 0 here. The message-taking constructor reads _message.Data
            // instead.
            DataViewModel = new IntegerParameterViewModel(0, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, false));
            DataViewModel.UpdateSourceValue += DataViewModel_UpdateSourceValue;

            // The as cast can leave _message null. The ?? 0 starts the channel editor at zero in
            // that case.
            ChannelViewModel = new IntegerParameterViewModel(_message?.Channel ?? 0, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, true));
            ChannelViewModel.UpdateSourceValue += ChannelViewModel_UpdateSourceValue;
        }

        public FreeMessagHeaderChannelViewModel(HeaderMessageWithChannel message) : base(message)
        {
            _message = message;
            DataViewModel = new IntegerParameterViewModel(_message.Data, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, false));
            DataViewModel.UpdateSourceValue += DataViewModel_UpdateSourceValue;

            ChannelViewModel = new IntegerParameterViewModel(_message.Channel, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, true));
            ChannelViewModel.UpdateSourceValue += ChannelViewModel_UpdateSourceValue;

        }

        private void DataViewModel_UpdateSourceValue(long value)
        {
            // The (byte) cast keeps only the low 8 bits and does not throw. For example, 300
            // becomes 44 and 256 becomes 0.
            _message.Data = (byte)value;
            BroadcastParameterChanged();
        }

        public IntegerParameterViewModel ChannelViewModel
        {
            get { return _channelViewModel; }
            set
            {
                _channelViewModel = value;
                RaisePropertyChanged(() => ChannelViewModel);
            }
        }

        private void ChannelViewModel_UpdateSourceValue(long value)
        {
            // Convert.ToByte throws OverflowException outside 0 to 255, unlike the truncating cast
            // used for Data.
            _message.Channel = System.Convert.ToByte(value);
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

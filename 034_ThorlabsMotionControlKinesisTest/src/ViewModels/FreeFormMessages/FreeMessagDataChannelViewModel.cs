/*
 * Edits the channel byte of a long message that carries a channel, in addition to the parameter
 * collection the base class provides. Both constructors create a byte-range integer editor seeded
 * from the message's Channel and subscribe to its updates. Each edit is converted to a byte,
 * stored in the message, and broadcast. The parameterless constructor builds a fresh message and
 * reads it back from _baseMessage.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;

    public class FreeMessagDataChannelViewModel : FreeMessageDataItemBaseViewModel
    {
        private readonly LongMessageWithChannel _message;
        private IntegerParameterViewModel _channelViewModel;

        public FreeMessagDataChannelViewModel() : base(new LongMessageWithChannel())
        {
            // The as cast gives null if the base holds some other type. In that case the ?? 0
            // below seeds the editor with zero.
            _message = _baseMessage as LongMessageWithChannel;
            ChannelViewModel = new IntegerParameterViewModel(_message?.Channel ?? 0, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, true));
            ChannelViewModel.UpdateSourceValue += ChannelViewModel_UpdateSourceValue;
        }

        public FreeMessagDataChannelViewModel(LongMessageWithChannel message) : base(message)
        {
            _message = message;
            ChannelViewModel = new IntegerParameterViewModel(message.Channel, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, true));
            ChannelViewModel.UpdateSourceValue += ChannelViewModel_UpdateSourceValue;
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
            // Convert.ToByte throws OverflowException for values outside 0 to 255 instead of
            // wrapping. For example, 256 throws rather than becoming 0.
            _message.Channel = System.Convert.ToByte(value);
            BroadcastParameterChanged();
        }

    }
}

/*
 * Edits the ID byte of a long message that carries an ID, in addition to the base class's
 * parameter collection. Both constructors seed a byte-range integer editor from the message's ID
 * and subscribe to its updates. Each edit is stored as a byte and then broadcast. The
 * parameterless constructor creates its own message and recovers it from _baseMessage.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;

    public class FreeMessagDataIdViewModel : FreeMessageDataItemBaseViewModel
    {
        private readonly LongMessageWithID _message;
        private IntegerParameterViewModel _IdViewModel;

        public FreeMessagDataIdViewModel() : base(new LongMessageWithID())
        {
            // The as cast yields null if the base holds another type. The ?? 0 below then starts
            // the editor at zero.
            _message = _baseMessage as LongMessageWithID;
            IdViewModel = new IntegerParameterViewModel(_message?.ID ?? 0, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, true));
            IdViewModel.UpdateSourceValue += IDViewModel_UpdateSourceValue;
        }

        public FreeMessagDataIdViewModel(LongMessageWithID message) : base(message)
        {
            _message = message;
            IdViewModel = new IntegerParameterViewModel(message.ID, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, true));
            IdViewModel.UpdateSourceValue += IDViewModel_UpdateSourceValue;
        }

        public IntegerParameterViewModel IdViewModel
        {
            get { return _IdViewModel; }
            set
            {
                _IdViewModel = value;
                RaisePropertyChanged(() => IdViewModel);
            }
        }


        private void IDViewModel_UpdateSourceValue(long value)
        {
            // Convert.ToByte throws OverflowException for values outside 0 to 255. For example,
            // 300 throws instead of being truncated.
            _message.ID = System.Convert.ToByte(value);
            BroadcastParameterChanged();
        }
    }
}

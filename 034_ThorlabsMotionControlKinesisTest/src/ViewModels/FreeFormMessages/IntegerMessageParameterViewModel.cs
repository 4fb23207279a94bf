/*
 * Adapts any integer-valued message parameter to an IntegerParameterViewModel. The editor is
 * seeded with the parameter's LongValue, and its range and behaviour come from the descriptor the
 * caller supplies. Each edit is written back through SetLongValue and then broadcast to listeners.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;

    public class IntegerMessageParameterViewModel : MessageParameterBaseViewModel
    {
        private IntegerParameterViewModel _parameterViewModel;

        public IntegerMessageParameterViewModel(MessageParameterBase messageParameterBase, IntegerParameterViewModel.ParameterDescriptor parameterDescriptor) : base(messageParameterBase)
        {
            // _messageParameterBase is assigned by the base constructor, which has already run by
            // the time this line executes.
            ParameterViewModel = new IntegerParameterViewModel(_messageParameterBase.LongValue(), parameterDescriptor);
            ParameterViewModel.UpdateSourceValue += ParameterViewModel_UpdateSourceValue;
        }

        private void ParameterViewModel_UpdateSourceValue(long value)
        {
            // The model is updated before BroadcastParameterChanged, so listeners read the new
            // value.
            _messageParameterBase.SetLongValue(value);
            BroadcastParameterChanged();
        }

        public IntegerParameterViewModel ParameterViewModel
        {
            get { return _parameterViewModel; }
            set
            {
                _parameterViewModel = value;
                RaisePropertyChanged(() => ParameterViewModel);
            }
        }
    }
}

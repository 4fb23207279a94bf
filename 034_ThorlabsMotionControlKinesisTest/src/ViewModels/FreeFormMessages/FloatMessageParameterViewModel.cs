/*
 * Wraps a float message parameter in an editable FloatParameterViewModel and writes edits back to
 * the model. The editor starts from the parameter's Data. Its UpdateSourceValue event stores each
 * new value in the model and then calls BroadcastParameterChanged.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    public class FloatMessageParameterViewModel : MessageParameterBaseViewModel
    {
        private FloatParameterViewModel _parameterViewModel;
        private readonly Model.FreeFormMessages.MessageParameterFloat _messageParameterFloat;

        public FloatMessageParameterViewModel(Model.FreeFormMessages.MessageParameterFloat messageParameterFloat) : base(messageParameterFloat)
        {
            _messageParameterFloat = messageParameterFloat;
            ParameterViewModel = new FloatParameterViewModel(_messageParameterFloat.Data);
            ParameterViewModel.UpdateSourceValue += ParameterViewModel_UpdateSourceValue;

        }

        /// <summary>
        /// Runs only when the editor reports a changed value. The model is updated before listeners
        /// are notified.
        /// </summary>
        private void ParameterViewModel_UpdateSourceValue(float value)
        {
            _messageParameterFloat.Data = value;
            BroadcastParameterChanged();     
        }

        /// <summary>
        /// Assigning a new instance here does not move the UpdateSourceValue subscription to it.
        /// </summary>
        public FloatParameterViewModel ParameterViewModel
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

/*
 * Base for view models that wrap a single message parameter model. It exposes the parameter's name
 * and data type, and subclasses call BroadcastParameterChanged to report edits together with the
 * parameter's text form.
 */
using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    public abstract class MessageParameterBaseViewModel : Tools.WPF.ObservableObject
    {
        #region Delegates
        public delegate void ParameterChangedDelegate(MessageParameterBaseViewModel message, string displayString);

        #endregion

        #region Fields

        protected readonly MessageParameterBase _messageParameterBase;

        #endregion

        /// <summary>
        /// This is a public delegate field rather than an event, so handlers are added with +=, and
        /// any holder of the object can also invoke or replace it.
        /// </summary>
        public ParameterChangedDelegate ParameterChanged;

        protected MessageParameterBaseViewModel(MessageParameterBase messageParameterBase)
        {
            _messageParameterBase = messageParameterBase;
        }

        public MessageParameterBase MessageParameter => _messageParameterBase;

        public string Name
        {
            get { return _messageParameterBase.ParameterName; }
            set
            {
                _messageParameterBase.ParameterName = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string DataType => _messageParameterBase.DataType();

        protected void BroadcastParameterChanged()
        {
            // A null parameter or a null text yields an empty display string, and nothing is sent
            // when no handler is attached.
            ParameterChanged?.Invoke(this, _messageParameterBase?.ToString() ?? "");
        }
    }
}

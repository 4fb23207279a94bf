/*
 * Reads and writes the long message's reserved-field count directly, passing null as the base
 * parameter model.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    /// <summary>
    /// ViewModel for the final portion of a long message packet,
    /// exposing only its reserved fields.
    /// </summary>
    public class TerminalMessageParameterViewModel : MessageParameterBaseViewModel
    {
        private readonly Model.FreeFormMessages.LongMessageBase _longMessageBase;

        public TerminalMessageParameterViewModel(Model.FreeFormMessages.LongMessageBase longMessageBase)
            : base(null)
        {
            _longMessageBase = longMessageBase;
        }

        public int ReservedFields
        {
            get { return _longMessageBase.ReservedFields; }
            set
            {
                // With no long message attached, the value is dropped, but the property
                // notification and ParameterChanged still run.
                if (_longMessageBase != null)
                {
                    _longMessageBase.ReservedFields = value;
                }
                RaisePropertyChanged(() => ReservedFields);
                // Handlers receive a null display string here, whereas BroadcastParameterChanged
                // would send an empty one.
                ParameterChanged(this, null);
            }
        }
    }

}

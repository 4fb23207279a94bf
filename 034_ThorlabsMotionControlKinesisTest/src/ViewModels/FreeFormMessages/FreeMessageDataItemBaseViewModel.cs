/*
 * Base class for long messages that carry a parameter collection. It builds a
 * MessageParameterCollectionViewModel from the message and forwards every ParameterChanged from
 * that collection as its own BroadcastParameterChanged.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;

    public class FreeMessageDataItemBaseViewModel : FreeMessageItemBaseViewModel
    {
        private readonly MessageParameterCollectionViewModel _parameterCollection;
  
        public FreeMessageDataItemBaseViewModel(LongMessageBase message) : base(message)
        {

            _parameterCollection = new MessageParameterCollectionViewModel();
            // The handler is attached before Initialize, so any change raised while the collection
            // is being filled is forwarded as well.
            _parameterCollection.ParameterChanged += (_,__) => BroadcastParameterChanged();
            _parameterCollection.Initialize(_baseMessage as LongMessageBase);
        }


        public MessageParameterCollectionViewModel ParameterCollection
        {
            get { return _parameterCollection; }
        }
    }

}

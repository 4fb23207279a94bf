/*
 * A long-message view model with no extra header fields. Both constructors hand a LongMessage to
 * the base class, which builds the parameter collection from it.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;

    public class FreeMessagDataViewModel : FreeMessageDataItemBaseViewModel
    {
        public FreeMessagDataViewModel() : base(new LongMessage())
        {

        }

        public FreeMessagDataViewModel(LongMessage message) : base(message)
        {
        }
    }
}

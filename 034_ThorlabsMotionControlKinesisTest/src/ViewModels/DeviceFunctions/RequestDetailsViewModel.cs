/*
 * Invokes a device request method through reflection, building arguments from cached parameter
 * view models and logging to the owner's output view. The input view models are built on first
 * read and cached, and NeedsInputParameters follows their count. On success nothing further is
 * logged. A DeviceException unwrapped from the reflection wrapper is logged with its message and
 * its extra details, and any other failure is logged as full exception text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public class RequestDetailsViewModel : DetailsBaseViewModel
    {
        public RequestDetailsViewModel(ITestClientDeviceViewModel owner, Element element, IGenericDeviceCLI device)
            : base(owner, element, device)
        {
        }

        /// <summary>
        /// Builds a new list with its own builder calls, so it is not the cached InputCollection
        /// list.
        /// </summary>
        protected override List<ElementItemViewModel> GetDefaultDisplayDetails()
        {
            return Details.ParameterItemCollection.Select(item => ElementCollectionItemViewModelBuilder.BuildViewModel(item)).ToList();
        }

        private List<ElementItemViewModel> _inputViewModels;

        public List<ElementItemViewModel> InputCollection
        {
            // Built lazily on first read and kept until the setter replaces it, so edited values
            // persist between requests.
            get { return _inputViewModels ?? (_inputViewModels = Details.ParameterItemCollection.Select(item=>ElementCollectionItemViewModelBuilder.BuildViewModel(item)).ToList()); }
            set
            {
                _inputViewModels = value;
                RaisePropertyChanged(() => InputCollection);
                // NeedsInputParameters depends on the list's count, so it is notified along with
                // the list.
                RaisePropertyChanged(() => NeedsInputParameters);
            }
        }

        public bool NeedsInputParameters
        {
            get { return InputCollection.Count > 0; }
        }

        protected override void InvokeCommand()
        {

            // Logged before the member check, so failed attempts are still recorded.
            Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Comment, string.Format("Requesting Parameter {0}", Element.MemberInfo.Name));

            // Only a MethodInfo can be invoked; any other member kind is reported as an error and
            // the method returns.
            var method = Element.MemberInfo as MethodInfo;
            if (method == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, string.Format("Error invoking property {0}", Element.MemberInfo.Name)); 
                return;
            }

            try
            {
                if (method.GetParameters().Length > 0)
                {
                    // The flattened input values are converted by the element's details into the
                    // method's argument array.
                    var inputObject = NeedsInputParameters ? ElementCollectionItemViewModel.GetFlattenedObjects(InputCollection).ToArray() : null;
                    var args = NeedsInputParameters ? Element.GetDetails().ObjectListToObject(inputObject) : null;
                    method.Invoke(Device, args);
                }
                else
                {
                    // A parameterless method is called with an explicit empty argument array.
                    method.Invoke(Device, new object[] { });
                }
            }
            catch (System.Exception e)
            {
                // Exceptions thrown by the invoked method arrive wrapped in
                // TargetInvocationException, so the DeviceException must be taken from
                // InnerException.
                if (e is TargetInvocationException)
                {
                    var deviceException = e.InnerException as DeviceException;
                    if (deviceException != null)
                    {
                        // The exception's Details() text is passed to the output view as a
                        // separate argument next to the message.
                        Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Device Exception " + deviceException.Message, deviceException.Details());
                        return;
                    }
                }
                // Anything else, including a reflection argument mismatch, logs the whole
                // exception.
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, string.Format("Error invoking property {0}", e)); 
            }
        }
    }
}

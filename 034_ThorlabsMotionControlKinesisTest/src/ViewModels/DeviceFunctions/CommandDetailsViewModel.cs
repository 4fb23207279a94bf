/*
 * Calls one device method through reflection, using arguments gathered from parameter view models,
 * and logs the start, success or failure to the owner's output view. The input view models are
 * built on first use from the details' parameter items and then cached. NeedsInputParameters
 * follows their count. When the device throws, reflection wraps the error, so the catch block
 * unwraps a DeviceException into a short message and logs any other failure as full exception
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public class CommandDetailsViewModel : DetailsBaseViewModel
    {
        public CommandDetailsViewModel(ITestClientDeviceViewModel owner, Element element, IGenericDeviceCLI device)
            : base(owner, element, device)
        {
        }

        /// <summary>
        /// Builds a new list from the same parameter items with its own builder calls, so it is a
        /// different list from the cached InputCollection.
        /// </summary>
        protected override List<ElementItemViewModel> GetDefaultDisplayDetails()
        {
            return Details.ParameterItemCollection.Select(item => ElementCollectionItemViewModelBuilder.BuildViewModel(item)).ToList();
        }

        private List<ElementItemViewModel> _inputViewModels;

        public List<ElementItemViewModel> InputCollection
        {
            // Built once on first read and reused until the setter replaces it, so values edited
            // in these view models survive repeated reads and invocations.
            get { return _inputViewModels ?? (_inputViewModels = Details.ParameterItemCollection.Select(item=>ElementCollectionItemViewModelBuilder.BuildViewModel(item)).ToList()); }
            set
            {
                _inputViewModels = value;
                RaisePropertyChanged(() => InputCollection);
                // NeedsInputParameters is derived from this list's count, so replacing the list
                // must notify it as well.
                RaisePropertyChanged(() => NeedsInputParameters);
            }
        }

        public bool NeedsInputParameters
        {
            // Reading this forces the lazy build of InputCollection.
            get { return InputCollection.Count > 0; }
        }

        protected override void InvokeCommand()
        {

            // Logged before the member is checked, so every attempt shows up in the output,
            // including ones that fail at once.
            Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Comment, "Calling Command " + Element.MemberInfo.Name );

            // The element's member may be a property or another member kind, and only a MethodInfo
            // can be invoked here.
            var method = Element.MemberInfo as MethodInfo;
            if (method == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, string.Format("Error invoking method {0}", Element.MemberInfo.Name));
                return;
            }
            
            try
            {
                if (method.GetParameters().Length > 0)
                {
                    // Flattens the values held by the input view models, and the element's details
                    // turn that flat list into the argument array for the call.
                    var inputObject = NeedsInputParameters ? ElementCollectionItemViewModel.GetFlattenedObjects(InputCollection).ToArray() : null;
                    var args = NeedsInputParameters ? Element.GetDetails().ObjectListToObject(inputObject) : null;
                    method.Invoke(Device, args);
                }
                else
                {
                    // A parameterless method still gets an explicit empty argument array.
                    method.Invoke(Device, new object[] { });
                }
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Response, string.Format("Setter {0} succeded", Element.MemberInfo.Name));
            }
            catch (System.Exception e)
            {
                // Reflection wraps anything thrown by the target method in
                // TargetInvocationException, so the device's own error is found in InnerException.
                if (e is TargetInvocationException && e.InnerException is DeviceException)
                {
                    Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Device Exception " + e.InnerException.Message); 
                    return;
                }

                // Any other failure, such as an argument-count or type mismatch, logs the whole
                // exception text.
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, string.Format("Error invoking property {0}", e)); 
            }
        }
    }
}

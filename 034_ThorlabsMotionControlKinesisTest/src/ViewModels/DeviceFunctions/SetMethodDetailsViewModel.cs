/*
 * Invokes a device setter method through reflection, using the values held in the inherited
 * display collection as arguments, and logs the attempt, success or failure to the owner's output
 * view. Unlike the command and request view models, it keeps no separate input list and always
 * builds arguments, whatever the method's parameter count. A DeviceException unwrapped from
 * reflection is logged with its details, and any other exception is logged in full.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public class SetMethodDetailsViewModel : DetailsBaseViewModel
    {
        public SetMethodDetailsViewModel(ITestClientDeviceViewModel owner, Element element, IGenericDeviceCLI device)
            : base(owner, element, device)
        {
        }

        protected override List<ElementItemViewModel> GetDefaultDisplayDetails()
        {
            // Passes true as the builder's second argument. InvokeCommand later reads the argument
            // values back from DisplayCollection.
            return Details.ParameterItemCollection.Select(item => ElementCollectionItemViewModelBuilder.BuildViewModel(item, true)).ToList();
        }


        protected override void InvokeCommand()
        {
            // Logged before the member check, so every attempt is recorded.
            Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Comment, string.Format("Setting Parameter {0}", Element.MemberInfo.Name));
            
            var method = Element.MemberInfo as MethodInfo;
            if (method == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, string.Format("Error invoking method {0}", Element.MemberInfo.Name));
                return;
            }
            
            try
            {
                // Arguments always come from DisplayCollection, flattened and converted by the
                // element's details into the argument array.
                var inputObject = ElementCollectionItemViewModel.GetFlattenedObjects(DisplayCollection).ToArray();
                var args =  Element.GetDetails().ObjectListToObject(inputObject);
                method.Invoke(Device, args);
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Response, string.Format("Setter {0} succeded", Element.MemberInfo.Name)); 
            }
            catch (System.Exception e)
            {
                // The device's error arrives wrapped by reflection, so it is unwrapped from
                // InnerException before the type test.
                if (e is TargetInvocationException)
                {
                    var deviceException = e.InnerException as DeviceException;
                    if (deviceException != null)
                    {
                        Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Device Exception " + deviceException.Message, deviceException.Details());
                        return;
                    }
                }
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, string.Format("Error invoking property {0}", e)); 
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;
using Thorlabs.MotionControl.TestClient;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    /// <summary>
    /// Details panel for a device property. Invoking it reads the property by reflection, writes
    /// the value to the owner's output log, and replaces the display tree with the new value under
    /// the label "Return Value".
    /// </summary>
    public class PropertyDetailsViewModel : DetailsBaseViewModel
    {
        public PropertyDetailsViewModel(ITestClientDeviceViewModel owner, Element element, IGenericDeviceCLI device) 
            : base(owner, element, device)
        {
        }

        public string ReturnType
        {
            get
            {
                if (Details.ReturnType != null)
                {
                    return Details.ReturnType.Name;
                }
                return "void";
            }
        }

        protected override List<ElementItemViewModel> GetDefaultDisplayDetails()
        {
            // Before the first read, the panel shows the structure from the element's return value
            // description.
            return new List<ElementItemViewModel> { ElementCollectionItemViewModelBuilder.BuildViewModel(Details.ReturnValueItemCollection) };
        }



        protected override void InvokeCommand()
        {
            Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Comment, string.Format("Getting Property {0}", Element.MemberInfo.Name));

            PropertyInfo propertyInfo = Element.MemberInfo as PropertyInfo;
            // Only property members can be read here. Any other member kind is reported as an
            // error, and nothing is read.
            if (propertyInfo == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, string.Format("Error invoking property {0}", Element.MemberInfo.Name));
                return;
            }

            try
            {
                object retVal = propertyInfo.GetValue(Device);

                // Simple values are printed inline, for example "Property Name returned 5", while
                // richer objects are logged as a name-value dictionary. A null value makes GetType
                // throw, which the generic handler reports as an error.
                if (Element.TestClientElementDetails.IsSimpleType(retVal.GetType()))
                {
                    Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Response, string.Format(@"Property {0} returned {1}", Element.MemberInfo.Name, retVal));
                }
                else
                {
                    Dictionary<string, object> ret = Element.GetDetails().ObjectToObjectList(retVal);

                    Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Response, string.Format(@"Property {0} returned", Element.MemberInfo.Name), ret);
                }

                // The display tree is replaced only after logging succeeds, so a failure keeps the
                // previous values on screen.
                DisplayCollection = new List<ElementItemViewModel>
                {
                    ElementCollectionItemViewModelBuilder.BuildViewModel(Element.TestClientElementDetails.ConvertObjectToElementCollectionItem("Return Value", retVal, propertyInfo, false, false))
                };
            }
            catch (Exception exception)
            {
                // A DeviceException raised by the property getter arrives wrapped in
                // TargetInvocationException, so its inner message and details are reported. Every
                // other exception is logged in full.
                if (exception is TargetInvocationException)
                {
                    DeviceException deviceException = exception.InnerException as DeviceException;
                    if (deviceException != null)
                    {
                        Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Device Exception " + deviceException.Message, deviceException.Details());
                        return;
                    }
                }
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, string.Format("Error invoking property {0}", exception));
            }
        }
    }
}

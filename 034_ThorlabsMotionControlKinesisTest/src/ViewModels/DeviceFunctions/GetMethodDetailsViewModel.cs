using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    /// <summary>
    /// Details panel for getter methods. It builds editable inputs from the method's parameter
    /// description, calls the method on the device by reflection and shows the returned value.
    /// Results go both to the owner's output log, as a name-value dictionary, and into
    /// DisplayCollection, as a rebuilt tree.
    /// </summary>
    public class GetMethodDetailsViewModel : DetailsBaseViewModel
    {
        public GetMethodDetailsViewModel(ITestClientDeviceViewModel owner, Element element, IGenericDeviceCLI device) 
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

        private List<ElementItemViewModel> _inputViewModels;

        public List<ElementItemViewModel> InputCollection
        {
            get
            {
                // Built on first read from the parameter description. NeedsInputParameters reads
                // this list too, so asking whether inputs are needed also builds it.
                return _inputViewModels ?? (_inputViewModels = Details.ParameterItemCollection.Select(item => ElementCollectionItemViewModelBuilder.BuildViewModel(item)).ToList());
            }
            set
            {
                _inputViewModels = value;
                RaisePropertyChanged(() => InputCollection);
                RaisePropertyChanged(() => NeedsInputParameters);
            }
        }

        public bool NeedsInputParameters
        {
            get { return InputCollection.Count > 0; }
        }

        protected override List<ElementItemViewModel> GetDefaultDisplayDetails()
        {
            return new List<ElementItemViewModel>{ElementCollectionItemViewModelBuilder.BuildViewModel(Details.ReturnValueItemCollection)};
        }

        protected override void InvokeCommand()
        {
            Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Comment, string.Format("Getting Parameter {0}", Element.MemberInfo.Name));

            MethodInfo methodInfo = Element.MemberInfo as MethodInfo;
            if (methodInfo == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, string.Format("Error invoking property {0}", Element.MemberInfo.Name));
                return;
            }

            try
            {
                // The editable tree is flattened into a plain value list, then regrouped by the
                // element details into the argument array. A method with no parameters is invoked
                // with null arguments.
                object[] parameters = NeedsInputParameters ? ElementCollectionItemViewModel.GetFlattenedObjects(InputCollection).ToArray() : null;
                object[] parameters2 = NeedsInputParameters ? Element.GetDetails().ObjectListToObject(parameters) : null;

                object retVal = methodInfo.Invoke(Device, parameters2);
                // The raw return value is converted to a dictionary only for the output log;
                // DisplayCollection is built from retVal itself below.
                Dictionary<string, object> ret = Element.GetDetails().ObjectToObjectList(retVal);
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Response, string.Format(@"Getter {0} returned", Element.MemberInfo.Name), ret);

                // Keeps the label of the current first display item, so the refreshed tree shows
                // the same name. With no items, the name stays null.
                string name = null;
                if (DisplayCollection != null)
                {
                    if (DisplayCollection.Any())
                    {
                        name = DisplayCollection.First().ParameterName;
                    }
                }
                DisplayCollection = new List<ElementItemViewModel>
                {
                    ElementCollectionItemViewModelBuilder.BuildViewModel(Element.TestClientElementDetails.ConvertObjectToElementCollectionItem(name, retVal, methodInfo, false, false))
                };
            }
            catch (Exception exception)
            {
                // Reflection wraps exceptions thrown inside the device call, so the inner
                // DeviceException is unpacked to report its message and details. Any other
                // failure, including bad arguments, is written as the full exception text.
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

using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    /// <summary>
    /// Base for the detail panels shown for a selected device member, plus a factory that picks the
    /// concrete panel. Each panel caches the element's details at construction, exposes a lazily
    /// built display list, and has a single invoke command that subclasses override to call the
    /// device.
    /// </summary>
    public abstract class DetailsBaseViewModel : ObservableObject
    {
        private List<ElementItemViewModel> _resultViewModels;
        private ICommand _getInvokeCommand;

        protected abstract List<ElementItemViewModel> GetDefaultDisplayDetails();

        /// <summary>
        /// Flags are tested in a fixed order. Property wins over Method, and within Method, Cmd
        /// beats Request, Getter and Setter, so an element with several flags gets the first
        /// matching panel. A method element with none of those four flags yields null, as does any
        /// other view model type.
        /// </summary>
        public static DetailsBaseViewModel CreateViewModel(ITestClientDeviceViewModel owner, ElementBaseViewModel elementBaseViewModel, IGenericDeviceCLI device)
        {
            ElementViewModel elementViewModel = elementBaseViewModel as ElementViewModel;
            if (elementViewModel != null)
            {
                Element.TestClientElementDetails testClientElementDetails = elementViewModel.Element.GetDetails();
                if (testClientElementDetails.ElementType.HasFlag(Element.ElementTypes.Property))
                {
                    return new PropertyDetailsViewModel(owner, elementViewModel.Element, device);
                }

                if (testClientElementDetails.ElementType.HasFlag(Element.ElementTypes.Method))
                {
                    if (testClientElementDetails.ElementType.HasFlag(Element.ElementTypes.Cmd))
                    {
                        return new CommandDetailsViewModel(owner, elementViewModel.Element, device);
                    }

                    if (testClientElementDetails.ElementType.HasFlag(Element.ElementTypes.Request))
                    {
                        return new RequestDetailsViewModel(owner, elementViewModel.Element, device);
                    }

                    if (testClientElementDetails.ElementType.HasFlag(Element.ElementTypes.Getter))
                    {
                        return new GetMethodDetailsViewModel(owner, elementViewModel.Element, device);
                    }

                    if (testClientElementDetails.ElementType.HasFlag(Element.ElementTypes.Setter))
                    {
                        return new SetMethodDetailsViewModel(owner, elementViewModel.Element, device);
                    }
                }
            }
           
            ElementGroupViewModel elementGroupViewModel = elementBaseViewModel as ElementGroupViewModel;
            if (elementGroupViewModel != null)
            {
                // Groups with two or more setter elements get the multi-setter panel; groups with
                // one or zero get the single-setter panel.
                if (elementGroupViewModel.Group.SetterElement.Count > 1)
                {
                    return new ElementGroupNDetailsViewModel(owner, elementGroupViewModel.Group, device);
                }

                return new ElementGroup1DetailsViewModel(owner, elementGroupViewModel.Group, device);
            }
            return null;
        }

        public ICommand ClickInvokeCommand
        {
            // The command is built once, on first read. It always routes to the virtual
            // InvokeCommand, so subclasses change its behaviour by overriding that method, not the
            // command.
            get { return _getInvokeCommand ?? (_getInvokeCommand = new RelayCommand(InvokeCommand)); }
        }

        protected ITestClientDeviceViewModel Owner { get; private set; }

        protected virtual void InvokeCommand()
        {
            // The default action only reports that the element has no invoke behaviour. With no
            // owner, it does nothing.
            Owner?.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Command not implemented");
        }

        public List<ElementItemViewModel> DisplayCollection
        {
            // The first read fills the list from the subclass default. Later assignments replace
            // it and notify bindings.
            get { return _resultViewModels ?? (_resultViewModels = GetDefaultDisplayDetails()); }
            set
            {
                _resultViewModels = value;
                RaisePropertyChanged(() => DisplayCollection);
            }
        }
        
        protected Element.TestClientElementDetails Details { get; private set; }

        protected Element Element { get; private set; }

        protected IGenericDeviceCLI Device { get; private set; }

        /// <summary>
        /// GetDetails is called once here, and Name, MethodType and subclasses all read the cached
        /// result.
        /// </summary>
        protected DetailsBaseViewModel(ITestClientDeviceViewModel owner, Element element, IGenericDeviceCLI device)
        {
            Device = device;
            Element = element;
            Details = element.GetDetails();
            Owner = owner;
        }

        public string Name
        {
            get { return Details.Name; }
        }

        public string MethodType
        {
            get { return Details.ElementType.ToString(); }
        }
    }
}

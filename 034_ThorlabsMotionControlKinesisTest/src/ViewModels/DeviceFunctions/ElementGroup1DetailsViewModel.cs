/*
 * Runs one group of device members from a details panel: an optional getter, an optional request
 * method and a setter list of which only the first entry is used, each invoked through reflection
 * on the device object. The three lazily created commands lead to GetInvokeCommand,
 * SetInvokeCommand and RequestInvokeCommand, and the base class's InvokeCommand also leads to the
 * setter. Every call takes its arguments from DisplayCollection, the items shown in the panel. The
 * getter writes its result back into that collection, so a get followed by a set sends the fetched
 * values back to the device. Success and failure both go to the owner's output view as entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    /// <summary>
    /// Details view model for a group with at most one setter in use; the base is seeded with the
    /// group's default element, while Group supplies the members the commands invoke.
    /// </summary>
    public class ElementGroup1DetailsViewModel : DetailsBaseViewModel
    {
        /// <summary>
        /// Command backing fields; each is created the first time its property is read and then
        /// reused.
        /// </summary>
        private ICommand _getInvokeCommand;
        private ICommand _setInvokeCommand;
        private ICommand _requestInvokeCommand;

        /// <summary>
        /// Assigned only in the constructor, yet the enabled flags and invoke methods still test it
        /// for null before use.
        /// </summary>
        protected ElementGroup Group { get; private set; }

        public ICommand ClickGetInvokeCommand
        {
            get { return _getInvokeCommand ?? (_getInvokeCommand = new RelayCommand(GetInvokeCommand)); }
        }

        public ICommand ClickSetInvokeCommand
        {
            get { return _setInvokeCommand ?? (_setInvokeCommand = new RelayCommand(SetInvokeCommand)); }
        }

        public ICommand ClickRequestInvokeCommand
        {
            get { return _requestInvokeCommand ?? (_requestInvokeCommand = new RelayCommand(RequestInvokeCommand)); }
        }

        /// <summary>
        /// The base is built from group.DefaultElement, so a null group fails with
        /// NullReferenceException at this call, before Group is assigned.
        /// </summary>
        public ElementGroup1DetailsViewModel(ITestClientDeviceViewModel owner, ElementGroup group, IGenericDeviceCLI device) : base(owner, group.DefaultElement, device)
        {
            Group = group;
        }

        /// <summary>
        /// The base class's generic invoke action runs the setter, so it acts like the set button.
        /// </summary>
        protected override void InvokeCommand()
        {
            SetInvokeCommand();
        }

        /// <summary>
        /// These flags match the checks in the invoke methods, so a bound button is enabled when
        /// its command can find a member; each is false when Group is null.
        /// </summary>
        public bool RequestEnabled
        {
            get { return Group?.RequestElement != null; }
        }

        public bool SetterEnabled
        {
            // The null-conditional operator short-circuits the whole chain, so a null Group gives
            // false instead of calling FirstOrDefault; only the first setter is considered.
            get { return Group?.SetterElement.FirstOrDefault() != null; }
        }

        public bool GetterEnabled
        {
            get
            {
                return Group?.GetterElement != null;
            }
        }

        /// <summary>
        /// With no setter the panel starts as one read-only item built from the return value
        /// description; with a setter it shows one editable item per entry of
        /// ParameterItemCollection, in that order, which SetInvokeCommand later flattens into
        /// arguments.
        /// </summary>
        protected override List<ElementItemViewModel> GetDefaultDisplayDetails()
        {
            if (!SetterEnabled)
            {
                return new List<ElementItemViewModel>{ElementCollectionItemViewModelBuilder.BuildViewModel(Details.ReturnValueItemCollection, false)};

            }
            return Details.ParameterItemCollection.Select(item => ElementCollectionItemViewModelBuilder.BuildViewModel(item, true)).ToList();
        }

        /// <summary>
        /// Invokes the request member and discards any result; a comment is logged before the call
        /// and errors after it, but success adds no entry.
        /// </summary>
        private void RequestInvokeCommand()
        {
            if (Group == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Error invoking property Group Not Available");
                return;
            }
            if (Group.RequestElement == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Requesting Parameter Request command not available");
                return;
            }
            Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Comment, "Requesting Parameter " + Group.RequestElement.MemberInfo.Name);
            // A member that is not a method, such as a property, cannot be invoked here and is
            // logged as an error.
            var method = Group.RequestElement.MemberInfo as MethodInfo;
            if (method == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Error invoking property " + Group.RequestElement.MemberInfo.Name);
                return;
            }
            try
            {
                // A method with parameters receives only the display item at the element's
                // ParameterIndex, which is 0 when unset; for example, ParameterIndex 2 with three
                // display items flattens DisplayCollection[2] into the argument array.
                if (method.GetParameters().Length != 0)
                {
                    int index = Group.RequestElement.ParameterIndex.GetValueOrDefault();
                    // Keeps the indexer below in range: with three items an index of 3 or -1 is
                    // logged and the call skipped instead of throwing.
                    if ((index < 0) || (index >= this.DisplayCollection.Count))
                    {
                        Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, $"Error parameter index ({index}) out of range");
                        return;
                    }
                    object[] objArray = ElementCollectionItemViewModel.GetFlattenedObjects(new List<ElementItemViewModel> { this.DisplayCollection[index] }).ToArray();
                    // MethodInfo.Invoke throws if the flattened array's length or types do not fit
                    // the method's parameters; the catch below logs that like any other failure.
                    method.Invoke(Device, objArray);
                }
                else
                {
                    method.Invoke(Device, new object[0]);
                }
            }
            catch (Exception ex1)
            {
                // Reflection wraps exceptions thrown inside the device method in
                // TargetInvocationException; an inner DeviceException is unwrapped so its message
                // and details are shown, and anything else is logged whole through its ToString.
                if (ex1 is TargetInvocationException)
                {
                    var dex = ex1.InnerException as DeviceException;
                    if (dex != null)
                    {
                        Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Device Exception " + dex.Message, dex.Details());
                        return;
                    }
                }
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, String.Format("Error invoking property {0}", ex1));
            }
        }

        /// <summary>
        /// Invokes the getter, logs its converted result, then updates DisplayCollection so the
        /// panel shows what the device returned.
        /// </summary>
        private void GetInvokeCommand()
        {
            if (Group == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Error invoking property Group Not Available");
                return;
            }
            if (Group.GetterElement == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Getting Parameter Getter command not available");
                return;
            }
            Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Comment, "Getting Parameter " + Group.GetterElement.MemberInfo.Name);
            var method = Group.GetterElement.MemberInfo as MethodInfo;
            if (method == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Error invoking property " + Group.GetterElement.MemberInfo.Name);
                return;
            }
            try
            {
                object retVal;
                if (method.GetParameters().Length != 0)
                {
                    int index = Group.GetterElement.ParameterIndex.GetValueOrDefault();
                    if ((index < 0) || (index >= this.DisplayCollection.Count))
                    {
                        Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, $"Error parameter index ({index}) out of range");
                        return;
                    }
                    object[] objArray = ElementCollectionItemViewModel.GetFlattenedObjects(new List<ElementItemViewModel> { this.DisplayCollection[index] }).ToArray();
                    retVal = method.Invoke(Device, objArray);
                }
                else
                {
                    retVal = method.Invoke(Device, new object[0]);
                }
                // ObjectToObjectList turns the result into the item attached to the response
                // entry.
                var item = Group.GetterElement.GetDetails().ObjectToObjectList(retVal);
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Response, "Getter " + Group.GetterElement.MemberInfo.Name + " returned", item);

                // With no setter the display is read-only, so it is replaced by a single item
                // built from the result and named after the item shown first before the call;
                // openParamName stays null when nothing was shown.
                if (!SetterEnabled)
                {
                    string openParamName = null;
                    if (DisplayCollection != null && DisplayCollection.Any())
                    {
                        openParamName = DisplayCollection.First().ParameterName;
                    }
                    DisplayCollection = new List<ElementItemViewModel>
                    {
                        ElementCollectionItemViewModelBuilder.BuildViewModel(Element.TestClientElementDetails.ConvertObjectToElementCollectionItem(openParamName, retVal,method, false, false), false)
                    };
                }
                else //only update displayed values (keep existing state)
                {
                    //Build a new list based on items already in display, otherwise a displayed parameter
                    //can be displayed as an 'Object'
                    var curList = DisplayCollection?.ToList() ?? new List<ElementItemViewModel>();
                    // Only the first display item whose ParameterType equals the result's runtime
                    // type is rebuilt, and with no match the display stays as it was. For example,
                    // items typed int and a settings class, with a settings result, rebuild only
                    // position 1.
                    if (curList.Any())
                    {
                        var index = curList.FindIndex(item => item.ParameterType == retVal.GetType());
                        if (index >= 0)
                        {
                            var vm =
                                ElementCollectionItemViewModelBuilder.BuildViewModel(
                                    Element.TestClientElementDetails.ConvertObjectToElementCollectionItem(curList[index].ParameterName, retVal, method, false, true), false);
                            if (vm != null)
                            {
                                // The rebuilt item is made editable so fetched values can be
                                // changed and then sent back by the setter.
                                vm.SetEditableState(true);
                                // Removing and inserting at the same index keeps item order, which
                                // matters because SetInvokeCommand flattens the list in order into
                                // arguments.
                                curList.RemoveAt(index);
                                curList.Insert(index, vm);

                                DisplayCollection = curList;
                            }
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                if (ex1 is TargetInvocationException)
                {
                    var dex = ex1.InnerException as DeviceException;
                    if (dex != null)
                    {
                        Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Device Exception " + dex.Message, dex.Details());
                        return;
                    }
                }
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, String.Format("Error invoking property {0}", ex1));
            }
        }

        /// <summary>
        /// Runs only the first setter: every display item is flattened in display order into one
        /// value list, which is then regrouped into the argument array.
        /// </summary>
        private void SetInvokeCommand()
        {
            if (Group == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Error invoking property Group Not Available");
                return;
            }
            Element setter = Group.SetterElement.FirstOrDefault();
            if (setter == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Setting Parameter Setter command not available");
                return;
            }
            Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Comment, "Setting Parameter " + setter.MemberInfo.Name);
            var method = setter.MemberInfo as MethodInfo;
            if (method == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Error invoking method " + setter.MemberInfo.Name);
                return;
            }
            try
            {
                    object[] setterObjs = ElementCollectionItemViewModel.GetFlattenedObjects(DisplayCollection).ToArray();
                    // The regrouping uses the details of the base Element, built from the group's
                    // default element, not the setter's own details.
                    object[] objArray = Element.GetDetails().ObjectListToObject(setterObjs);
                    method.Invoke(Device, objArray);
                // Success is logged only when Invoke returns without throwing.
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Response, "Setter " + setter.MemberInfo.Name + " succeded");
            }
            catch (Exception ex1)
            {
                if (ex1 is TargetInvocationException)
                {
                    DeviceException dex = ex1.InnerException as DeviceException;

                    if (dex != null)
                    {
                        Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Device Exception " + dex.Message, dex.Details());
                        return;
                    }
                }
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, String.Format("Error invoking property {0}", ex1));
            }
        }
    }
}

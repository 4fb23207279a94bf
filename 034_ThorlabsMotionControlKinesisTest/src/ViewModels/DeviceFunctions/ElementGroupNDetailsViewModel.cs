/*
 * Runs a group of device members like the single-setter view, but gives every setter in the group
 * its own button. The constructor wraps each setter element in a SetterViewModel, which stores
 * that setter's position and calls back through ISetterOwner.SetInvokeCommand(n). Getter, request
 * and setter calls all go through reflection on the device and take their arguments from
 * DisplayCollection. The getter replaces that collection with one item built from its result, so a
 * get followed by a set sends the fetched values back. Results and errors go to the owner's output
 * view.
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
    /// Implements ISetterOwner so each nested SetterViewModel can run a setter by index without
    /// depending on this concrete type.
    /// </summary>
    public class ElementGroupNDetailsViewModel : DetailsBaseViewModel, ISetterOwner
    {
        /// <summary>
        /// Command backing fields, created on first read of their properties and reused afterwards.
        /// </summary>
        private ICommand _getInvokeCommand;
        private ICommand _requestInvokeCommand;

        protected ElementGroup Group { get; private set; }

        public ICommand ClickGetInvokeCommand
        {
            get { return _getInvokeCommand ?? (_getInvokeCommand = new RelayCommand(GetInvokeCommand)); }
        }

        public ICommand ClickRequestInvokeCommand
        {
            get { return _requestInvokeCommand ?? (_requestInvokeCommand = new RelayCommand(RequestInvokeCommand)); }
        }

        /// <summary>
        /// The base is built from group.DefaultElement, so a null group throws
        /// NullReferenceException at this call; Setters is built once here, one entry per element
        /// of SetterElement, in list order.
        /// </summary>
        public ElementGroupNDetailsViewModel(ITestClientDeviceViewModel owner, ElementGroup group, IGenericDeviceCLI device) : base(owner, group.DefaultElement, device)
        {
            Group = group;
            // Each SetterViewModel receives the whole list to look up its own position; with
            // duplicate elements IndexOf returns the first match, so duplicates share one index
            // and run the same setter.
            Setters = group.SetterElement.Select(item => new SetterViewModel(this, group.SetterElement, item)).ToList();
        }

        /// <summary>
        /// The base's generic invoke action runs the first setter, index 0, which is logged as
        /// unavailable when the group has no setters.
        /// </summary>
        protected override void InvokeCommand()
        {
            SetInvokeCommand(0);
        }

        /// <summary>
        /// Each flag is false when Group is null and otherwise true only when the matching member
        /// exists, matching the checks made by the invoke methods.
        /// </summary>
        public bool RequestEnabled
        {
            get { return Group?.RequestElement != null; }
        }

        public bool GetterEnabled
        {
            get { return Group?.GetterElement != null; }
        }

        /// <summary>
        /// Null when there is no group or no getter, so a bound label stays empty; RequesterName
        /// behaves the same for the request member.
        /// </summary>
        public string GetterName
        {
            get
            {
                return Group?.GetterElement?.DisplayName;
            }
        }

        public string RequesterName
        {
            get
            {
                return Group?.RequestElement?.DisplayName;
            }
        }

        public bool SetterEnabled
        {
            get
            {
                // The null-conditional chain short-circuits, so a null Group gives false; only the
                // first setter entry is tested.
                return Group?.SetterElement.FirstOrDefault() != null;
            }
        }

        /// <summary>
        /// Built once in the constructor, so later changes to the group's setter list add or remove
        /// no buttons.
        /// </summary>
        public List<SetterViewModel> Setters { get; private set; }

        /// <summary>
        /// Always starts as one read-only item built from the return value description, whether or
        /// not the group has setters.
        /// </summary>
        protected override List<ElementItemViewModel> GetDefaultDisplayDetails()
        {
            return new List<ElementItemViewModel> { ElementCollectionItemViewModelBuilder.BuildViewModel(Details.ReturnValueItemCollection, false) };
        }

        /// <summary>
        /// Invokes the request member and discards any result; success adds no output entry, only
        /// the comment before the call.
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
            var method = Group.RequestElement.MemberInfo as MethodInfo;
            if (method == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Error invoking property " + Group.RequestElement.MemberInfo.Name);
                return;
            }
            try
            {
                // A method with parameters gets only the display item at ParameterIndex, which is
                // 0 when unset; with two items, index 1 passes DisplayCollection[1] and index 2 is
                // logged as out of range.
                if (method.GetParameters().Length != 0)
                {
                    int index = Group.RequestElement.ParameterIndex.GetValueOrDefault();
                    if ((index < 0) || (index >= this.DisplayCollection.Count))
                    {
                        Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, $"Error parameter index ({index}) out of range");
                        return;
                    }
                    object[] objArray = ElementCollectionItemViewModel.GetFlattenedObjects(new List<ElementItemViewModel> { this.DisplayCollection[index] }).ToArray();
                    // Invoke throws when the flattened values do not fit the method's parameters,
                    // and the catch below logs that too.
                    method.Invoke(Device, objArray);
                }
                else
                {
                    method.Invoke(Device, new object[0]);
                }
            }
            catch (Exception ex1)
            {
                // TargetInvocationException wraps what the device method threw; an inner
                // DeviceException is shown with its details, and any other exception is logged
                // whole.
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
        /// Invokes the getter, logs the converted result, and always replaces DisplayCollection
        /// with one item built from that result, named after the item shown first before the call,
        /// or null when nothing was shown.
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
                string openParamName = null;
                if (DisplayCollection != null && DisplayCollection.Any())
                {
                    openParamName = DisplayCollection.First().ParameterName;
                }
                // The last flag is SetterEnabled, where the single-setter view passes true for its
                // editable rebuild and false for its read-only one, so the item follows whether
                // this group has any setter.
                DisplayCollection = new List<ElementItemViewModel>
                {
                    ElementCollectionItemViewModelBuilder.BuildViewModel(Element.TestClientElementDetails.ConvertObjectToElementCollectionItem(openParamName, retVal, method, false, SetterEnabled), false)
                };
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
        /// Public because ISetterOwner exposes it to SetterViewModel; n is the setter's position in
        /// Group.SetterElement. For example, with two setters, n = 2 logs "Setting Parameter 2
        /// Setter command not available" and invokes nothing.
        /// </summary>
        public void SetInvokeCommand(int n)
        {
            // The Count test is evaluated first, so the indexer is reached only for n below Count;
            // a null entry at a valid index is also logged.
            if ((n >= Group.SetterElement.Count) || (Group.SetterElement[n] == null))
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, $"Setting Parameter {n} Setter command not available");
                return;
            }

            Element setter = Group.SetterElement[n];

            Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Comment, "Setting Parameter " + setter.MemberInfo.Name);
            var method = setter.MemberInfo as MethodInfo;
            if (method == null)
            {
                Owner.OutputView.AddItem(OutputViewModel.OutputTypes.Error, "Error invoking method " + setter.MemberInfo.Name);
                return;
            }
            try
            {
                // A parameterless setter is invoked with a null argument array, which reflection
                // accepts for a method without parameters; otherwise the whole display is
                // flattened in order.
                if (method.GetParameters().Length != 0)
                {
                    object[] setterObjs = ElementCollectionItemViewModel.GetFlattenedObjects(DisplayCollection).ToArray();
                    // This view regroups the values with the chosen setter's own details, so each
                    // setter can shape its arguments differently.
                    object[] objArray = setter.GetDetails().ObjectListToObject(setterObjs);
                    method.Invoke(Device, objArray);
                }
                else
                {
                    method.Invoke(Device, null);
                }
                // Logged only when Invoke returns without throwing.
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

        /// <summary>
        /// One button per setter, holding only that setter's position and display name and passing
        /// clicks to its owner.
        /// </summary>
        public class SetterViewModel
        {
            private readonly ISetterOwner _owner;
            private ICommand _setInvokeCommand;

            public ICommand ClickSetInvokeCommand
            {
                get { return _setInvokeCommand ?? (_setInvokeCommand = new RelayCommand(SetInvokeCommand)); }
            }

            public SetterViewModel(ISetterOwner owner, List<Element> setList, Element setItem)
            {
                _owner = owner;
                // Index is fixed here, so it refers to the setter list as it was when this object
                // was built.
                Index = setList.IndexOf(setItem);
                Name = setItem.DisplayName;
            }

            public string Name { get; }
            public int Index { get; }

            public void SetInvokeCommand()
            {
                // Does nothing when there is no owner; otherwise the owner runs the setter at
                // Index.
                _owner?.SetInvokeCommand(Index);
            }
        }
    }
}

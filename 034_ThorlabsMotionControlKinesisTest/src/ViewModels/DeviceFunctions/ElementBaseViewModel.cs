using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.TestClient;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    /// <summary>
    /// View models for the tree of device members: a shared base with display flags, a name and the
    /// currently chosen details panel, one subclass for a group of elements and one for a single
    /// element. The details panel property raises change notification, so the view updates when a
    /// new panel is assigned.
    /// </summary>
    public abstract class ElementBaseViewModel : ObservableObject
    {
        private DetailsBaseViewModel _methodDetails;

        public bool IsMethod { get; protected set; }

        public bool IsMessage { get; protected set; }

        public string DisplayName { get; protected set; }

        public DetailsBaseViewModel MethodDetails
        {
            get { return _methodDetails; }
            set
            {
                _methodDetails = value;
                RaisePropertyChanged(() => MethodDetails);
            }
        }
    }

    public class ElementGroupViewModel : ElementBaseViewModel
    {
        private readonly ElementGroup _testElementGroup;

        public ElementGroupViewModel(ElementGroup testClientElementGroup)
        {
            _testElementGroup = testClientElementGroup;

            // A group is always treated as both a method and a message.
            IsMethod = true;
            IsMessage = true;
            DisplayName = _testElementGroup.Name;
        }

        public ElementGroup Group
        {
            get { return _testElementGroup; }
        }
    }

    public class ElementViewModel : ElementBaseViewModel
    {
        private readonly Element _testClientElement;

        public ElementViewModel(Element testClientElement)
        {
            _testClientElement = testClientElement;
            
            // The flags come from reflection: a MethodInfo member counts as a method, and a
            // TestClientMessage attribute marks a message. Properties leave IsMethod false.
            IsMethod = _testClientElement.MemberInfo is MethodInfo;
            IsMessage = _testClientElement.Attribute is TestClientMessage;
            DisplayName = _testClientElement.DisplayName;
        }

        public Element Element
        {
            get { return _testClientElement; }
        }

        public Operations MethodType
        {
            // Reads the mode from the element's attribute on each access; it is not cached.
            get { return _testClientElement.Attribute.Mode; }
        }
    }
}

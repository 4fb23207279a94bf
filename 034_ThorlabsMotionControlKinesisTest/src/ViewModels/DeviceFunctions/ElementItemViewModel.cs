/*
 * Base class for parameter item view models. It exposes a wrapped ElementCollectionItem's name,
 * type, editability and validity for binding, reading each value live from the item. CanEdit and
 * IsReadOnly are opposite readings of the same Editable flag.
 */
using System;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public abstract class ElementItemViewModel : ObservableObject
    {
        /// <summary>
        /// Assigned only in the constructor; every other property reads through it.
        /// </summary>
        public ElementCollectionItem ParameterItem { get; private set; }

        protected ElementItemViewModel(ElementCollectionItem item)
        {
            ParameterItem = item;
        }

        public string ParameterName
        {
            get { return ParameterItem.ParameterName; }
        }
        
        public Type ParameterType
        {
            get { return ParameterItem.ParameterType; }
        }

        public string ParameterTypeName
        {
            get { return ParameterItem.ParameterType.Name; }
        }

        public bool CanEdit
        {
            get { return ParameterItem.Editable; }
        }

        public bool IsReadOnly
        {
            get { return !ParameterItem.Editable; }
        }

        public bool IsValid
        {
            get { return ParameterItem.IsValid; }
        }

        /// <summary>
        /// Changes the item's editable state, but raises no PropertyChanged here, so bindings on
        /// CanEdit or IsReadOnly are not notified by this call.
        /// </summary>
        public void SetEditableState(bool editable)
        {
            ParameterItem.SetEditableState(editable);
        }
    }
}

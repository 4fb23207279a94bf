/*
 * Typed view models over parameter elements. The generic base exposes the element's value as a
 * bindable Value; the enum variant offers the enum's names and the current one as text; the
 * integer variant passes its type's range to a value base. Writes through the typed property or
 * the base SetValue both end in a change notification for the bound property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    /// <summary>
    /// View Model for a readable/writeable parameter element
    /// </summary>
    public abstract class ElementParameterParameterViewModel<T> : ElementParameterBaseViewModel where T : IConvertible
    {
        protected ElementParameterParameterViewModel(ElementParameter<T> item) : base(item)
        {
            
        }

        public T Value
        {
            get
            {
                var p = _parameter as ElementParameter<T>;
                // Gives default(T) when the wrapped parameter is not an ElementParameter<T>; a
                // write in that case changes nothing but still notifies.
                return p != null ? p.Value : default(T);
            }
            set
            {
                var p = _parameter as ElementParameter<T>;
                if (p != null) p.Value = value;
                RaisePropertyChanged(()=>Value);
            }
        }

        protected override void ValueUpdated()
        {
            RaisePropertyChanged(() => Value);
        }
    }

    public class EnumParameterParameterViewModel : ElementParameterParameterViewModel<Enum>
    {
        public EnumParameterParameterViewModel(ElementParameter<Enum> item) : base(item)
        {
            // Names come from the parameter's runtime enum type, so the list holds that enum's
            // declared names.
            Names = Enum.GetNames(item.ParameterType).ToList();
        }

        public List<string> Names { get; }

        public string SelectedName
        {
            get { return _parameter.GetValue().ToString(); }

            set
            {
                    // The chosen name is parsed against the parameter's enum type and stored as a
                    // value of that type.
                    _parameter.SetValue(Enum.ToObject(_parameter.ParameterType, Enum.Parse(_parameter.ParameterType, value)));
                
                RaisePropertyChanged(()=>SelectedName);
            }
        }

        protected override void ValueUpdated()
        {
            RaisePropertyChanged(() => SelectedName);
        }
    }

    public class IntParameterParameterViewModel : ValueParameterParameterViewModel<long>
    {
        /// <summary>
        /// The parameter type's MinValue and MaxValue fields are read through InvokeField and
        /// converted to long as the bounds passed on; for an Int32 parameter these are -2147483648
        /// and 2147483647.
        /// </summary>
        public IntParameterParameterViewModel(ElementParameter<long> item) : base(item, System.Convert.ToInt64(item.ParameterType.InvokeField("MinValue")), System.Convert.ToInt64(item.ParameterType.InvokeField("MaxValue")))
        {
            
        }

      
    }
}

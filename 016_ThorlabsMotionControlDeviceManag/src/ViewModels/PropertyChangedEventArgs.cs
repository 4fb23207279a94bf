/*
 * Carries the name of a changed property and its new value, typed by T, as event data that cannot
 * be changed after construction.
 */
using System;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    /// <summary>
    /// The argument for a PropertyChanged Event.
    /// </summary>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public PropertyChangedEventArgs(string name, T newValue)
        {
            Name = name;
            NewValue = newValue;
        }

        public string Name { get; private set; }
        public T NewValue { get; private set; }
    }
}

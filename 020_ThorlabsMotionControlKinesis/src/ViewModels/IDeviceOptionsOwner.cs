namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    using System;
    using Thorlabs.MotionControl.DeviceManagerCLI;

    /// <summary>
    /// Owner told about device grouping and start options.
    /// </summary>
    public interface IDeviceOptionsOwner
    {
        /// <summary>
        /// Tells the owner that the group channel setting of a device changed to newState.
        /// </summary>
        void GroupChannelChanged(DeviceReference id, bool newState);

        /// <summary>
        /// Gets a value indicating whether [use device options at start].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use device options at start]; otherwise, <c>false</c>.
        /// </value>
        bool UseDeviceOptionsAtStart { get; }

        /// <summary>
        /// Raised when UseDeviceOptionsAtStart changes.
        /// </summary>
        event EventHandler OnUseDeviceOptionsAtStartChanged;
    }
}

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    using System.Collections.Generic;

    /// <summary>
    /// One function call held by a device step in a sequence.
    /// </summary>
    public interface IDeviceAction
    {
        string FunctionName { get; }

        /// <summary>
        /// Gets a user friendly version of the function name.
        /// </summary>
        /// <value>
        /// The function display name.
        /// </value>
        string FunctionDisplayName { get; }

        /// <summary>
        /// Gets a string describing the function and its parameters.
        /// </summary>
        /// <param name="units">The units.</param>
        /// <returns></returns>
        string FunctionDetail(Dictionary<string, string> units);

        /// <summary>
        /// Builds the parameter list.
        /// </summary>
        /// <returns></returns>
        List<NameValuePair<object>> BuildParameterList();

        /// <summary>
        /// Gets a value indicating whether this instance is assigned to device.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is assigned to device; otherwise, <c>false</c>.
        /// </value>
        bool IsAssignedToDevice { get; }

        /// <summary>
        /// Gives a separate action so an edited copy does not change the original.
        /// </summary>
        IDeviceAction Clone();
    }
}

namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using System.Diagnostics.CodeAnalysis;
    using ObjectWrapper = Thorlabs.MotionControl.GenericPiezoCLI;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;
    using Thorlabs.MotionControl.GenericPiezoCLI.ControlParameters;

    /// <summary>
    ///  Provides access to the Kinesis K-Cube-Piezo functionality.
    /// This is the Kinesis .NET K-Cube-Piezo  Namespace  interface. </summary>
    public interface IKCubePiezo : IGenericPiezo
    {
        /// <summary>
        /// Gets the MMI parameters.
        /// </summary>
        /// <returns>The MMI parameters</returns>
        KCubeMMIParams GetMMIParams();

        /// <summary>
        /// Sets the MMI parameters.
        /// </summary>
        /// <param name="mmiParameters">The MMI parameters.</param>
        void SetMMIParams(KCubeMMIParams mmiParameters);

        /// <summary>
        /// Gets the Trigger Configuration parameters.
        /// </summary>
        /// <returns>The  Trigger Configuration parameters</returns>
        KCubeTriggerConfigParams GetTriggerConfigParams();

        /// <summary>
        /// Sets the Trigger Configuration parameters.
        /// </summary>
        /// <param name="triggerConfigParameters">The Trigger Configuration parameters</param>
        void SetTriggerConfigParams(KCubeTriggerConfigParams triggerConfigParameters);

        /// <summary>
        /// Each bit of the byte drives one digital output line.
        /// </summary>
        void SetDigitalOutputs(byte bOutputsBits);
        byte GetDigitalOutputs();
        /// <summary>
        /// Asks the device for its output state; GetDigitalOutputs then returns that state as a
        /// byte of bits.
        /// </summary>
        void RequestDigitalOutputs();

    }
}

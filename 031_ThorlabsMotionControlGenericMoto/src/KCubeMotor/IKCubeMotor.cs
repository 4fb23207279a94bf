namespace Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
    using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

    /// <summary>
    /// Interface to represent the functions available on a K-Cube based motor device
    /// </summary>
    public interface IKCubeMotor : IGenericAdvancedMotor
    {
        #region MMI Parameters

        /// <summary>
        /// Functions to get the KCube MMI Params
        /// </summary>
        /// <returns>Returns the current MMI parameters</returns>
        KCubeMMIParams GetMMIParams();

        /// <summary>
        /// Functions to get the KCube MMI Params
        /// </summary>
        /// <returns>Returns the current MMI parameters</returns>
        KCubeMMIParams_DeviceUnit GetMMIParams_DeviceUnit();

        /// <summary>
        /// Functions to set the KCube MMI Params
        /// </summary>
        /// <param name="mmiParameters">Mmi parameters to set</param>
        void SetMMIParams(KCubeMMIParams mmiParameters);

        /// <summary>
        /// Functions to set the KCube MMI Params
        /// </summary>
        /// <param name="mmiParameters">Mmi parameters to set</param>
        void SetMMIParams_DeviceUnit(KCubeMMIParams_DeviceUnit mmiParameters);

        #endregion
        #region Trigger Config Parameters

        /// <summary>
        /// Function to get the KCube Trigger Config Params
        /// </summary>
        /// <returns>Returns the current Trigger Config Parameters</returns>
        KCubeTriggerConfigParams GetTriggerConfigParams();

        /// <summary>
        /// Functions to set the KCube Trigger Config Params
        /// </summary>
        /// <param name="triggerConfigParameters">Trigger Config parameters to set</param>
        void SetTriggerConfigParams(KCubeTriggerConfigParams triggerConfigParameters);


        /// <summary>
        /// Function to get the KCube Trigger Params
        /// </summary>
        /// <returns>Returns the current Trigger Parameters</returns>
        KCubeTriggerParamsParameters GetTriggerParamsParams();

        /// <summary>
        /// Function to get the KCube Trigger Params in Device Units
        /// </summary>
        /// <returns>Returns the current Trigger Parameters</returns>
        KCubeTriggerParamsParameters_DeviceUnit GetTriggerParamsParams_DeviceUnit();

        /// <summary>
        /// Functions to set the KCube Trigger Config Params
        /// </summary>
        /// <param name="triggerParamsParameters">Trigger Params parameters to set</param>
        void SetTriggerParamsParams(KCubeTriggerParamsParameters triggerParamsParameters);

        /// <summary>
        /// Functions to set the KCube Trigger Config Params in Device Units
        /// </summary>
        /// <param name="triggerParamsParameters">Trigger Params parameters to set</param>
        void SetTriggerParamsParams_DeviceUnit(KCubeTriggerParamsParameters_DeviceUnit triggerParamsParameters);
        #endregion
        #region Digital Io

        /// <summary>
        /// Function to set the digital output bits on the KCube, 4 bits are available
        /// </summary>
        /// <param name="bOutputsBits">Only the low order four bits are used representing Output IO 1 to Output IO 4 going left to right</param>
        void SetDigitalOutputs(byte bOutputsBits);

        /// <summary>
        /// Function to get the digital output bits on the KCube, 4 bits are available
        /// </summary>
        /// <returns>Returns a byte with only the low order four bits set representing Output IO 1 to Output IO 4 going left to right</returns>
        byte GetDigitalOutputs();

        /// <summary>
        /// Function to request the digital output status bits, the response is received with the Get status
        /// </summary>
        void RequestDigitalOutputs();

        #endregion
    }
}

using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{


    #region DeviceRepeatAction

    /// <summary>
    /// The device repeat action.
    /// </summary>
    public class DeviceRepeatAction : DeviceAction
    {
        #region Fields

        /// <summary>
        /// The _repeat parameters.
        /// </summary>
        private readonly RepeatFunctionParameters _repeatParameters;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceRepeatAction"/> class.
        /// </summary>
        /// <param name="functionName">
        /// The function name.
        /// </param>
        /// <param name="functionDisplayName">
        /// The function display name.
        /// </param>
        /// <param name="functionParameters">
        /// The function parameters.
        /// </param>
        public DeviceRepeatAction(string functionName, string functionDisplayName, RepeatFunctionParameters functionParameters) : base(functionName, functionDisplayName, functionParameters)
        {
            _repeatParameters = functionParameters;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceRepeatAction"/> class.
        /// </summary>
        /// <param name="deviceAction">
        /// The device action.
        /// </param>
        public DeviceRepeatAction(DeviceRepeatAction deviceAction)
            : base(deviceAction)
        {
            // Uses the parameter object cloned by base(deviceAction) so copies stay independent of
            // the source while this field and FunctionParameters refer to the same object.
            _repeatParameters = FunctionParameters as RepeatFunctionParameters;
        }

        #endregion
        #region Properties
        /// <summary>
        /// Gets Parameters.
        /// </summary>
        public RepeatFunctionParameters Parameters
        {
            get
            {
                return _repeatParameters;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The function detail.
        /// </summary>
        /// <param name="units">
        /// The units.
        /// </param>
        /// <returns>
        /// The function detail.
        /// </returns>
        public override string FunctionDetail(Dictionary<string, string> units)
        {
            // Shows the repeat count and target tag, for example a count of 3 and tag "A" gives "3
            // * A"; units are not used.
            return string.Format("{0} * {1}", Parameters.RepeatCount, Parameters.NameTag);
        }

        /// <summary>
        /// The clone.
        /// </summary>
        /// <returns>
        /// The <see cref="IDeviceAction"/>.
        /// </returns>
        public override IDeviceAction Clone()
        {
            // Overridden so cloning through the base type keeps the repeat subtype.
            return new DeviceRepeatAction(this);
        }
        #endregion
    }

    #endregion
}

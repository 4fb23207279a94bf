using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    #region DeviceNameTagAction

    using System.Collections.Generic;

    /// <summary>
    /// The device name tag action.
    /// </summary>
    public class DeviceNameTagAction : DeviceAction
    {
        public const string End = "End";

        #region Fields

        /// <summary>
        /// The _name tag parameters.
        /// </summary>
        private readonly NameTagFunctionParameters _nameTagParameters;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNameTagAction"/> class.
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
        public DeviceNameTagAction(string functionName, string functionDisplayName, NameTagFunctionParameters functionParameters) : base(functionName, functionDisplayName, functionParameters)
        {
            _nameTagParameters = functionParameters;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNameTagAction"/> class.
        /// </summary>
        /// <param name="deviceAction">
        /// The device action.
        /// </param>
        public DeviceNameTagAction(DeviceNameTagAction deviceAction)
            : base(deviceAction)
        {
            // Uses the parameter object cloned by base(deviceAction) so the copy and source do not
            // share a parameter object while this field and FunctionParameters refer to the same one.
            _nameTagParameters = FunctionParameters as NameTagFunctionParameters;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets Parameters.
        /// </summary>
        public NameTagFunctionParameters Parameters
        {
            get
            {
                return _nameTagParameters;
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
            // Shows only the tag text; the units argument is not used.
            return Parameters.NameTag;
        }

        /// <summary>
        /// The clone.
        /// </summary>
        /// <returns>
        /// The <see cref="IDeviceAction"/>.
        /// </returns>
        public override IDeviceAction Clone()
        {
            return new DeviceNameTagAction(this);
        } 
        #endregion
    }

    #endregion
}

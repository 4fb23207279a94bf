using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    #region DeviceAction

    /// <summary>
    /// The device action.
    /// </summary>
    public class DeviceAction : IDeviceAction, ICloneable
    {
        #region Fields

        /// <summary>
        /// The _function name.
        /// </summary>
        private readonly string _functionName;

        /// <summary>
        /// The _function display name.
        /// </summary>
        private readonly string _functionDisplayName;

        /// <summary>
        /// The _function parameters.
        /// </summary>
        private readonly FunctionParameters _functionParameters;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceAction"/> class.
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
        public DeviceAction(string functionName, string functionDisplayName, FunctionParameters functionParameters)
        {
            _functionName = functionName;
            _functionDisplayName = functionDisplayName;
            _functionParameters = functionParameters;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceAction"/> class.
        /// </summary>
        /// <param name="deviceAction">
        /// The device action.
        /// </param>
        public DeviceAction(DeviceAction deviceAction)
        {
            _functionName = deviceAction._functionName;
            _functionDisplayName = deviceAction._functionDisplayName;
            // The parameters are cloned so edits on the copy never change the source action.
            _functionParameters = deviceAction._functionParameters.Clone();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets FunctionName.
        /// </summary>
        public string FunctionName
        {
            get
            {
                return _functionName;
            }
        }

        /// <summary>
        /// Gets FunctionDisplayName.
        /// </summary>
        public string FunctionDisplayName
        {
            get
            {
                return _functionDisplayName;
            }
        }

        /// <summary>
        /// Gets FunctionParameters.
        /// </summary>
        public FunctionParameters FunctionParameters
        {
            get
            {
                return _functionParameters;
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
        public virtual string FunctionDetail(Dictionary<string, string> units)
        {
            // Detail text comes from the parameters; subclasses replace it with their own summary.
            return _functionParameters.GetDetails(units);
        }

        /// <summary>
        /// The build parameter list.
        /// </summary>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        public List<NameValuePair<object>> BuildParameterList()
        {
            var src = _functionParameters.CreateCollection();

            // Flattens the parameter collection into name and value pairs in the order it
            // enumerates.
            return src.AsEnumerable().Select(item => new NameValuePair<object>(item.Key, item.Value)).ToList();
        }

        /// <summary>
        /// Gets a value indicating whether IsAssignedToDevice.
        /// </summary>
        public bool IsAssignedToDevice { get{return true;}}

        /// <summary>
        /// The build device action.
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
        /// <returns>
        /// The <see cref="IDeviceAction"/>.
        /// </returns>
        public static IDeviceAction BuildDeviceAction(string functionName, string functionDisplayName, FunctionParameters functionParameters)
        {
            // Picks the action subtype from the runtime parameter type; any other parameter type
            // gives a plain DeviceAction.
            if (functionParameters is RepeatFunctionParameters)
            {
                return new DeviceRepeatAction(functionName, functionDisplayName, functionParameters as RepeatFunctionParameters);
            }
            if (functionParameters is NameTagFunctionParameters)
            {
                return new DeviceNameTagAction(functionName, functionDisplayName, functionParameters as NameTagFunctionParameters);
            }
        
            return new DeviceAction(functionName, functionDisplayName, functionParameters);
        }

        /// <summary>
        /// The clone.
        /// </summary>
        /// <returns>
        /// The <see cref="IDeviceAction"/>.
        /// </returns>
        public virtual IDeviceAction Clone()
        {
            return new DeviceAction(this);
        }

        /// <summary>
        /// Explicit ICloneable implementation used by the clipboard; forwards to the virtual Clone
        /// so the subtype is kept.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }

    #endregion
}

/*
 * Defines three event argument types for strain gauge notifications. They carry a status snapshot,
 * a display mode and a maximum travel value. Each stores the value given to its constructor and
 * exposes it through a get-only property.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

using System;
using System.Runtime;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

namespace Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge
{
    /// <summary>
    /// Holds the IStrainGaugeStatus reference as passed, null included.
    /// </summary>
    public class StrainGaugeStatusEventArgs : EventArgs
    {
        public StrainGaugeStatusEventArgs(IStrainGaugeStatus status)
        {
            this._status = status;
        }

        public IStrainGaugeStatus Status
        {
            get
            {
                return this._status;
            }
        }

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private IStrainGaugeStatus _status;
    }

    /// <summary>
    /// Reports a TSGDisplayModes value, the same enum KCubeStrainGaugeStatus uses for its reading
    /// mode.
    /// </summary>
    public class DisplayModeEventArgs : EventArgs
    {
        public DisplayModeEventArgs(DisplayModeSettings.TSGDisplayModes displayMode)
        {
            this._displayMode = displayMode;
        }

        public DisplayModeSettings.TSGDisplayModes DisplayMode
        {
            get
            {
                return this._displayMode;
            }
        }

        private DisplayModeSettings.TSGDisplayModes _displayMode;
    }

    /// <summary>
    /// Carries a decimal travel limit as given, without range checks.
    /// </summary>
    public class MaxTravelEventArgs : EventArgs
    {
        public MaxTravelEventArgs(decimal maxTravel)
        {
            this._maxTravel = maxTravel;
        }

        public decimal MaxTravel
        {
            get
            {
                return this._maxTravel;
            }
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        private decimal _maxTravel;
    }
}

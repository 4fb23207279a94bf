using System;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    /// <summary>
    /// Carries the status as given, so handlers see the object the device reported.
    /// </summary>
    public class PiezoStatusEventArgs : EventArgs
    {
        private IPiezoStatus _status;

        public PiezoStatusEventArgs(IPiezoStatus status)
        {
            this._status = status;
        }

        public IPiezoStatus Status
        {
            get
            {
                return this._status;
            }
        }
    }

    /// <summary>
    /// Carries the control mode the device changed to.
    /// </summary>
    public class ControlModeEventArgs : EventArgs
    {
        private PiezoControlModeTypes _controlMode;

        public ControlModeEventArgs(PiezoControlModeTypes controlMode)
        {
            this._controlMode = controlMode;
        }

        public PiezoControlModeTypes ControlMode
        {
            get
            {
                return this._controlMode;
            }
        }
    }

    /// <summary>
    /// Declared as in the StrainGauge namespace, for the Piezo namespace's MaxTravelChangedDelegate.
    /// </summary>
    public class MaxTravelEventArgs : EventArgs
    {
        private decimal _maxTravel;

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
    }

    /// <summary>
    /// The quantity a jog step is counted in; it follows the position control mode.
    /// </summary>
    public enum CurrentMode
    {
        Voltage = 1,
        Percentage = 2,
        Position = 3,
    }
}

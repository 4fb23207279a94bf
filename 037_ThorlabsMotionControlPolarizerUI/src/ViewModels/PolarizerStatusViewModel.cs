/*
 * Shows a polarizer's position as a degree string from status readings, along with error and
 * moving flags. The base view model is built around a status object for paddle 1. The display is
 * rebuilt whenever a reading arrives, the connection state changes or the steps-per-degree factor
 * is replaced. While disconnected, the display shows the connection text instead of a position.
 */
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public class PolarizerStatusViewModel : MotorStatusViewModel
    {

        #region Fields

        /// <summary>
        /// Divisor that turns the raw position into degrees, so it must be non-zero while
        /// connected.
        /// </summary>
        private decimal _stepsPerDegree = (decimal)0.1;

        private string _displayString;

        private string _displayTooltips;

        /// <summary>
        /// Reference to the connection state
        /// </summary>
        private readonly ConnectionState _connectionState;

        #endregion

        #region Constructors

        public PolarizerStatusViewModel(ConnectionState connectionState)
            : base(new PolarizerStatus(PolarizerPaddles.Paddle1))
        {
            _connectionState = connectionState;
            // This class never detaches the handler, so every later state change refreshes the
            // display.
            _connectionState.StateChanged += (e, i) => UpdateDisplay();
        }

        #endregion

        /// <summary>
        /// Update the Status Display
        /// </summary>
        private void UpdateDisplay()
        {
            if (_connectionState.Connected)
            {
                double tMVal = _status.Position;
                // Example: with 10 steps per degree, a position of 455 gives 45.5, shown as "45.5"
                // plus the degree sign. N1 gives one decimal and uses the current culture's
                // separators.
                decimal tPositonInDegrees = (decimal)(tMVal) / _stepsPerDegree;
                DisplayString = string.Format(@"{0}{1}", tPositonInDegrees.ToString("N1"), UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.degree_sign));
                DisplayTooltip = DisplayString;
            }
            else
            {
                // The tooltip is not updated here, so it keeps the last position text.
                DisplayString = _connectionState.ConnectionText;
            }
        }

        public void UpdateStepsPerDegree(decimal stepsPerDegree)
        {
            _stepsPerDegree = stepsPerDegree;
            UpdateDisplay();
        }

        #region Properties

        public ConnectionState State { get { return _connectionState; } }

        #endregion

        #region Overrides of StatusBaseViewModel<StageStatusFlags>

        /// <summary>
        /// Update the Status with current readings
        /// </summary>
        /// <param name="status">the readings with which to update the status</param>
        /// <returns></returns>
        public override bool UpdateStatus(StatusBase status)
        {
            bool tReturn = base.UpdateStatus(status);

            // The flag notifications fire only when the base reports a change, but the display
            // refreshes on every reading.
            if (tReturn == true)
            {
                RaisePropertyChanged(() => IsInError);
                RaisePropertyChanged(() => IsActive);
            }

            UpdateDisplay();
            return tReturn;
        }

        public string DisplayString
        {
            get { return _displayString; }
            set 
            { 
                _displayString = value;
                RaisePropertyChanged(() => DisplayString);
            }
        }
        
        public string DisplayTooltip
        {
            get { return _displayTooltips; }
            set
            {
                _displayTooltips = value;
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }

        #endregion

        #region Properties

        public override bool IsInError
        {
            get
            {
                return _status.IsError;
            }
        }

        public bool IsActive
        {
            get
            {
                return _status.IsMoving;
            }
        }

        #endregion

    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using IOBaseSettings = Thorlabs.MotionControl.GenericNanoTrakCLI.IOSettingsSettings;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    /// <summary>
    /// Parts of the Status View Model that get shared between the 1 Axis and 2 Axis NanoTraks.
    /// </summary>

    public abstract class NanoTrakStatusBaseViewModel<S,T> : ObservableObject where S:NanoTrakBaseModel<T> where T:NanoTrakStatusBase,new()
    {
        /// <summary>
        /// Reference to the NanoTrak model.
        /// </summary>

        protected readonly S _nanoTrak;
        // The status snapshot.

        protected T Status { get; set; }
        /// <summary>
        /// The smaUser factor
        /// </summary>

        protected double SmaUserFactor { get; set; } = 1;
        /// <summary>
        /// The SMA Percentage factor
        /// </summary>

        protected double SmaPercentageFactor { get; set; } = 1;
        /// <summary>
        /// The rolling average helpers
        /// </summary>

        protected RollingAverage XPositionRollingAverage { get; } = new RollingAverage(5);

        /// <summary>
        /// Each average starts with 5 samples, matching the default _averageLevel and the "Low"
        /// filter.
        /// </summary>
        protected RollingAverage YPositionRollingAverage { get; } = new RollingAverage(5);

        protected RollingAverage AbsoluteReadingRollingAverage { get; } = new RollingAverage(5);

        protected RollingAverage RelativeReadingRollingAverage { get; } = new RollingAverage(5);

        /// <summary>
        /// Indicates if the slider is busy
        /// </summary>
        private bool _isSliderBusy;

        /// <summary>
        /// The string variables used in display mode.
        /// </summary>
        private string _positionStr, _xPositionStr, _yPositionStr, _smaReadingStr, _absoluteReadingStr, _relativeReadingStr, _rangeStr;

        /// <summary>
        /// The value for the circle diameter number entry.
        /// </summary>
        private double _circleDiameter;

        /// <summary>
        /// The amps to watts calibration factor.
        /// </summary>
        private double _awCalibration = 1;

        /// <summary>
        /// The tooltips for the various readouts.
        /// </summary>

        private string _displayTooltips;
       
        private string _smaTooltips;

        /// <summary>
        /// If the last status read was valid.
        /// </summary>
        protected bool _valid;
        /// <summary>
        /// The display mode.
        /// </summary>
        private IOBaseSettings.PowerInputUnits _displayMode;

        /// <summary>
        /// Fired when the circle diameter is changed for unit number storage.
        /// </summary>

        public event EventHandler<PropertyChangedEventArgs<double>> CircleDiameterChanged;

        /// <summary>
        /// For live updates of the circle diameter.
        /// </summary>
        public event EventHandler<CircleDefUpdateEventArgs> CircleDefUpdate;

        /// <summary>
        /// The event containing the diameter of the circle
        /// </summary>
        public class CircleDefUpdateEventArgs : EventArgs
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CircleDefUpdateEventArgs"/> class. 
            /// </summary>
            /// <param name="diameter">Diameter of the circle</param>
            /// <param name="xRadius">The x radius.</param>
            /// <param name="yRadius">The y radius.</param>
            public CircleDefUpdateEventArgs(double diameter, double xRadius,  double yRadius)
            {
                XRadius = xRadius;
                YRadius = yRadius;
                Diameter = diameter;
            }

            /// <summary>
            /// Gets the diameter to draw.
            /// </summary>
            /// <value>The diameter.</value>
            public double Diameter { get; private set; }

            /// <summary>
            /// Gets the x radius to draw for an oval.
            /// </summary>
            /// <value>The x radius.</value>
            public double XRadius { get; private set; }
            /// <summary>
            /// Gets the y radius to draw for an oval.
            /// </summary>
            /// <value>The y radius.</value>
            public double YRadius { get; private set; }
        }
        /// <summary>
        /// Update the circle definition on the screen
        /// </summary>
        private void UpdateCircle()
        {
            // Raise the event for this change
            if (CircleDefUpdate != null)
            {
                // In tracking mode the radii follow the tracked axes. A diameter of 2.0 gives
                // radii (1.0, 1.0) for A and B, (1.0, 0.0) for A only and (0.0, 1.0) for B only,
                // so single-axis tracking is drawn as a line.
                if (Tracking)
                {
                    if (!TrackingAOnly && !TrackingBOnly)
                        CircleDefUpdate(this, new CircleDefUpdateEventArgs(_circleDiameter, _circleDiameter / 2.0, _circleDiameter / 2.0));
                    else if (TrackingAOnly)
                        CircleDefUpdate(this, new CircleDefUpdateEventArgs(_circleDiameter, _circleDiameter / 2.0, 0.0));
                    else if (TrackingBOnly)
                        CircleDefUpdate(this, new CircleDefUpdateEventArgs(_circleDiameter, 0.0, _circleDiameter / 2.0));
                }
                else
                {
                    // In latch mode the circle is drawn as a fixed 0.1 by 0.1 dot whatever the
                    // diameter, but the diameter is still passed on.
                    CircleDefUpdate(this, new CircleDefUpdateEventArgs(_circleDiameter, 0.1, 0.1));
                }
            }
            // The mode flags are raised here even when nobody listens to CircleDefUpdate, because
            // every caller reaches this after a mode or diameter change that the bound mode
            // controls must reflect.
            RaisePropertyChanged(() => Latch);
            RaisePropertyChanged(() => Tracking);
            RaisePropertyChanged(() => TrackingAOnly);
            RaisePropertyChanged(() => TrackingBOnly);
            RaisePropertyChanged(() => TrackingWithSignal);
            RaisePropertyChanged(() => LowSignal);
           
        }
        
        /// <summary>
        /// The bar chart display view model.
        /// </summary>

        public BarDisplayViewModel Bar { get; } = new BarDisplayViewModel();

        /// <summary>
        /// The view model for the averaging control.
        /// </summary>
      
        public Dictionary<string,int> AvarageLevels { get; } = new Dictionary<string, int>{{"None",1},{"Low",5},{"Medium",10},{"High",20}};

        /// <summary>
        /// The connection state of the instrument.
        /// </summary>
        
        private readonly ConnectionState _connectionState;
      

        /// <summary>
        /// Initializes a new instance of the <see cref="NanoTrakStatusBaseViewModel{S,T}" /> class.
        /// </summary>
        /// <param name="connectionState">State of the connection.</param>
        /// <param name="nanoTrak">The nano trak.</param>
        protected NanoTrakStatusBaseViewModel(ConnectionState connectionState, S nanoTrak)
        {
          
            _connectionState = connectionState;
            // Any connection state change refreshes the readouts, so the "Not Connected"
            // placeholders appear and clear without waiting for a status update.
            _connectionState.StateChanged += (a, d) => UpdateDisplay();
            Status = new T();
            _nanoTrak = nanoTrak;
        }

        /// <summary>
        /// This constructor sets only Status. _nanoTrak and _connectionState stay null, so members
        /// that read the connection state need the other constructor.
        /// </summary>
        protected NanoTrakStatusBaseViewModel(T status)
        {
            Status = status;
        }
        /// <summary>
        /// Sets the display modes.
        /// </summary>
        /// <param name="inputUnits">The input units.</param>
        /// <param name="userSMAFactor">The user SMA factor.</param>
        protected void SetDisplayModes(IOBaseSettings.PowerInputUnits inputUnits, double userSMAFactor)
        {
            // Setting DisplayMode refreshes the display before SmaUserFactor is stored.
            DisplayMode = inputUnits;
            SmaUserFactor = userSMAFactor;
        }
        /// <summary>
        /// Updates the specified status.
        /// </summary>
        /// <param name="status">The status.</param>
        public abstract void UpdateStatus(T status);


        /// <summary>
        /// Updates the display on teh screen.
        /// </summary>
        /// <param name="statusUpdate">if set to <c>true</c> [status update].</param>
        public virtual void UpdateStatus(bool statusUpdate)
        {

            RaisePropertyChanged(() => XPosition);
            RaisePropertyChanged(()=>YPosition);
            RaisePropertyChanged(() => AbsoluteReading);
            RaisePropertyChanged(() => RelativeReading);
            RaisePropertyChanged(() => Latch);
            RaisePropertyChanged(() => Tracking);
            RaisePropertyChanged(() => TrackingAOnly);
            RaisePropertyChanged(() => TrackingBOnly);
            RaisePropertyChanged(() => TrackingWithSignal);
            RaisePropertyChanged(() => LowSignal);
            RaisePropertyChanged(() => AutoRanging);
            RaisePropertyChanged(() => ManualRanging);
            RaisePropertyChanged(() => IsInError);
            RaisePropertyChanged(() => IsActive);
            UpdateDisplay();
            // The circle is redrawn only for a real status update, not for display-only refreshes.
            if (statusUpdate)
                UpdateCircle();
        }

        /// <summary>
        /// Update the AWCalibration value and forces a display update.
        /// </summary>
        /// <param name="awCalibration">The aw calibration.</param>
        public void SetAWCalibration(double awCalibration)
        {
            // The calibration affects only the Watts and dB readouts. The refresh shows the effect
            // immediately.
            _awCalibration = awCalibration;
            UpdateDisplay();
        }

        /// <summary>
        /// Updates the operating mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private void UpdateOperatingMode(NanoTrakStatusBase.OperatingModes mode)
        {
            // Nothing happens when the requested mode is already current, so repeated radio button
            // writes send no commands. The device is commanded only while connected, but the
            // circle redraw happens either way.
            if (Status.OperatingMode != mode)
            {
                if (_nanoTrak != null && _connectionState.Connected)
                {
                    _nanoTrak.SetMode(mode);
                }
                UpdateCircle();
            }
        }



        /// <summary>
        /// Updates the range mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private void UpdateRangeMode(TIARangeModes mode)
        {
            // The command is sent only when the requested mode differs from the current one: fixed
            // while auto-ranging, or auto while fixed.
            if (Status.AutoRanging && mode == TIARangeModes.fixedRange || !Status.AutoRanging && mode == TIARangeModes.autoRange)
            {
                if (_nanoTrak != null && _connectionState.Connected)
                {
                    _nanoTrak.SetTIARangeMode(mode);

                }
            }
        }
        /// <summary>
        /// Gets the range index for display.
        /// </summary>
        /// <value>The index of the range.</value>
        protected abstract int RangeIndex { get; }

        /// <summary>
        /// Gets the range limit for display.
        /// </summary>
        /// <value>The range limit.</value>
        protected abstract string RangeLimit { get; }

        /// <summary>
        /// Updates the display.
        /// </summary>
        /// <returns><c>true</c> if  something is in error, <c>false</c> otherwise.</returns>
        public virtual bool UpdateDisplay()
        {
            // Connected is raised first so that bound enable states update before any readout text
            // changes.
            RaisePropertyChanged(() => Connected);
            // With no connection or no valid status, the readouts show placeholders and the method
            // returns true. Callers treat true as "in error".
            if (!_connectionState.Connected || !_valid)
            {
                switch (_connectionState.CurrentState)
                {
                    case ThorlabsConnectionManager.ConnectionStates.ConnectionFault:
                    case ThorlabsConnectionManager.ConnectionStates.Unavailable:
                        AbsoluteReadingStr = _connectionState.ConnectionText;
                        SMAReadingStr = _connectionState.ConnectionText;
                        break;
                    case ThorlabsConnectionManager.ConnectionStates.Disconnected:
                        AbsoluteReadingStr = _connectionState.ConnectionText;
                        SMAReadingStr = _connectionState.ConnectionText;
                        break;
                    // Connected with no valid status: the absolute and SMA strings keep their previous text.
                    case ThorlabsConnectionManager.ConnectionStates.Connected:
                        break;
                }
                RangeStr = "";
                XPositionStr = "-.---";
                YPositionStr = "-.----";
                RelativeReadingStr = "-.----";
                DisplayTooltip = "Not Connected";
                return true;
            }

            // Values from here on are built only from a valid, connected status.
            RangeStr = $"{RangeIndex}";

            XPositionStr = $"{XPosition:0.000}";
            YPositionStr = $"{YPosition:0.000}";
            // The position string is built from the already formatted axis strings, so it uses the
            // same three decimals.
            PositionStr = $"({XPositionStr},{YPositionStr})";

            switch (_displayMode)
            {
                case IOBaseSettings.PowerInputUnits.Amps:
                    // The averaged reading is scaled by 1000 and shown with a micro prefix. For
                    // example, 0.0025 is shown as 2.5000000.
                    AbsoluteReadingStr = $"{AbsoluteReading*1000:0.0000000}{UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Micro)}{SIUnitHelper.GetSIPrefixSymbol(SIUnitHelper.SIUnitPrefix.Unit)}{SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.Curent)}";
                    break;
                case IOBaseSettings.PowerInputUnits.Watts:
                    // Watts divide by the amps-to-watts calibration before the same ×1000 scaling.
                    // A reading of 0.002 with calibration 0.5 is shown as 4.0000000.
                    AbsoluteReadingStr = $"{AbsoluteReading / _awCalibration * 1000:0.0000000}{UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Micro)}{SIUnitHelper.GetSIPrefixSymbol(SIUnitHelper.SIUnitPrefix.Unit)}{SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.Power)}";
                    break;
                case IOBaseSettings.PowerInputUnits.Db:
                    // Decibels are 10·log10 of the calibrated ×1000 value, so a reading of 0.001
                    // with calibration 1 gives 0.00000 and 0.01 gives 10.00000. A reading of zero
                    // gives negative infinity and a negative reading gives NaN, as Math.Log10
                    // returns for those inputs.
                    AbsoluteReadingStr = $"{10*Math.Log10(AbsoluteReading / _awCalibration * 1000.0):0.00000}{UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Micro)}dBm";
                    break;
            }
            // The relative reading is a percentage of the limit the derived class reports for the
            // current range.
            RelativeReadingStr = $"{RelativeReading:0.000}% of {RangeLimit}";
            DisplayTooltip = $"Absolute Reading: {AbsoluteReadingStr}\nRelative Reading: {RelativeReadingStr}\nCircle Position: ({XPositionStr},{YPositionStr})";
            return false;
        }
        /// <summary>
        /// Gets a value indicating whether the unit is connected.
        /// </summary>
        public bool Connected => _connectionState.Connected;

        /// <summary>
        /// Sets the circle diameter.
        /// </summary>
        /// <param name="circleDiameter">Diameter of the circle.</param>
        /// <param name="setValue">if set to <c>true</c> [set value].</param>
        public void SetCircleDiameter(double circleDiameter, bool setValue)
        {
            // The exact comparison means an unchanged diameter neither redraws nor resends, so a
            // value echoed back from the device does not loop.
            if (_circleDiameter.CompareTo(circleDiameter) != 0)
            {
                _circleDiameter = circleDiameter;
                RaisePropertyChanged(() => CircleDiameter);
                UpdateCircle();
                if (setValue)
                {
                    // Only a user-originated change (setValue true) is written to the device, when
                    // connected, and announced for unit storage. A value read from the device
                    // updates only the display.
                    if (_nanoTrak != null && _connectionState.Connected)
                    {
                        _nanoTrak.SetCircleParams(circleDiameter);
                    }
                    CircleDiameterChanged?.Invoke(this, new PropertyChangedEventArgs<double>(GetPropertyName(() => CircleDiameter), circleDiameter));
                }
            }
        }
        /// <summary>
        /// Gets or sets the diameter of the circle.
        /// </summary>
        public double CircleDiameter
        {
            get { return _circleDiameter; }
            set
            {
                // Writes from the binding go through SetCircleDiameter with setValue true, which
                // sends them to the device.
                if (_circleDiameter.CompareTo(value)!=0)
                    SetCircleDiameter(value, true);
            }
        }



        /// <summary>
        /// Gets the X position.
        /// </summary>
        public double XPosition => XPositionRollingAverage.Average;

        /// <summary>
        /// Gets the y position.
        /// </summary>
        public double YPosition => YPositionRollingAverage.Average;

        /// <summary>
        /// Gets the absolute reading.
        /// </summary>
        public double AbsoluteReading => AbsoluteReadingRollingAverage.Average;

        /// <summary>
        /// Gets the relative reading.
        /// </summary>
        public double RelativeReading => RelativeReadingRollingAverage.Average;


        /// <summary>
        /// Gets the display tooltip.
        /// </summary>
        /// <value>The display tooltip.</value>
        public string DisplayTooltip
        {
            get { return _displayTooltips; }
            private set
            {
                _displayTooltips = value;
                RaisePropertyChanged(() => DisplayTooltip);
            }
        }

        /// <summary>
        /// Gets or sets the sma tooltip.
        /// </summary>
        /// <value>The sma tooltip.</value>
        public string SMATooltip
        {
            get { return _smaTooltips; }
            protected set
            {
                _smaTooltips = value;
                RaisePropertyChanged(() => SMATooltip);
            }
        }

        /// <summary>
        /// Gets the range string.
        /// </summary>
        /// <value>The range string.</value>
        public string RangeStr
        {
           
            get { return _rangeStr; }
            private set
            {
                _rangeStr = value;
                RaisePropertyChanged(() => RangeStr);
            }
        }

        /// <summary>
        /// Gets the position string.
        /// </summary>
        /// <value>The position string.</value>
        public string PositionStr
        {
            get { return _positionStr; }
            private set
            {
                _positionStr = value;
                RaisePropertyChanged(() => PositionStr);
            }
        }

        /// <summary>
        /// Gets the x position string.
        /// </summary>
        /// <value>The x position string.</value>
        public string XPositionStr
        {
            get { return _xPositionStr; }
            private set
            {
                _xPositionStr = value;
                RaisePropertyChanged(() => XPositionStr);
            }
        }

        /// <summary>
        /// Gets the y position string.
        /// </summary>
        /// <value>The y position string.</value>
        public string YPositionStr
        {
            get { return _yPositionStr; }
            private set
            {
                _yPositionStr = value;
                RaisePropertyChanged(() => YPositionStr);
            }
        }

        /// <summary>
        /// Gets the sma reading string.
        /// </summary>
        /// <value>The sma reading string.</value>
        public string SMAReadingStr
        {
          
            get { return _smaReadingStr; }
            protected set
            {
                _smaReadingStr = value;
                RaisePropertyChanged(() => SMAReadingStr);
            }
        }

        /// <summary>
        /// Gets the absolute reading string.
        /// </summary>
        /// <value>The absolute reading string.</value>
        public string AbsoluteReadingStr
        {
            get { return _absoluteReadingStr; }
            protected set
            {
                _absoluteReadingStr = value;
                RaisePropertyChanged(() => AbsoluteReadingStr);
            }
        }

        /// <summary>
        /// Gets the relative reading string.
        /// </summary>
        /// <value>The relative reading string.</value>
        public string RelativeReadingStr
        {
            get { return _relativeReadingStr; }
            private set
            {
                _relativeReadingStr = value;
                RaisePropertyChanged(() => RelativeReadingStr);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in error.
        /// </summary>
        /// <value><c>true</c> if this instance is in error; otherwise, <c>false</c>.</value>
        public bool IsInError => false;
        /// <summary>
        /// Gets or sets the display mode.
        /// </summary>
        /// <value>The display mode.</value>

        public IOBaseSettings.PowerInputUnits DisplayMode
        {
            get { return _displayMode; }
            set
            {
                _displayMode = value;
                RaisePropertyChanged(() => DisplayMode);
                // The three unit flags are derived from the display mode, so they are raised
                // together to keep the radio group consistent.
                RaisePropertyChanged(() => IsAmps);
                RaisePropertyChanged(() => IsWatts);
                RaisePropertyChanged(() => IsDb);
                UpdateDisplay();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [automatic ranging].
        /// </summary>
        /// <value><c>true</c> if [automatic ranging]; otherwise, <c>false</c>.</value>
        public bool AutoRanging
        {
            get { return Status.AutoRanging; }
            set
            {
                // Only a true write acts, because these are bound as a radio pair. The false write
                // from the deselected option is ignored.
                if (value)
                    UpdateRangeMode(TIARangeModes.autoRange);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [manual ranging].
        /// </summary>
        /// <value><c>true</c> if [manual ranging]; otherwise, <c>false</c>.</value>
        public bool ManualRanging
        {
            get { return !Status.AutoRanging; }
            set
            {
                // Same radio-pair rule as AutoRanging: a false write does nothing.
                if (value)
                    UpdateRangeMode(TIARangeModes.fixedRange);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="NanoTrakStatusBaseViewModel{S,T}"/> is latch.
        /// </summary>
        /// <value><c>true</c> if latch; otherwise, <c>false</c>.</value>
        public bool Latch
        {
            // Latch is the negation of Tracking, so the two are never shown as both on or both
            // off.
            get { return !Status.Tracking; }
            set
            {
                if (value)
                    UpdateOperatingMode(NanoTrakStatusBase.OperatingModes.Latch);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="NanoTrakStatusBaseViewModel{S,T}"/> is tracking.
        /// </summary>
        /// <value><c>true</c> if tracking; otherwise, <c>false</c>.</value>
        public bool Tracking
        {
            get { return Status.Tracking; }
            set
            {
                // Selecting Tracking always requests two-axis tracking. Single-axis modes are
                // chosen through TrackingAOnly or TrackingBOnly.
                if (value)
                    UpdateOperatingMode(NanoTrakStatusBase.OperatingModes.TrackAB);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [tracking a only].
        /// </summary>
        /// <value><c>true</c> if [tracking a only]; otherwise, <c>false</c>.</value>
        public bool TrackingAOnly
        {
            // The single-axis flag is reported only while tracking, so it reads false in latch
            // mode whatever the status holds.
            get { return (Status.TrackingAOnly &&
                          Status.Tracking); }       
            set
            {
                // Clearing the A-only option falls back to two-axis tracking rather than latch.
                UpdateOperatingMode(value ? NanoTrakStatusBase.OperatingModes.TrackA : NanoTrakStatusBase.OperatingModes.TrackAB);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [tracking b only].
        /// </summary>
        /// <value><c>true</c> if [tracking b only]; otherwise, <c>false</c>.</value>
        public bool TrackingBOnly
        {
            get { return (Status.TrackingBOnly &&
                          Status.Tracking); }         
            set
            {
                // Clearing the B-only option likewise falls back to two-axis tracking.
                UpdateOperatingMode(value ? NanoTrakStatusBase.OperatingModes.TrackB : NanoTrakStatusBase.OperatingModes.TrackAB);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [tracking with signal].
        /// </summary>
        /// <value><c>true</c> if [tracking with signal]; otherwise, <c>false</c>.</value>

        public bool TrackingWithSignal => Status.TrackingWithSignal;

        /// <summary>
        /// Gets a value indicating whether [low signal].
        /// </summary>
        /// <value><c>true</c> if [low signal]; otherwise, <c>false</c>.</value>

        public bool LowSignal => Status.LowSignal;
        /// <summary>
        /// Gets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>

        public bool IsActive => true;

        /// <summary>
        /// Gets or sets the filter Level
        /// </summary>

        private int _averageLevel = 5;

        /// <summary>
        /// The values 1, 5, 10 and 20 match AvarageLevels and the four filter flags. Any other
        /// value leaves every filter flag false.
        /// </summary>
        public int AverageLevel
        {
            get { return _averageLevel; }
            set
            {
                _averageLevel = value;
                RaisePropertyChanged(() => AverageLevel);
                RaisePropertyChanged(() => IsFilterOff);
                RaisePropertyChanged(() => IsFilterLow);
                RaisePropertyChanged(() => IsFilterMedium);
                RaisePropertyChanged(() => IsFilterHigh);

                // All four averages are resized together so that position and readings are always
                // smoothed over the same number of samples.
                XPositionRollingAverage.SetBufferSize(_averageLevel);
                YPositionRollingAverage.SetBufferSize(_averageLevel);
                AbsoluteReadingRollingAverage.SetBufferSize(_averageLevel);
                RelativeReadingRollingAverage.SetBufferSize(_averageLevel);
                // The display is refreshed at once so that the readouts reflect the new averaging
                // window without waiting for the next status.
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is amps used for displaying value based on the Input Power Amps.
        /// </summary>
        /// <value><c>true</c> if this instance is amps; otherwise, <c>false</c>.</value>
        public bool IsAmps
        {
            get { return _displayMode == IOBaseSettings.PowerInputUnits.Amps; }
            set
            {
                // Only a true write changes the mode. A false write from a deselected radio button
                // is ignored.
                if (value)
                    DisplayMode = IOBaseSettings.PowerInputUnits.Amps;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is watts.
        /// </summary>
        /// <value><c>true</c> if this instance is watts; otherwise, <c>false</c>.</value>
        public bool IsWatts
        {
            get { return _displayMode == IOBaseSettings.PowerInputUnits.Watts; }
            set { if (value) DisplayMode = IOBaseSettings.PowerInputUnits.Watts; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is DB mode.
        /// </summary>
        /// <value><c>true</c> if this instance is db; otherwise, <c>false</c>.</value>
        public bool IsDb
        {
            get { return _displayMode == IOBaseSettings.PowerInputUnits.Db; }
            set { if (value) DisplayMode = IOBaseSettings.PowerInputUnits.Db; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is off filter mode using a value of unity.
        /// </summary>
        /// <value><c>true</c> if this instance is filter off; otherwise, <c>false</c>.</value>
        public bool IsFilterOff
        {
            get { return _averageLevel == 1; }
            // Each filter flag maps to one AverageLevel value. Only a true write applies it.
            set { if (value) AverageLevel = 1; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is filter low using a value of 5.
        /// </summary>
        /// <value><c>true</c> if this instance is filter low; otherwise, <c>false</c>.</value>
        public bool IsFilterLow
        {
            get { return _averageLevel == 5; }
            set { if (value) AverageLevel = 5; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is filter medium using a value of 10.
        /// </summary>
        /// <value><c>true</c> if this instance is filter medium; otherwise, <c>false</c>.</value>
        public bool IsFilterMedium
        {
            get { return _averageLevel == 10; }
            set { if (value) AverageLevel = 10; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is filter high using a value of 20.
        /// </summary>
        /// <value><c>true</c> if this instance is filter high; otherwise, <c>false</c>.</value>
        public bool IsFilterHigh
        {
            get { return _averageLevel == 20; }
            set { if (value) AverageLevel = 20; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is slider locked.
        /// </summary>
        /// <value><c>true</c> if this instance is slider locked; otherwise, <c>false</c>.</value>

        public bool IsSliderBusy
        {
            get { return _isSliderBusy; }
            set { _isSliderBusy = value; RaisePropertyChanged(() => IsSliderBusy); }
        }
    }
}

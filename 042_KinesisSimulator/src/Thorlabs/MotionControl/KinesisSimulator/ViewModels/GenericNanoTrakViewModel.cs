/*
 * Shows the live state of one NanoTrak channel of a simulated device: X/Y position, absolute and
 * relative readings, the selected TIA range and the tracking mode. Initialize fetches the
 * channel's simulator and subscribes to its status updates. Each update is posted to the UI
 * dispatcher, where raw integer readings are scaled into decimal properties and the range and mode
 * values are mapped to display strings through two lookup tables. The string properties have no
 * setters, so the handler raises their change notifications by hand after updating the backing
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericNanoTrakViewModel : GenericChannelViewModel
    { 
        #region Fields
        private readonly GenericNanoTrakDevice _nanotrakDevice;
        private NanoTrakSimulator _simulator;
        private readonly byte _channelAddress;

        private decimal _xPos = 0;
        private decimal _yPos = 0;
        private decimal _absolute;
        private decimal _relative;
        /// <summary>
        /// The range and mode shown until the first status update arrives.
        /// </summary>
        private NT_TIARange _tiaRange = NT_TIARange.NT_TIARange11_300uA;
        private NT_Mode _rangeMode = NT_Mode.NT_Tracking;
        /// <summary>
        /// Display labels for each TIA range; TIAModeStr returns an empty string for any range
        /// without an entry. The mode table below works the same way for RangeModeStr.
        /// </summary>
        readonly Dictionary<NT_TIARange, string> _tiaRanges = new Dictionary<NT_TIARange, string>()
        {
            {NT_TIARange.NT_TIARange1_3nA , "3 nA"},
            {NT_TIARange.NT_TIARange2_10nA, "10 nA" },
            {NT_TIARange.NT_TIARange3_30nA, "30 nA"},
            {NT_TIARange.NT_TIARange4_100nA, "100 nA"},
            {NT_TIARange.NT_TIARange5_300nA, "300 nA"},
            {NT_TIARange.NT_TIARange6_1uA, "1 uA"},
            {NT_TIARange.NT_TIARange7_3uA, "3 uA"},
            {NT_TIARange.NT_TIARange8_10uA, "10 uA"},
            {NT_TIARange.NT_TIARange9_30uA, "30 uA"},
            {NT_TIARange.NT_TIARange10_100uA, "100 uA"},
            {NT_TIARange.NT_TIARange11_300uA, "300 uA"},
            {NT_TIARange.NT_TIARange12_1mA, "1 mA"},
            {NT_TIARange.NT_TIARange13_3mA, "3 mA"},
            {NT_TIARange.NT_TIARange14_10mA, "10 mA"}
        };
        readonly Dictionary<NT_Mode, string> _rangeModes = new Dictionary<NT_Mode, string>()
        {
            {NT_Mode.NT_Tracking, "Tracking" },
            {NT_Mode.NT_HorizontalTracking, "Horizontal Tracking" },
            {NT_Mode.NT_VerticalTracking, "Vertical Tracking"},
            {NT_Mode.NT_Latch, "Latched"},
            {NT_Mode.NT_Piezo, "Piezo"}
        };

        #endregion
        /// <summary>
        /// The base receives a fixed address and an empty channel name. bayAddress is kept in
        /// _channelAddress for the simulator lookup.
        /// </summary>
        public GenericNanoTrakViewModel(GenericNanoTrakDevice device, byte bayAddress): base(device, 80, "")
        {


            _channelAddress = bayAddress;
            _nanotrakDevice = device;
        }

        

        public override void Initialize()
        {
            _simulator = _nanotrakDevice.GetSimulator(_channelAddress);
            _simulator.StatusUpdated += GenericNanoTrakViewModel_StatusUpdated;
        }

        #region Update from simulation
        void GenericNanoTrakViewModel_StatusUpdated(NanoTrakStatus status, 
                                                    List<OutputSimulator.SimulationData> data,
                                                    NT_Mode? mode)
        {
            if (System.Windows.Application.Current == null) { return; }
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Positions scale by 10/65535: a raw 32767 gives about 4.99992, which PositionStr
                // shows as 5.000.
                XPosition = ToDecimal(status._positionX, 0xFFFF, 10);
                YPosition = ToDecimal(status._positionY, 0xFFFF, 10);
                // PositionStr has no setter, so its notification is raised here after both axes
                // change.
                RaisePropertyChanged(()=>PositionStr);


                // The absolute reading is shown without scaling.
                Absolute = (decimal)status._absoluteReading;
                // Relative scales by 100/32767 to give a percentage: a raw 16383 gives about
                // 49.998, which RelativeStr shows as 50.0 %.
                Relative = ToDecimal(status._relativeReading, 0x7FFF, 100);
                RaisePropertyChanged(()=>RelativeStr);

                _tiaRange = status._selectedRange;
                RaisePropertyChanged(()=>TIAModeStr);
                // A null mode leaves the previously shown mode in place.
                if (mode.HasValue)
                {
                    _rangeMode = mode.Value;
                    RaisePropertyChanged(()=>RangeModeStr);
                }
            }));
        }
        #endregion Update from simulation
        #region Perperties to display

        public decimal XPosition
        {
            get
            {
                return _xPos;
            }
            set
            {
                // The setters notify only when the value actually changes, so repeated identical
                // readings raise no events.
                if (_xPos != value)
                {
                    _xPos = value;
                    RaisePropertyChanged(() => XPosition);
                }
            }
        }

        public decimal YPosition
        {
            get
            {
                return _yPos;
            }
            set
            {
                if (_yPos != value)
                {
                    _yPos = value;
                    RaisePropertyChanged(() => YPosition);
                }
            }
        }

        public string PositionStr
        {
            get
            {
                return $"({_xPos:0.000},{_yPos:0.000}) V";
            }
        }

        public string RelativeStr
        {
            get
            {
                return $"{_relative:##0.0} %";
            }
        }

        public decimal Absolute
        {
            get
            {
                return _absolute;
            }
            set
            {
                if (_absolute != value)
                {
                    _absolute = value;
                    RaisePropertyChanged(() => Absolute);
                }
            }
        }

        public decimal Relative
        {
            get
            {
                return _relative;
            }
            set
            {
                if (_relative != value)
                {
                    _relative = value;
                    RaisePropertyChanged(() => Relative);
                }
            }
        }

        public string TIAModeStr
        {
            get
            {
                if(_tiaRanges.ContainsKey(_tiaRange)) return _tiaRanges[_tiaRange];
                return "";
            }
        }

        public string RangeModeStr
        {
            get
            {
                if(_rangeModes.ContainsKey(_rangeMode)) return (_rangeModes[_rangeMode]);
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Multiplies before dividing, all in decimal, so small raw values keep their precision; a
        /// zero scalar throws DivideByZeroException.
        /// </summary>
        private decimal ToDecimal(int value, int scalar, decimal divisor)
        {
            return divisor * (decimal)value / (decimal)scalar;
        }

        /// <summary>
        /// Inverse of ToDecimal, clamped to [-scalar, scalar] and truncated toward zero by the
        /// cast. With scalar 32767 and divisor 10, an input of 5 gives 16383, and 20 is clamped to
        /// 32767.
        /// </summary>
        private short ToInt16(decimal value, short scalar, decimal divisor)
        {
            return (short)Math.Max(-scalar, Math.Min(scalar, value * scalar / divisor));
        }

        /// <summary>
        /// The same inverse for unsigned values, clamped to [0, scalar], so any negative input
        /// gives 0.
        /// </summary>
        private UInt16 ToUInt16(decimal value, UInt16 scalar, decimal divisor)
        {
            return (UInt16)Math.Max(0, Math.Min(scalar, value * scalar / divisor));
        }
    }
}

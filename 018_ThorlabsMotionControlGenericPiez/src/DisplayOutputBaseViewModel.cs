/*
 * Holds display metadata for three output modes (voltage, percentage travel, position) and tracks
 * which modes are permitted and which is selected. The constructor builds one ModeData entry per
 * mode. SetPermittedModes rebuilds the mode-name dictionary a view binds to. The Mode setter
 * accepts only keys in that dictionary and then loads the matching ModeData into _currentMode.
 * UpdateDisplay is an empty virtual hook run on connection changes, mode changes and permission
 * changes, for subclasses to render _currentMode.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels
{
    public class DisplayOutputBaseViewModel : ObservableObject
    {
        /// <summary>
        /// Per-mode tooltip prefix, latest value, number format and units in full and short form.
        /// </summary>
        protected class ModeData
        {
            public string TooltipTitle { get; set; }
            public decimal CurrentValue { get; set; }
            public string DisplayFormat { get; set; }
            public string DisplayUnits { get; set; }
            public string ShortDisplayUnits { get; set; }
        }

        /// <summary>
        /// Every connection state change refreshes the display. The modes argument is kept as the
        /// fixed supported set.
        /// </summary>
        public DisplayOutputBaseViewModel(ConnectionState connectionState, ControlDisplayModes modes)
        {
            _connectionState = connectionState;
            _connectionState.StateChanged += (e, k) => { UpdateDisplay(); };

            _supportedModes = modes;

            // Units come from the SI helper: volts here, a percent sign for travel, and a micro
            // prefix plus the length unit for position. Position is formatted to three decimals,
            // the others to two.
            _modeData.Add(ControlDisplayModes.Voltage, new ModeData()
            {
                TooltipTitle = "Voltage: ",
                CurrentValue = 0.0m,
                DisplayFormat = "0.00" + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.DegreeSign),
                DisplayUnits = SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.SI_ElectricPotential),
                ShortDisplayUnits = SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.SI_ElectricPotential),
            });

            _modeData.Add(ControlDisplayModes.PercentageTravel, new ModeData()
            {
                TooltipTitle = "Percentage Travel: ",
                CurrentValue = 0.0m,
                DisplayFormat = "0.00" + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.DegreeSign),
                DisplayUnits = "%",
                ShortDisplayUnits = "%",
            });

            _modeData.Add(ControlDisplayModes.Position, new ModeData()
            {
                TooltipTitle = "Position: ",
                CurrentValue = 0.0m,
                DisplayFormat = "0.000" + UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.DegreeSign),
                DisplayUnits = SIUnitHelper.GetSIPrefixSymbol(SIUnitHelper.SIUnitPrefix.Micro) + SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.SI_Length),
                ShortDisplayUnits = SIUnitHelper.GetSIPrefixSymbol(SIUnitHelper.SIUnitPrefix.Micro) + SIUnitHelper.GetSIUnitSymbol(SIUnitHelper.SIUnitQuantity.SI_Length),
            });
        }

        /// <summary>
        /// Voltage is always listed, and the other two modes only when their flag is set. For
        /// example, PercentageTravel alone gives Voltage and PercentageTravel. A new dictionary is
        /// built on each call, so property-changed is raised for the collection reference.
        /// </summary>
        public void SetPermittedModes(ControlDisplayModes permittedModes)
        {
            PermittedModes = permittedModes;

            _permittedModesCollection = new Dictionary<ControlDisplayModes, string>();
            _permittedModesCollection.Add(ControlDisplayModes.Voltage, EnumAttribute.GetStringValue(ControlDisplayModes.Voltage));

            if(permittedModes.HasFlag(ControlDisplayModes.PercentageTravel)) 
                _permittedModesCollection.Add(ControlDisplayModes.PercentageTravel, EnumAttribute.GetStringValue(ControlDisplayModes.PercentageTravel));

            if (permittedModes.HasFlag(ControlDisplayModes.Position))
                _permittedModesCollection.Add(ControlDisplayModes.Position, EnumAttribute.GetStringValue(ControlDisplayModes.Position));

            RaisePropertyChanged(() => PermittedModesCollection);

            // The Mode setter accepts only a value that is itself a key. A combined value such as
            // Voltage|Position is not a key, so Mode is left unchanged.
            if (PermittedModes.HasFlag(permittedModes))
            {
                Mode = permittedModes;
            }

            UpdateDisplay();
        }

        public virtual void UpdateDisplay() {}

        public ConnectionState State => _connectionState;

        /// <summary>
        /// The collection is created in SetPermittedModes, so that must run before Mode is set. A
        /// mode outside the permitted collection is ignored silently, with no change notice.
        /// </summary>
        public ControlDisplayModes Mode
        {
            get => _currentDisplayMode;
            set
            {
                if (_permittedModesCollection.ContainsKey(value))
                {
                    _currentDisplayMode = value;
                    RaisePropertyChanged(() => Mode);

                    _currentMode = _modeData[_currentDisplayMode];

                    UpdateDisplay();
                }
            }
        }

        public Dictionary<ControlDisplayModes, string> PermittedModesCollection => _permittedModesCollection;
        public ControlDisplayModes SupportedModes => _supportedModes;

        public ControlDisplayModes PermittedModes
        {
            get => _permittedModes;
            private set
            {
                _permittedModes = value;
                RaisePropertyChanged(() => PermittedModes);
            }
        }

        /// <summary>
        /// Stays null until the Mode setter first accepts a value.
        /// </summary>
        protected ModeData _currentMode;
        protected ControlDisplayModes _currentDisplayMode;

        protected readonly Dictionary<ControlDisplayModes, ModeData> _modeData = new Dictionary<ControlDisplayModes, ModeData>();
        protected Dictionary<ControlDisplayModes, string> _permittedModesCollection;


        private readonly ConnectionState _connectionState;

        /// <summary>
        /// Fixed by the constructor. Unlike PermittedModes, it never changes afterwards.
        /// </summary>
        public readonly ControlDisplayModes _supportedModes;
        private ControlDisplayModes _permittedModes;
    }
}

/*
 * Settings sections for brushless motors. Each GetSettings finds its section by casting the device
 * settings to a section interface and hands it, with a callback that builds the editors, to the
 * base Load. Each PutSettings casts again and copies editor values back only when both the section
 * and the editors exist, so it changes nothing before editors were built. PositionLoopEditor and
 * CurrentLoopEditor wrap one loop set in up-down editors tied to the owner, and Edited builds a
 * new set from them with the original index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.Models.Brushless;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings
{
    /// <summary>
    /// The gains of one position loop set.
    /// </summary>
    public class PositionLoopEditor : ObservableObject
    {
        /// <summary>
        /// Every editor is tied to the same owner. The set is kept for its Index, which Edited
        /// copies back unchanged.
        /// </summary>
        public PositionLoopEditor(IEditableSource owner, BrushlessPositionLoopSet set)
        {
            Set = set;
            Proportional = new IntegerUpDownViewModel(owner, set.ProportionalGain);
            Integral = new IntegerUpDownViewModel(owner, set.IntegralGain);
            IntegralLimit = new IntegerUpDownViewModel(owner, set.IntegralLimit);
            Derivative = new IntegerUpDownViewModel(owner, set.DerivativeGain);
            DerivativeTime = new IntegerUpDownViewModel(owner, set.DerivativeRecalculationTime);
            OutputFactor = new IntegerUpDownViewModel(owner, set.FactorForOutput);
            VelocityFeedForward = new IntegerUpDownViewModel(owner, set.VelocityFeedForward);
            AccelerationFeedForward = new IntegerUpDownViewModel(owner, set.AccelerationFeedForward);
            PositionErrorLimit = new IntegerUpDownViewModel(owner, set.PositionErrorLimit);
        }

        /// <summary>
        /// The set as loaded; edits never change it.
        /// </summary>
        public BrushlessPositionLoopSet Set { get; }
        public IntegerUpDownViewModel Proportional { get; }
        public IntegerUpDownViewModel Integral { get; }
        public IntegerUpDownViewModel IntegralLimit { get; }
        public IntegerUpDownViewModel Derivative { get; }
        public IntegerUpDownViewModel DerivativeTime { get; }
        public IntegerUpDownViewModel OutputFactor { get; }
        public IntegerUpDownViewModel VelocityFeedForward { get; }
        public IntegerUpDownViewModel AccelerationFeedForward { get; }
        public IntegerUpDownViewModel PositionErrorLimit { get; }

        /// <summary>
        /// The set with the edited values.
        /// </summary>
        public BrushlessPositionLoopSet Edited()
        {
            // Builds a new set instead of changing Set, with the arguments in the order the set's
            // constructor takes them.
            return new BrushlessPositionLoopSet(Proportional.Value, Integral.Value, IntegralLimit.Value, Derivative.Value, DerivativeTime.Value,
                OutputFactor.Value, VelocityFeedForward.Value, AccelerationFeedForward.Value, PositionErrorLimit.Value, Set.Index);
        }
    }

    /// <summary>
    /// The gains of one current loop set.
    /// </summary>
    public class CurrentLoopEditor : ObservableObject
    {
        public CurrentLoopEditor(IEditableSource owner, BrushlessCurrentLoopSet set)
        {
            Set = set;
            // Phase is a plain property with no editor; Edited uses whatever value it holds.
            Phase = set.Phase;
            Proportional = new IntegerUpDownViewModel(owner, set.ProportionalGain);
            Integral = new IntegerUpDownViewModel(owner, set.IntegralGain);
            IntegralLimit = new IntegerUpDownViewModel(owner, set.IntegralLimit);
            DeadErrorBand = new IntegerUpDownViewModel(owner, set.DeadErrorBand);
            FeedForward = new IntegerUpDownViewModel(owner, set.FeedForward);
        }

        public BrushlessCurrentLoopSet Set { get; }
        public BrushlessCurrentLoopSettings.PhaseTypes Phase { get; set; }
        public IntegerUpDownViewModel Proportional { get; }
        public IntegerUpDownViewModel Integral { get; }
        public IntegerUpDownViewModel IntegralLimit { get; }
        public IntegerUpDownViewModel DeadErrorBand { get; }
        public IntegerUpDownViewModel FeedForward { get; }

        public BrushlessCurrentLoopSet Edited()
        {
            // The current loop set takes dead band first and index second, the same order
            // FromSettings uses.
            return new BrushlessCurrentLoopSet(DeadErrorBand.Value, Set.Index, Integral.Value, IntegralLimit.Value, FeedForward.Value, Phase, Proportional.Value);
        }

        /// <summary>
        /// Copies the section's values, index included, into a new set.
        /// </summary>
        public static BrushlessCurrentLoopSet FromSettings(BrushlessCurrentLoopSettings loop)
        {
            return new BrushlessCurrentLoopSet(loop.DeadErrorBand, loop.Index, loop.IntegralGain, loop.IntegralLimit, loop.FeedForward, loop.Phase, loop.ProportionalGain);
        }

        /// <summary>
        /// Writes every gain and the phase but not Index, so the target keeps its own index.
        /// </summary>
        public static void ToSettings(BrushlessCurrentLoopSet set, BrushlessCurrentLoopSettings loop)
        {
            loop.DeadErrorBand = set.DeadErrorBand;
            loop.FeedForward = set.FeedForward;
            loop.IntegralGain = set.IntegralGain;
            loop.IntegralLimit = set.IntegralLimit;
            loop.ProportionalGain = set.ProportionalGain;
            loop.Phase = set.Phase;
        }
    }

    /// <summary>
    /// Position loop sections; the device part gives them the tuner's window once it is shown.
    /// </summary>
    public abstract class BrushlessPositionLoopSettingsBaseViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Position loop sections always pass true as the last base argument, which the current
        /// loop sections expose as advancedSettings.
        /// </summary>
        protected BrushlessPositionLoopSettingsBaseViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, IPIDTunerContentBase tunerContent, int column)
            : base(unitsManager, owner, column, true)
        {
            // TunerContent is fixed at construction, while TunerFactory can be set later.
            TunerContent = tunerContent;
        }

        public IPIDTunerContentBase TunerContent { get; }

        public TunerFactory TunerFactory { get; set; }
    }

    public class BrushlessPositionLoopSettingsViewModel : BrushlessPositionLoopSettingsBaseViewModel
    {
        /// <summary>
        /// Values combine bitwise, for example Limits | OutputLimit gives 10. This code only stores
        /// them for the view.
        /// </summary>
        [Flags]
        public enum ShowParameterFlags
        {
            None = 0,
            ThresholdParameters = 1,
            Limits = 2,
            IntegerFilter = 4,
            OutputLimit = 8,
            DisplayServoUpdateRate = 16,
            DisplayTrackingSettings = 32
        }

        /// <summary>
        /// Chooses which loop of the settings this section edits and supplies its title.
        /// </summary>
        private readonly DefaultPositionFeedbackLoopType _loopType;

        public BrushlessPositionLoopSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, IPIDTunerContentBase tunerContent, int column,
            DefaultPositionFeedbackLoopType loopType, ShowParameterFlags showParameters = ShowParameterFlags.None)
            : base(unitsManager, owner, tunerContent, column)
        {
            _loopType = loopType;
            ShowParameters = showParameters;
        }

        public ShowParameterFlags ShowParameters { get; }

        public string Title => _loopType.Title;

        public PositionLoopEditor Loop { get; private set; }

        /// <summary>
        /// Null when the settings lack the position loop interface; otherwise the loop the loop
        /// type picks.
        /// </summary>
        private BrushlessPositionLoopSettings Section(IMotorDeviceSettings deviceSettings)
        {
            var settings = deviceSettings as IBrushlessPositionLoopSettings;
            return settings == null ? null : _loopType.PositionLoop(settings);
        }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // The editor is built from every field of the section, including its index.
            Load(deviceSettings, Section(deviceSettings), settingsLoadType, loop => Loop = new PositionLoopEditor(_owner,
                new BrushlessPositionLoopSet(loop.ProportionalGain, loop.IntegralGain, loop.IntegralLimit, loop.DerivativeGain, loop.DerivativeRecalculationTime,
                    loop.FactorForOutput, loop.VelocityFeedForward, loop.AccelerationFeedForward, loop.PositionErrorLimit, loop.Index)));
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var loop = Section(deviceSettings);
            // Both are needed: no section means the device has none, and no editor means nothing
            // was loaded.
            if (loop != null && Loop != null)
            {
                // The edited set is copied field by field; the section's index is not written.
                var set = Loop.Edited();
                loop.ProportionalGain = set.ProportionalGain;
                loop.IntegralGain = set.IntegralGain;
                loop.IntegralLimit = set.IntegralLimit;
                loop.DerivativeGain = set.DerivativeGain;
                loop.DerivativeRecalculationTime = set.DerivativeRecalculationTime;
                loop.FactorForOutput = set.FactorForOutput;
                loop.VelocityFeedForward = set.VelocityFeedForward;
                loop.AccelerationFeedForward = set.AccelerationFeedForward;
                loop.PositionErrorLimit = set.PositionErrorLimit;
            }
        }
    }

    /// <summary>
    /// Every position loop set of a tuned stage.
    /// </summary>
    public class BrushlessPositionLoopSettingsArrayViewModel : BrushlessPositionLoopSettingsBaseViewModel
    {
        public BrushlessPositionLoopSettingsArrayViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, IPIDTunerContentBase tunerContent, int column)
            : base(unitsManager, owner, tunerContent, column)
        {
        }

        /// <summary>
        /// One editor per set, in the order GetData returns them; null until loaded.
        /// </summary>
        public List<PositionLoopEditor> Loops { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, (deviceSettings as IBrushlessPositionLoopSettingsArray)?.BrushlessPositionLoopArray, settingsLoadType,
                array => Loops = array.GetData().Select(set => new PositionLoopEditor(_owner, set)).ToList());
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var array = (deviceSettings as IBrushlessPositionLoopSettingsArray)?.BrushlessPositionLoopArray;
            if (array != null && Loops != null)
            {
                // Each edited set goes back through SetData with its own index, one call per set.
                Loops.ForEach(loop => array.SetData(loop.Edited()));
            }
        }
    }

    public class BrushlessCurrentLoopSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Chooses which current loop of the settings this section edits and supplies its title.
        /// </summary>
        private readonly CurrentFeedbackLoopType _loopType;

        public BrushlessCurrentLoopSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column, CurrentFeedbackLoopType loopType, bool advancedSettings)
            : base(unitsManager, owner, column, advancedSettings)
        {
            _loopType = loopType;
        }

        public string Title => _loopType.Title;

        public CurrentLoopEditor Loop { get; private set; }

        private BrushlessCurrentLoopSettings Section(IMotorDeviceSettings deviceSettings)
        {
            var settings = deviceSettings as IBrushlessCurrentLoopSettings;
            // Null when the settings lack the current loop interface; otherwise the loop the loop
            // type picks.
            return settings == null ? null : _loopType.CurrentLoop(settings);
        }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // FromSettings copies the section into a set, so the editor starts from the loaded
            // values.
            Load(deviceSettings, Section(deviceSettings), settingsLoadType, loop => Loop = new CurrentLoopEditor(_owner, CurrentLoopEditor.FromSettings(loop)));
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var loop = Section(deviceSettings);
            if (loop != null && Loop != null)
            {
                // ToSettings writes every gain and the phase back but leaves the section's index
                // alone.
                CurrentLoopEditor.ToSettings(Loop.Edited(), loop);
            }
        }
    }

    /// <summary>
    /// The single current loop of a brushless K-Cube.
    /// </summary>
    public class KCubeBrushlessCurrentLoopSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Unlike the other current loop sections, it always passes true to the base and defaults
        /// to column 1.
        /// </summary>
        public KCubeBrushlessCurrentLoopSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column, true)
        {
        }

        public CurrentLoopEditor Loop { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // These settings hold a single current loop, so there is one editor rather than a
            // list.
            Load(deviceSettings, (deviceSettings as IKCubeBrushlessCurrentLoopSettings)?.BrushlessCurrentLoop, settingsLoadType,
                loop => Loop = new CurrentLoopEditor(_owner, CurrentLoopEditor.FromSettings(loop)));
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var loop = (deviceSettings as IKCubeBrushlessCurrentLoopSettings)?.BrushlessCurrentLoop;
            if (loop != null && Loop != null)
            {
                CurrentLoopEditor.ToSettings(Loop.Edited(), loop);
            }
        }
    }

    /// <summary>
    /// Every current loop set of a tuned stage.
    /// </summary>
    public class BrushlessCurrentLoopSettingsArrayViewModel : MotorSettingsBaseViewModel
    {
        public BrushlessCurrentLoopSettingsArrayViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column, bool advancedSettings = true)
            : base(unitsManager, owner, column, advancedSettings)
        {
        }

        public List<CurrentLoopEditor> Loops { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            // One editor per current loop set, in the order GetData returns them.
            Load(deviceSettings, (deviceSettings as IBrushlessCurrentLoopSettingsArray)?.BrushlessCurrentLoopArray, settingsLoadType,
                array => Loops = array.GetData().Select(set => new CurrentLoopEditor(_owner, set)).ToList());
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var array = (deviceSettings as IBrushlessCurrentLoopSettingsArray)?.BrushlessCurrentLoopArray;
            if (array != null && Loops != null)
            {
                // Each edited set goes back through SetData with its own index.
                Loops.ForEach(loop => array.SetData(loop.Edited()));
            }
        }
    }

    /// <summary>
    /// The limits on the drive's output: continuous current, excess energy and motor signal.
    /// </summary>
    public class BrushlessElectricOutputSettingsViewModel : MotorSettingsBaseViewModel
    {
        /// <summary>
        /// Values combine bitwise, for example SupplyVoltage | Current gives 17. This code only
        /// stores them for the view.
        /// </summary>
        [Flags]
        public enum ShowParameterFlags
        {
            None = 0,
            SupplyVoltage = 1,
            RegeneratingBrakeVoltage = 2,
            RegeneratingBrakeEnabled = 4,
            CurrentLoopSupplyVoltage = 8,
            Current = 16,
            CurrentThrottle = 32,
            CalculatedPhaseInductance = 64,
            BackEmfConstant = 128,
            ShowHallOffset = 256,
            ShowPhase = 512,
            ShowResistance = 1024,
            ShowSpeedRegulationGain = 2048
        }

        /// <summary>
        /// Sets only ShowSignalBias, so ShowParameters stays None.
        /// </summary>
        public BrushlessElectricOutputSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column, bool showSignalBias)
            : base(unitsManager, owner, column, true)
        {
            ShowSignalBias = showSignalBias;
        }

        /// <summary>
        /// Sets only the flags, so ShowSignalBias stays false.
        /// </summary>
        public BrushlessElectricOutputSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column, ShowParameterFlags showParameters)
            : base(unitsManager, owner, column, true)
        {
            ShowParameters = showParameters;
        }

        public bool ShowSignalBias { get; }
        public ShowParameterFlags ShowParameters { get; }
        public DecimalUpDownViewModel ContinuousCurrentLimit { get; private set; }
        public DecimalUpDownViewModel ExcessEnergyLimit { get; private set; }
        public DecimalUpDownViewModel MotorSignalLimit { get; private set; }
        public DecimalUpDownViewModel MotorSignalBias { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, (deviceSettings as IBrushlessElectricOutputSettings)?.BrushlessElectricOutput, settingsLoadType, output =>
            {
                // The three limits are built with 0 and 100 and the bias with -100 and 100, each
                // with 1 and a "%" unit, so only the bias can go negative.
                ContinuousCurrentLimit = new DecimalUpDownViewModel(_owner, output.ContinuousCurrentLimitUnit, 0, 100, 1, "%");
                ExcessEnergyLimit = new DecimalUpDownViewModel(_owner, output.ExcessEnergyLimitUnit, 0, 100, 1, "%");
                MotorSignalLimit = new DecimalUpDownViewModel(_owner, output.MotorSignalLimitUnit, 0, 100, 1, "%");
                MotorSignalBias = new DecimalUpDownViewModel(_owner, output.MotorSignalBiasUnit, -100, 100, 1, "%");
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var output = (deviceSettings as IBrushlessElectricOutputSettings)?.BrushlessElectricOutput;
            // ContinuousCurrentLimit stands for all four editors, since the load callback creates
            // them together.
            if (output != null && ContinuousCurrentLimit != null)
            {
                output.ContinuousCurrentLimitUnit = ContinuousCurrentLimit.Value;
                output.ExcessEnergyLimitUnit = ExcessEnergyLimit.Value;
                output.MotorSignalLimitUnit = MotorSignalLimit.Value;
                output.MotorSignalBiasUnit = MotorSignalBias.Value;
            }
        }
    }

    /// <summary>
    /// How closely a brushless stage must follow and settle before a move counts as done.
    /// </summary>
    public class BrushlessTrackSettleSettingsViewModel : MotorSettingsBaseViewModel
    {
        public BrushlessTrackSettleSettingsViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1)
            : base(unitsManager, owner, column, true)
        {
        }

        /// <summary>
        /// Built by the base Integer helper from the section's values when the settings load.
        /// </summary>
        public IntegerUpDownViewModel MaxTrackingError { get; private set; }
        public IntegerUpDownViewModel SettledError { get; private set; }
        public IntegerUpDownViewModel Time { get; private set; }

        public override void GetSettings(IMotorDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            Load(deviceSettings, (deviceSettings as IBrushlessTrackSettleSettings)?.BrushlessTrackSettle, settingsLoadType, settle =>
            {
                MaxTrackingError = Integer(settle.MaxTrackingError);
                SettledError = Integer(settle.SettledError);
                Time = Integer(settle.Time);
            });
        }

        public override void PutSettings(IMotorDeviceSettings deviceSettings)
        {
            var settle = (deviceSettings as IBrushlessTrackSettleSettings)?.BrushlessTrackSettle;
            // Time stands for all three editors, since the load callback creates them together.
            if (settle != null && Time != null)
            {
                settle.MaxTrackingError = MaxTrackingError.Value;
                settle.SettledError = SettledError.Value;
                settle.Time = Time.Value;
            }
        }
    }
}

/*
 * Gives every motor settings section one way to load a block of device settings and to build spin
 * boxes that hold lengths in mm but follow the dialog's current units. A section's GetSettings
 * passes its block and a read callback to Load. Load clears the list of scaled view models, and
 * each Scaled call made during read creates one, applies the current factor and registers it with
 * its unit kind. When the shared SettingsUnitsManager raises UnitsUpdated, every registered view
 * model gets the new factor or unit text. The page classes group sections under a name, and the
 * wrapper keeps a second list of sections typed on IDeviceSettingsBase.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings
{
    /// <summary>
    /// One section of the motor settings dialog, sharing the dialog's display units. Values made
    /// by Scaled follow the units as they change.
    /// </summary>
    public abstract class MotorSettingsBaseViewModel : SettingsBaseViewModel<IMotorDeviceSettings>
    {
        /// <summary>
        /// Declaration order matters here: Units.DisplayUnits(int) casts an index to this enum, so
        /// 0 is Position, 1 is VelocityPosition and 2 is Acceleration.
        /// </summary>
        public enum UnitTypes
        {
            Position,
            VelocityPosition,
            Acceleration
        }

        /// <summary>
        /// Holds every scaled view model made since the last Load, each paired with its unit kind
        /// so that a units change can relabel it. Load clears this list, so view models from an
        /// earlier load stop following the units.
        /// </summary>
        private readonly List<KeyValuePair<MMScaledDecimalUpDownViewModel, UnitTypes>> _scaled = new List<KeyValuePair<MMScaledDecimalUpDownViewModel, UnitTypes>>();

        protected MotorSettingsBaseViewModel(SettingsUnitsManager unitsManager, IEditableSource owner, int column = 1, bool advancedSettings = false)
            : base(owner, column, advancedSettings)
        {
            UnitsManager = unitsManager;
            // With no units manager the section never subscribes, and its values ignore unit
            // changes. Scaled still reads UnitsManager, so any section that calls it needs a
            // manager.
            if (unitsManager != null)
            {
                unitsManager.UnitsUpdated += OnUnitsUpdated;
            }
        }

        protected SettingsUnitsManager UnitsManager { get; }

        protected MMScaledDecimalUpDownViewModel Scaled(decimal valueMM, decimal minMM, decimal maxMM, UnitTypes unitType)
        {
            // The value and its bounds are passed in mm. The current factor is applied at once, so
            // a view model made after a units change starts in step with the older ones.
            var viewModel = new MMScaledDecimalUpDownViewModel(_owner, valueMM, minMM, maxMM, UnitsManager.DeviceUnits.DisplayUnits(unitType));
            viewModel.SetFactor(UnitsManager.Factor);
            _scaled.Add(new KeyValuePair<MMScaledDecimalUpDownViewModel, UnitTypes>(viewModel, unitType));
            return viewModel;
        }

        protected IntegerUpDownViewModel Integer(int value, int min = 0, int max = int.MaxValue, string units = "")
        {
            return new IntegerUpDownViewModel(_owner, value, min, max, 1, units);
        }

        /// <summary>
        /// Stores a plain value edited in the view and marks the dialog modified.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            RaisePropertyChanged(propertyName);
            MarkAsModified();
        }

        /// <summary>
        /// Loads one settings block: invalid and unchanged when it is missing.
        /// </summary>
        protected bool Load<T>(IMotorDeviceSettings deviceSettings, T section, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType, Action<T> read)
            where T : DeviceSettingsSectionBase
        {
            // IsValid is cleared first, so a missing block leaves the section invalid and its
            // earlier properties untouched.
            IsValid = false;
            if (section == null)
            {
                return false;
            }
            base.GetSettings(deviceSettings, settingsLoadType);
            _scaled.Clear();
            // read runs with _updateOwner off, and the flag is set back only after read returns;
            // an exception thrown from read leaves it off.
            _updateOwner = false;
            read(section);
            _updateOwner = true;
            ActiveSettings = section.IsActiveSettings(settingsLoadType);
            IsValid = true;
            // An empty property name notifies bindings that every property changed, which also
            // covers properties that read assigns without raising their own notice.
            RaisePropertyChanged(string.Empty);
            return true;
        }

        private void OnUnitsUpdated(object sender, SettingsUnitsManager.UnitsUpdatedArgs e)
        {
            foreach (var item in _scaled)
            {
                // Only the Factor and DisplayUnits flags act here; an event carrying only Units or
                // Texts changes nothing.
                if (e.UpdateType.HasFlag(SettingsUnitsManager.UnitsUpdatedArgs.UpdateTypes.Factor))
                {
                    item.Key.SetFactor(e.Factor);
                }
                if (e.UpdateType.HasFlag(SettingsUnitsManager.UnitsUpdatedArgs.UpdateTypes.DisplayUnits))
                {
                    item.Key.SetUnits(UnitsManager.DeviceUnits.DisplayUnits(item.Value));
                }
            }
        }
    }

    public class MotorSettingsPages : SettingsPages<IMotorDeviceSettings>
    {
        public MotorSettingsPages(string name, List<SettingsBaseViewModel<IMotorDeviceSettings>> list)
            : base(name, list)
        {
        }
    }

    /// <summary>
    /// A page whose sections read the device's own settings rather than the motor settings.
    /// </summary>
    public class MotorSettingsPagesWrapper : MotorSettingsPages
    {
        public MotorSettingsPagesWrapper(string name, List<SettingsBaseViewModel<IDeviceSettingsBase>> deviceContent, List<SettingsBaseViewModel<IMotorDeviceSettings>> list, SettingsUnitsManager unitsManager)
            : base(name, list)
        {
            DeviceContent = deviceContent;
        }

        /// <summary>
        /// Sections typed on IDeviceSettingsBase, held beside the motor sections that are passed to
        /// the base.
        /// </summary>
        public List<SettingsBaseViewModel<IDeviceSettingsBase>> DeviceContent { get; }
    }
}

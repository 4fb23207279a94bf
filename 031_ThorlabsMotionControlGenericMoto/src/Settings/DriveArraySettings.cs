/*
 * Exposes a device's drive button array settings in real units. Every read and write passes
 * through to a PrivateInternal.Motor.DriveButtonArraySettings object, which holds the state. Four
 * velocities are offered one by one and as the Velocities array. FromUnitList and ToUnitList
 * convert those four velocities between integer device units and real units through a
 * DeviceUnitConverter. Both use the fixed order Velocity1 to Velocity4, so a list from ToUnitList
 * has the layout FromUnitList expects.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    /// <summary>
    /// Settings for the button array (devices with multiple jog buttons such as the polarizer.
    /// </summary>
    public class DriveArraySettings : DeviceManagerCLI.DeviceSettingsSectionBase
    {
        /// <summary>
        /// The wrapped settings object. Every property reads and writes it directly, so edits made
        /// here show in the object that was passed in, and the other way round.
        /// </summary>
        private PrivateInternal.Motor.DriveButtonArraySettings _internal;

        /// <summary>
        /// A null settings argument throws in the base call when UseType is read, before the field
        /// is assigned.
        /// </summary>
        internal DriveArraySettings(PrivateInternal.Motor.DriveButtonArraySettings settings)
            : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Gets if the settings have been initialized from the device.  This value will only be true for a device that has been connected, i.e. been to the real device or the simulator.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                // Asks the wrapped object on every read, so nothing is cached here.
                return _internal.IsInitialized();
            }
        }

        /// <summary>
        /// Gets Velocity List.
        /// </summary>	
        public decimal[] Velocities
        {
            get
            {
                return _internal.Velocities;
            }
            set
            {
                _internal.Velocities = value;
            }
        }

        /// <summary>
        /// Gets Velocity 1.
        /// </summary>	
        public decimal Velocity1
        {
            get
            {
                return _internal.Velocity1;
            }
            set
            {
                _internal.Velocity1 = value;
            }
        }

        /// <summary>
        /// Gets Velocity 2.
        /// </summary>	
        public decimal Velocity2
        {
            get
            {
                return _internal.Velocity2;
            }
            set
            {
                _internal.Velocity2 = value;
            }
        }

        /// <summary>
        /// Gets Velocity 3.
        /// </summary>	
        public decimal Velocity3
        {
            get
            {
                return _internal.Velocity3;
            }
            set
            {
                _internal.Velocity3 = value;
            }
        }

        /// <summary>
        /// Gets Velocity 4.
        /// </summary>	
        public decimal Velocity4
        {
            get
            {
                return _internal.Velocity4;
            }
            set
            {
                _internal.Velocity4 = value;
            }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return _internal.PropertyList();
        }

        /// <summary>
        /// Index 0 to 3 map to Velocity1 to Velocity4, and any entries past the fourth are ignored.
        /// With fewer than four entries, the velocities before the missing index are already
        /// written when the indexer throws. For example, a two-entry list sets Velocity1 and
        /// Velocity2, then throws at list[2]. A null list throws at list[0], before anything
        /// changes.
        /// </summary>
        public void FromUnitList(List<int> list, DeviceUnitConverter converter, [MarshalAs(UnmanagedType.U1)] bool customUnits)
        {
            // Writes to the wrapped object directly rather than through the Velocity1 property.
            // The customUnits flag is passed on unchanged to every conversion.
            _internal.Velocity1 = converter.DeviceUnitToRoundedReal(list[0], DeviceUnitConverter.UnitType.Velocity, customUnits);
            _internal.Velocity2 = converter.DeviceUnitToRoundedReal(list[1], DeviceUnitConverter.UnitType.Velocity, customUnits);
            _internal.Velocity3 = converter.DeviceUnitToRoundedReal(list[2], DeviceUnitConverter.UnitType.Velocity, customUnits);
            _internal.Velocity4 = converter.DeviceUnitToRoundedReal(list[3], DeviceUnitConverter.UnitType.Velocity, customUnits);
        }

        /// <summary>
        /// Builds a new list on each call, so callers may change it freely. It always holds four
        /// entries, in the order Velocity1 to Velocity4.
        /// </summary>
        public List<int> ToUnitList(DeviceUnitConverter converter, [MarshalAs(UnmanagedType.U1)] bool customUnits)
        {
            List<int> list = new List<int>();

            // Reads the wrapped object's current values, so the list reflects the latest setter
            // calls.
            list.Add(converter.RealToDeviceUnit(_internal.Velocity1, DeviceUnitConverter.UnitType.Velocity, customUnits));
            list.Add(converter.RealToDeviceUnit(_internal.Velocity2, DeviceUnitConverter.UnitType.Velocity, customUnits));
            list.Add(converter.RealToDeviceUnit(_internal.Velocity3, DeviceUnitConverter.UnitType.Velocity, customUnits));
            list.Add(converter.RealToDeviceUnit(_internal.Velocity4, DeviceUnitConverter.UnitType.Velocity, customUnits));

            return list;
        }
    }
}

/*
 * Identifies the lab jack's actuator from cached device info. The device name with " Labjack"
 * appended is looked up in a fixed table, which gives either the matching key or its numeric stage
 * ID.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model
{
    public class LabJackModel : IntegratedStepperModel
    {
        private readonly LabJack _labJack;
        /// <summary>
        /// Lookups use exact, case-sensitive keys, and two names can map to the same stage ID.
        /// </summary>
        private readonly Dictionary<string, Int32> _knownActuators = new Dictionary<string, int>
        {
           { "MLJ050 Labjack",   50},
           { "MLJ050/M Labjack", 50},
           { "MLJ150 Labjack",  150},
           { "MLJ150/M Labjack",150},
           { "L490MZ Labjack",   0}

        };

        public LabJackModel(LabJack labJack)
            : base(labJack)
        {
            _labJack = labJack;
        }

        public LabJack LabJack
        {
            get { return _labJack; }
        }

        public string FindActuatorFromDeviceInfo()
        {
            // FetchDeviceInfo must have run first. A null Name still forms " Labjack", which
            // matches no key, so the method returns null.
            string name = this.DeviceInfo.Name + " Labjack";

            if (_knownActuators.ContainsKey(name))
            {
                return name;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A name whose suffixed form maps to 150 gives 150. An unmatched name gives 50, and so
        /// does any exception during the lookup, such as when DeviceInfo has not been set.
        /// </summary>
        public int GetStageID()
        {
            try
            {
                string name = this.DeviceInfo.Name + " Labjack";

                if (_knownActuators.ContainsKey(name))
                {
                    return _knownActuators[name];
                }
                else
                {
                    return 50;
                }
            }
            catch (Exception)
            {
                return 50;
            }
        }
    }
}

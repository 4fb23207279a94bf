/*
 * Wraps the native settings block of an integrated precision piezo. The static GetSettings
 * registers the settings factory for the device type, then opens the native settings and hands the
 * device name to the base as an ANSI string that is freed on return. The IO, front panel and
 * trigger sections are created on each read as new wrappers over pointers into that block. The PID
 * gain sets and criteria are kept in managed arrays filled by the constructor. The factory class
 * and the configuration class route the device manager's requests to these calls.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI
{
    /// <summary>
    /// Offers the one block through several settings interfaces; the section getters all point into
    /// the same NativePtr block.
    /// </summary>
    public unsafe class ThorlabsIntegratedPrecisionPiezoSettings : PiezoDeviceSettings, IIntegratedPrecisionPiezoDeviceSettings, IKCubeMMISettings, IPIDConstArraySettings, IPIDCriteriaArraySettings
    {
        /// <summary>
        /// Readonly: the array objects stay for the instance's lifetime, and callers change only
        /// their contents.
        /// </summary>
        private readonly PIDConstantsSettingsArray _pidConstArray = new PIDConstantsSettingsArray();
        private readonly PIDCriteriaSettingsArray _pidCriteriaArray = new PIDCriteriaSettingsArray();

        /// <summary>
        /// The PID gain sets and criteria are not in the native block: they start as the integrated
        /// precision piezo settings collection sizes them, two gain sets and the near target criterion 64.
        /// </summary>
        protected ThorlabsIntegratedPrecisionPiezoSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
        {
            _pidConstArray.SetData(new System.Collections.Generic.List<PIDConstantsSet>
            {
                new PIDConstantsSet { PIDIndex = 0, Proportional = 100, Integral = 100, Derivative = 100 },
                new PIDConstantsSet { PIDIndex = 1, Proportional = 100, Integral = 100, Derivative = 100 },
            });
            _pidCriteriaArray.SetData(new System.Collections.Generic.List<PIDCriteriaParams> { new PIDCriteriaParams(64, 0, 0, 0) });
        }

        public PIDConstantsSettingsArray PIDConstArray
        {
            get { return _pidConstArray; }
        }

        public PIDCriteriaSettingsArray PIDCriteriaArray
        {
            get { return _pidCriteriaArray; }
        }

        public IOSettings IO
        {
            // Creates a new IOSettings on every read, pointing at the PPCIO field of the block.
            // Two reads give different objects over the same memory, so a change made through one
            // shows in the other.
            get { return new IOSettings(&NativePtr()->PPCIO); }
        }

        public KCubeMMISettings MMISettings
        {
            // Likewise a new wrapper per read, over the KCubeMMI field.
            get { return new KCubeMMISettings(&NativePtr()->KCubeMMI); }
        }

        public KCubeTriggerConfigSettingsStrainGauge TriggerConfigSettings
        {
            // Likewise a new wrapper per read, over the KCubeTriggerConfig field.
            get { return new KCubeTriggerConfigSettingsStrainGauge(&NativePtr()->KCubeTriggerConfig); }
        }

        public static ThorlabsIntegratedPrecisionPiezoSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Forwards the configuration's settings name, serial number and type id.
            return GetSettings(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Settings under the name given, holding the defaults of an integrated precision piezo.
        /// </summary>
        public static ThorlabsIntegratedPrecisionPiezoSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // Registration runs before the settings are opened, so the collection's factory for
            // this type id is in place first.
            PrivateInternal.Piezo.IntegratedPrecisionPiezoDeviceSettingsCollection.RegisterDeviceSettingsFactory(deviceTypeID);
            // The name is copied into unmanaged ANSI memory because the base constructor takes an
            // sbyte pointer.
            IntPtr name = Marshal.StringToHGlobalAnsi(deviceName);
            try
            {
                return new ThorlabsIntegratedPrecisionPiezoSettings(NativePiezo.OpenSettings(0), (sbyte*)name);
            }
            finally
            {
                // Freed even when the constructor throws; the pointer is valid only during the
                // constructor call.
                Marshal.FreeHGlobal(name);
            }
        }
    }

    public class ThorlabsIntegratedPrecisionPiezoSettingsFactory : DeviceSettingsFactory
    {
        /// <summary>
        /// Both overloads forward to the static GetSettings methods of the settings class.
        /// </summary>
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsIntegratedPrecisionPiezoSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsIntegratedPrecisionPiezoSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class IntegratedPrecisionPiezoConfiguration : PiezoConfiguration
    {
        public IntegratedPrecisionPiezoConfiguration(string serialNo)
        {
            // The configuration comes from the shared configuration manager, looked up by serial
            // number.
            Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
        }
    }
}

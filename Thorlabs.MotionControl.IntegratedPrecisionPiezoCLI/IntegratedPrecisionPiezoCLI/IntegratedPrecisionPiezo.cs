/*
 * Drives an integrated precision piezo through the native piezo layer. The channel class connects,
 * opens the piezo, and forwards reads and writes of the IO control source and trigger
 * configuration to NativePiezo, keyed by its Id, each after VerifyDevice(1) has checked the
 * device. The device class adds front panel locking and registers its creator with DeviceFactory
 * under its prefix, so the factory can build it from a serial number.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.GenericPiezoCLI.ControlParameters;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI
{
    /// <summary>
    /// The channel of an integrated precision piezo: up to 150 V, with a 20 micron position sensor.
    /// </summary>
    public class IntegratedPrecisionPiezoChannel : ThorlabsGenericPiezoCLI
    {
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // Runs after ConnectDevice, opening the piezo on the connection just made.
            OpenPiezo(1, 1500, 200);
        }

        /// <summary>
        /// Puts the channel back to its power-up state: open loop, zero output.
        /// </summary>
        public virtual void ResetParameters()
        {
            // The control mode is switched to open loop before the output is zeroed.
            SetPositionControlMode(PiezoControlModeTypes.OpenLoop);
            SetZeroOutput();
        }

        public virtual void RequestIOParams()
        {
            VerifyDevice(1);
        }

        public virtual IOParams GetIOParams()
        {
            VerifyDevice(1);
            // The native short is cast without checking, so a code outside IPPIOControlModes comes
            // back as an unnamed value.
            return new IOParams { ControlSrc = (IOSettings.IPPIOControlModes)NativePiezo.GetIOControlSource(Id) };
        }

        public virtual void SetIOParams(IOParams ioParams)
        {
            VerifyDevice(1);
            NativePiezo.SetIOControlSource(Id, (short)ioParams.ControlSrc);
        }

        public virtual KCubeTriggerConfigParamsStrainGauge GetTriggerConfigParams()
        {
            VerifyDevice(1);
            // The as cast gives null when the native call yields another parameter type, so
            // callers see null rather than an exception.
            return NativePiezo.GetTriggerConfigParams(Id) as KCubeTriggerConfigParamsStrainGauge;
        }

        public virtual void SetTriggerConfigParams(KCubeTriggerConfigParamsStrainGauge triggerConfigParams)
        {
            VerifyDevice(1);
            NativePiezo.SetTriggerConfigParams(Id, triggerConfigParams);
        }
    }

    /// <summary>
    /// An integrated precision piezo: the controller and its one channel in one.
    /// </summary>
    public class IntegratedPrecisionPiezo : IntegratedPrecisionPiezoChannel, ILockableDeviceCLI
    {
        /// <summary>
        /// The prefix that RegisterDevice gives DeviceFactory for this type.
        /// </summary>
        public const int DevicePrefix = 92;

        protected IntegratedPrecisionPiezo(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static IntegratedPrecisionPiezo CreateIntegratedPrecisionPiezo(string serialNo)
        {
            return new IntegratedPrecisionPiezo(serialNo);
        }

        /// <summary>
        /// Matches the creator signature DeviceFactory takes; the result depends only on the serial
        /// number.
        /// </summary>
        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateIntegratedPrecisionPiezo(serialNo);
        }

        /// <summary>
        /// U1 marshals the bool as one byte; this device always reports that its front panel can be
        /// locked.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanDeviceLockFrontPanel()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFrontPanelLocked()
        {
            VerifyDevice(1);
            return NativePiezo.GetFrontPanelLocked(Id);
        }

        public void RequestFrontPanelLocked()
        {
            VerifyDevice(1);
        }

        public void SetFrontPanelLock([MarshalAs(UnmanagedType.U1)] bool locked)
        {
            VerifyDevice(1);
            NativePiezo.SetFrontPanelLocked(Id, locked);
        }

        /// <summary>
        /// Registers one creator and returns that one prefix, so the caller can list what was
        /// added.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            DeviceFactory.RegisterDevice(DevicePrefix, CreateDevice);
            return new List<int> { DevicePrefix };
        }
    }
}

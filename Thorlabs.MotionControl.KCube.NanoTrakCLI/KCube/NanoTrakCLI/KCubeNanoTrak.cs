using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
using Thorlabs.MotionControl.GenericNanoTrak;

namespace Thorlabs.MotionControl.KCube.NanoTrakCLI
{
    /// <summary>
    /// The K-Cube NanoTrak: one tracking channel whose TIA ranges run from 5nA to 5mA.
    /// </summary>
    public unsafe class KCubeNanoTrak : ThorlabsGenericNanoTrakCLI, IGenericKCubeNanoTrak, ILockableDeviceCLI
    {
        public const int KCUBE_NANOTRAK_DEVICE_ID = 57;

        protected KCubeNanoTrak(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static KCubeNanoTrak CreateKCubeNanoTrak(string serialNo)
        {
            return new KCubeNanoTrak(serialNo);
        }

        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateKCubeNanoTrak(serialNo);
        }

        /// <summary>
        /// Registers the K-Cube NanoTrak type with the device factory.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            DeviceFactory.RegisterDevice(KCUBE_NANOTRAK_DEVICE_ID, CreateDevice);
            return new List<int> { KCUBE_NANOTRAK_DEVICE_ID };
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { KCUBE_NANOTRAK_DEVICE_ID };
        }

        public static List<int> UnregisterDevice()
        {
            DeviceFactory.UnregisterDevice(KCUBE_NANOTRAK_DEVICE_ID);
            return SupportedDevices();
        }

        protected override NanoTrakDeviceSettings CreateNanoTrakDeviceSettings(IntPtr ptr, sbyte* name)
        {
            return new ThorlabsNanoTrakSettings(ptr, name);
        }

        KCubeNanoTrakStatus IGenericNanoTrakBase<KCubeNanoTrakStatus>.Status
        {
            get { return new KCubeNanoTrakStatus(GetStatusBits(), GetReading(), GetCirclePosition(), GetCircleDiameter()); }
        }

        private EventHandler<NanoTrakStatusEventArgs<KCubeNanoTrakStatus>> _kCubeStatusUpdate;

        event EventHandler<NanoTrakStatusEventArgs<KCubeNanoTrakStatus>> IGenericNanoTrakBase<KCubeNanoTrakStatus>.StatusUpdate
        {
            add { _kCubeStatusUpdate += value; }
            remove { _kCubeStatusUpdate -= value; }
        }

        protected override void OnStatusUpdate()
        {
            base.OnStatusUpdate();
            _kCubeStatusUpdate?.Invoke(this, new NanoTrakStatusEventArgs<KCubeNanoTrakStatus>(((IGenericNanoTrakBase<KCubeNanoTrakStatus>)this).Status));
        }

        /// <summary>Raised with true when an XY scan starts and false when it ends.</summary>
        public event EventHandler<bool> ScanningUpdate;

        /// <summary>
        /// A range outside the K-Cube's is refused.
        /// </summary>
        void IGenericKCubeNanoTrak.SetTIARange(KTIARangeParameters.KTIARange range)
        {
            if (range < KTIARangeParameters.KTIARange.Range1 || range > KTIARangeParameters.KTIARange.Range13)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetTIARange", "range", (int)range);
            }
            SetTIARange((TIARangeParameters.TIARange)range);
        }

        KTIARangeParameters.KTIARange IGenericKCubeNanoTrak.GetTIArange()
        {
            return (KTIARangeParameters.KTIARange)GetTIArange();
        }

        KTIARangeParameters IGenericKCubeNanoTrak.GetTIArangeParams()
        {
            TIARangeParameters parameters = GetTIArangeParams();
            return new KTIARangeParameters { Mode = (TIARangeModes)parameters.Mode, ChangeToOddOrEven = (TIAOddOrEven)parameters.ChangeToOddOrEven };
        }

        KCubeNanoTrakDeviceSettings IGenericKCubeNanoTrak.NanoTrakDeviceSettings
        {
            get { return (KCubeNanoTrakDeviceSettings)NanoTrakDeviceSettings; }
        }

        public bool CanDeviceLockFrontPanel()
        {
            return true;
        }

        public bool GetFrontPanelLocked()
        {
            NativeNanoTrak.Values values = Values(1);
            lock (values)
            {
                return values.FrontPanelLocked;
            }
        }

        public void RequestFrontPanelLocked()
        {
            VerifyDevice(1);
        }

        public void SetFrontPanelLock(bool locked)
        {
            NativeNanoTrak.Values values = Values(1);
            lock (values)
            {
                values.FrontPanelLocked = locked;
            }
        }

        private readonly Dictionary<int, XYScanLine> _xyScan = new Dictionary<int, XYScanLine>();

        /// <summary>
        /// Scans the 96 x 96 grid: each line holds the relative reading at each point (0 to 255 of
        /// the selected range). The stand-in's signal does not depend on position, so the scan
        /// completes at once.
        /// </summary>
        public void RequestXYScan()
        {
            ScanningUpdate?.Invoke(this, true);
            TIAReading reading = GetReading();
            byte value = (byte)Math.Round(255 * Math.Min(1.0, Math.Max(0.0, reading.RelativeReading)));
            lock (_xyScan)
            {
                _xyScan.Clear();
                for (int lineNo = 0; lineNo < 96; lineNo++)
                {
                    var data = new byte[96];
                    for (int i = 0; i < data.Length; i++)
                    {
                        data[i] = value;
                    }
                    _xyScan[lineNo] = new XYScanLine { ScanData = data, TIARange = (KTIARangeParameters.KTIARange)reading.SelectedRange };
                }
            }
            ScanningUpdate?.Invoke(this, false);
        }

        public void StopXYScan()
        {
            VerifyDevice(1);
        }

        public bool IsXYScanning()
        {
            return false;
        }

        public bool IsXYScanAvailable()
        {
            lock (_xyScan)
            {
                return _xyScan.Count == 96;
            }
        }

        public bool IsXYScanLineAvailable(int lineNo)
        {
            lock (_xyScan)
            {
                return _xyScan.ContainsKey(lineNo);
            }
        }

        public XYScanLine GetXYScanLine(int lineNo)
        {
            lock (_xyScan)
            {
                return _xyScan[lineNo];
            }
        }
    }

    /// <summary>
    /// One line of an XY scan: a reading byte for each point, and the TIA range it was taken in.
    /// </summary>
    public class XYScanLine
    {
        public byte[] ScanData { get; set; }

        public KTIARangeParameters.KTIARange TIARange { get; set; }
    }
}

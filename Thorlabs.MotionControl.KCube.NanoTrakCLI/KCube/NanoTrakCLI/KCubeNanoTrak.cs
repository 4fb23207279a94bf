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

        /// <summary>The full scale of each K-Cube TIA range, in amps, from Range1 up.</summary>
        private static readonly double[] _kRangeFullScale = { 5e-9, 16.6e-9, 50e-9, 166e-9, 500e-9, 1.66e-6, 5e-6, 16.6e-6, 50e-6, 166e-6, 500e-6, 1.66e-3, 5e-3 };

        /// <summary>
        /// The signal in amps and as a percentage of the full scale of the K-Cube TIA range it is read in.
        /// </summary>
        public override TIAReading GetReading()
        {
            TIAReading reading = base.GetReading();
            reading.RelativeReading = reading.AbsoluteReading * 100.0 / _kRangeFullScale[(int)reading.SelectedRange - (int)KTIARangeParameters.KTIARange.Range1];
            return reading;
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
            if (_xyScanReported && !IsXYScanning())
            {
                ReportXYScanEnded();
            }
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

        /// <summary>Set while a scan this device started has not been reported as ended.</summary>
        private bool _xyScanReported;

        /// <summary>
        /// Starts the device's scan of the 96 x 96 grid over the whole travel; its lines come in
        /// from 95 down to 0 while it runs, each holding the reading at its 96 points (0 to 255 of
        /// the range it is taken in).
        /// </summary>
        public void RequestXYScan()
        {
            Values(1).RequestXYScan();
            _xyScanReported = true;
            ScanningUpdate?.Invoke(this, true);
        }

        public void StopXYScan()
        {
            Values(1).StopXYScan();
            ReportXYScanEnded();
        }

        public bool IsXYScanning()
        {
            return Values(1).IsXYScanning;
        }

        /// <summary>
        /// Raises ScanningUpdate with false once for a scan that has ended; the status poll calls
        /// it, so a scan that ends by itself is reported too.
        /// </summary>
        private void ReportXYScanEnded()
        {
            lock (Values(1))
            {
                if (!_xyScanReported)
                {
                    return;
                }
                _xyScanReported = false;
            }
            ScanningUpdate?.Invoke(this, false);
        }

        /// <summary>A whole scan is in once its last line, line 0, is.</summary>
        public bool IsXYScanAvailable()
        {
            return IsXYScanLineAvailable(0);
        }

        public bool IsXYScanLineAvailable(int lineNo)
        {
            return Values(1).XYScanLine(lineNo) != null;
        }

        public XYScanLine GetXYScanLine(int lineNo)
        {
            NativeNanoTrak.Values values = Values(1);
            lock (values)
            {
                return new XYScanLine { ScanData = values.XYScanLine(lineNo), TIARange = (KTIARangeParameters.KTIARange)values.XYScanRange };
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

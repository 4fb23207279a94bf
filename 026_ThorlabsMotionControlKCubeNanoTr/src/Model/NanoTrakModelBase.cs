/*
 * Wraps a KCube NanoTrak device handle in a model that the generic NanoTrak UI base class can
 * drive, and exposes the device's XY scan operations through IXYScanner. The constructor stores
 * the handle and passes KTIARange.Range1 to the base constructor. FetchDeviceInfo must run before
 * DeviceInfo holds a value; it reads the controller info and passes it to the serial-number check.
 * Every IXYScanner member forwards straight to the device except GetTIARange, which is answered by
 * the inherited base method.
 */
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;

namespace Thorlabs.MotionControl.KCube.NanoTrakUI.Model
{
    using KCubeNanoTrakModelBase = GenericNanoTrakUI.Model.KCubeNanoTrakModel;

    public class KCubeNanoTrakModel : KCubeNanoTrakModelBase, IXYScanner
    {
        /// <summary>
        /// The one device handle returned by NanoTrak, Device and Controller alike; it is set only
        /// in the constructor.
        /// </summary>
        private readonly NanoTrakCLI.KCubeNanoTrak _nanoTrak;

        public KCubeNanoTrakModel(NanoTrakCLI.KCubeNanoTrak nanoTrak)
        : base (GenericNanoTrakCLI.ControlParameters.KTIARangeParameters.KTIARange.Range1)
        {
            _nanoTrak = nanoTrak;
        }

        public NanoTrakCLI.KCubeNanoTrak NanoTrak
        {
            get { return _nanoTrak; }
        }

        public override GenericNanoTrakCLI.IGenericNanoTrakBase<GenericNanoTrakCLI.KCube.KCubeNanoTrakStatus> Device
        {
            get { return _nanoTrak; }
        }

        public override IGenericCoreDeviceCLI Controller
        {
            get { return _nanoTrak; }
        }

        public override void FetchDeviceInfo()
        {
            // The 'as' cast yields null when the returned info is not a SingleDeviceInfo, and that
            // null would then be stored and handed to the serial-number check.
            DeviceInfo = GetDeviceInfo(GenericDeviceModel.DeviceInfoType.ControllerInfo) as SingleDeviceInfo;
            VerifyDeviceInfoSerialNo(DeviceInfo);
        }
        
        /// <summary>Gets the device information.</summary>
        public SingleDeviceInfo DeviceInfo { get; private set; }

        /// <summary>contributes to interface IXYScanner</summary>
        public void RequestXYScan()
        {
            NanoTrak.RequestXYScan();
        }

        /// <summary>contributes to interface IXYScanner</summary>
        public void StopXYScan()
        {
            NanoTrak.StopXYScan();
        }

        /// <summary>contributes to interface IXYScanner</summary>
        public bool IsXYScanning
        {
            get { return NanoTrak.IsXYScanning(); }
        }

        /// <summary>contributes to interface IXYScanner</summary>
        public bool IsXYScanLineAvailable(int lineNo)
        {
            return NanoTrak.IsXYScanLineAvailable(lineNo);
        }

        /// <summary>contributes to interface IXYScanner</summary>
        public bool IsXYScanAvailable
        {
            get { return NanoTrak.IsXYScanAvailable(); }
        }

        /// <summary>contributes to interface IXYScanner</summary>
        public NanoTrakCLI.XYScanLine GetXYScanLine(int lineNo)
        {
            return NanoTrak.GetXYScanLine(lineNo);
        }

        /// <summary>contributes to interface IXYScanner</summary>
        GenericNanoTrakCLI.ControlParameters.KTIARangeParameters.KTIARange IXYScanner.GetTIARange()
        {
            return GetTIARange();
        }
    }

    /// <summary>
    /// Scan access that ISettingsFactory.ShowSettings receives in place of the concrete model.
    /// </summary>
    public interface IXYScanner
    {
        GenericNanoTrakCLI.ControlParameters.KTIARangeParameters.KTIARange GetTIARange();
        void RequestXYScan();
        void StopXYScan();
        bool IsXYScanning { get; }
        bool IsXYScanLineAvailable(int lineNo);
        bool IsXYScanAvailable { get; }
        NanoTrakCLI.XYScanLine GetXYScanLine(int lineNo);
    }
}

using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;

namespace Thorlabs.MotionControl.KCube.NanoTrakCLI
{
    /// <summary>
    /// The K-Cube NanoTrak: one tracking channel whose TIA ranges run from 5nA to 5mA.
    /// </summary>
    public unsafe class KCubeNanoTrak : ThorlabsGenericNanoTrakCLI, IGenericKCubeNanoTrak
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

        protected override NanoTrakDeviceSettings CreateNanoTrakDeviceSettings(IntPtr ptr, sbyte* name)
        {
            return new ThorlabsNanoTrakSettings(ptr, name);
        }

        KCubeNanoTrakStatus IGenericNanoTrakBase<KCubeNanoTrakStatus>.Status
        {
            get { return new KCubeNanoTrakStatus(GetStatusBits(), GetReading(), GetCirclePosition(), GetCircleDiameter()); }
        }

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
    }
}

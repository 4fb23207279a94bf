using System;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    /// <summary>
    /// Interface for controlling NanoTrak
    /// </summary>
    public interface IGenericNanoTrak : IGenericDeviceCLI, IGenericCoreDeviceCLI
    {
        event DeviceErrorUpdateDelegate DeviceErrorUpdate;
        event NanoTrakStatusUpdateDelegate StatusUpdate;

        NanoTrakStatus Status { get; }

        /// <summary>
        /// Request methods ask the device for a value; the matching Get methods return what the
        /// device last reported.
        /// </summary>
        void RequestSignalState();
        NanoTrakStatus.SignalState GetSignalState();

        void RequestMode();
        NanoTrakStatus.OperatingModes GetMode();
        /// <summary>
        /// The action layer calls this only after the parameter check, which limits modes to
        /// Tracking through CircleMove.
        /// </summary>
        void SetMode(NanoTrakStatus.OperatingModes mode);

        void RequestTrackingThresholdSignal();
        double GetTrackingThresholdSignal();
        void SetTrackingThresholdSignal(double threshold);

        void RequestCircleHomePosition();
        HVPosition GetCircleHomePosition();
        void SetCircleHomePosition(HVPosition pos);
        void HomeCircle();

        void RequestCirclePosition();
        HVPosition GetCirclePosition();

        void RequestCircleParams();
        CircleParameters GetCircleParams();
        void SetCircleParams(CircleParameters @params);

        /// <summary>
        /// Unlike other circle values, the diameter has no separate Request call.
        /// </summary>
        double GetCircleDiameter();
        void SetCircleDiameter(double diameter);

        void RequestCircleDiameterLUT();
        CircleDiameterLUT GetCircleDiameterLUT(); 
        void SetCircleDiameterLUT(CircleDiameterLUT LUT);

        void RequestPhaseCompensationParams();
        HVCompensationParams GetPhaseCompensationParams();
        void SetPhaseCompensationParams(HVCompensationParams @params);

        void RequestTIArangeParams();
        TIARangeParameters GetTIArangeParams();
        void SetTIArangeParams(TIARangeParameters @params);

        TIARangeParameters.TIARangeModes GetTIArangeMode();
        /// <summary>
        /// oddOrEven is nullable, so a mode can be set without giving the odd or even choice.
        /// </summary>
        void SetTIARangeMode(TIARangeParameters.TIARangeModes mode, TIARangeParameters.OddOrEven? oddOrEven);
        TIARangeParameters.TIARange GetTIArange();
        void SetTIARange(TIARangeParameters.TIARange range);
        
        void RequestGain();
        short GetGain(); 
        void SetGain(short gain);

        LowPassFilters GetTIALPFilterParams(); 
        void RequestTIALPFilterParams(); 
        void SetTIALPFilterParams(LowPassFilters @params);

        void RequestFeedbackSource();
        IOSettingsSettings.FeedbackSources GetFeedbackSource();
        void SetFeedbackSource(IOSettingsSettings.FeedbackSources input);

        void RequestReading();
        TIAReading GetReading(); 
 
        /// <summary>
        /// LED state is a plain int, read by GetLEDsetting and written by SetLEDs.
        /// </summary>
        int GetLEDsetting();
        void SetLEDs(int setting);
        void RequestLEDsetting();
        /// <summary>
        /// Requests and returns the status bits of the device. Applications should request this bitfield and check for changes, as there is an event fired at every poll
        /// For this reason we do not include the hardware update event here
        /// </summary>
        /// <returns>The combined status bits of the device</returns>
        UInt32 GetStatusBits();

        void RequestSettings();
        NanoTrakConfiguration DeviceConfiguration { get; }

        /// <summary>
        /// Looks up configuration by serial number, separate from the DeviceConfiguration property.
        /// </summary>
        NanoTrakConfiguration GetNanoTrakConfiguration(String serialNo);

        /// <summary>
        /// Returns a copy of the ThorlabsGenericNanoTrakCLI settings object containing the hardware settings (Read Only). To change the settings use appropriate methods in this class;
        /// e.g. SetCircleParams(CircleParameters).
        /// </summary>
        NanoTrakDeviceSettings NanoTrakDeviceSettings
        {
            get;
        }
        /// <summary>
        /// The getter's bool is marshalled as a single byte (U1).
        /// </summary>
        bool IsNanoTrakSettingsValid { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get; }
    }
}

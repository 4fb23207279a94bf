namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Enumeration list of Device Settings SectionID's
    /// </summary>
    public enum DeviceSettingsSectionIDs
    {
        #region Section IDs

        /// <summary>
        /// The physical settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PhysicalSettings")]
        PhysicalSettings = 0,

        /// <summary>
        /// The non device settings
        /// </summary>
        [Tools.Common.StringValueAttribute("NonDeviceSettings")]
        NonDeviceSettings = 10,

        /// <summary>
        /// The home settings
        /// </summary>
        [Tools.Common.StringValueAttribute("HomeSettings")]
        HomeSettings = 11,

        /// <summary>
        /// The jog settings
        /// </summary>
        [Tools.Common.StringValueAttribute("JogSettings")]
        JogSettings = 12,

        /// <summary>
        /// The control settings
        /// </summary>
        [Tools.Common.StringValueAttribute("ControlSettings")]
        ControlSettings = 13,

        /// <summary>
        /// The limit settings
        /// </summary>
        [Tools.Common.StringValueAttribute("LimitSettings")]
        LimitSettings = 14,

        /// <summary>
        /// The misc settings
        /// </summary>
        [Tools.Common.StringValueAttribute("MiscSettings")]
        MiscSettings = 15,

        /// <summary>
        /// The calibration data
        /// </summary>
        [Tools.Common.StringValueAttribute("CalibrationData")]
        CalibrationData = 16,

        /// <summary>
        /// The encoder settings
        /// </summary>
        [Tools.Common.StringValueAttribute("EncoderSettings")]
        EncoderSettings = 17,

        /// <summary>
        /// The PID encoder settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PIDEncoderSettings")]
        PIDEncoderSettings = 18,

        /// <summary>
        /// The general motor settings
        /// </summary>
        [Tools.Common.StringValueAttribute("GeneralMotorSettings")]
        GeneralMotorSettings = 30,

        /// <summary>
        /// The hardware triggering settings
        /// </summary>
        [Tools.Common.StringValueAttribute("HardwareTriggeringSettings")]
        HardwareTriggeringSettings = 31,

        /// <summary>
        /// The DC servo settings
        /// </summary>
        [Tools.Common.StringValueAttribute("DCServoSettings")]
        DCServoSettings = 40,

        /// <summary>
        /// The potentiometer settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PotentiometerSettings")]
        PotentiometerSettings = 41,

        /// <summary>
        /// The button settings
        /// </summary>
        [Tools.Common.StringValueAttribute("ButtonSettings")]
        ButtonSettings = 42,

        /// <summary>
        /// The stepper hardware triggering settings
        /// </summary>
        [Tools.Common.StringValueAttribute("StepperHardwareTriggeringSettings")]
        StepperHardwareTriggeringSettings = 50,

        /// <summary>
        /// The velocity profile settings
        /// </summary>
        [Tools.Common.StringValueAttribute("VelocityProfileSettings")]
        VelocityProfileSettings = 60,

        /// <summary>
        /// The joystick settings
        /// </summary>
        [Tools.Common.StringValueAttribute("JoystickSettings")]
        JoystickSettings = 61,

        /// <summary>
        /// The drive array settings
        /// </summary>
        [Tools.Common.StringValueAttribute("DriveArraySettings")]
        DriveArraySettings = 62,
        
        /// <summary>
        /// The brushless position loop settings
        /// </summary>
        [Tools.Common.StringValueAttribute("BrushlessPositionLoopSettings")]
        BrushlessPositionLoopSettings = 63,
        
        /// <summary>
        /// The brushless track settle settings
        /// </summary>
        [Tools.Common.StringValueAttribute("BrushlessTrackSettleSettings")]
        BrushlessTrackSettleSettings = 64,
        
        /// <summary>
        /// The brushless current loop settings
        /// </summary>
        [Tools.Common.StringValueAttribute("BrushlessCurrentLoopSettings")]
        BrushlessCurrentLoopSettings = 65,
        
        /// <summary>
        /// The brushless settled loop settings
        /// </summary>
        [Tools.Common.StringValueAttribute("BrushlessSettledLoopSettings")]
        BrushlessSettledLoopSettings = 66,

        /// <summary>
        /// The brushless electric output settings
        /// </summary>
        [Tools.Common.StringValueAttribute("BrushlessElectricOutputSettings")]
        BrushlessElectricOutputSettings = 67,
        
        /// <summary>
        /// The k-cube MMI settings
        /// </summary>
        [Tools.Common.StringValueAttribute("KCubeMMI")]
        KCubeMMI = 70,
        
        /// <summary>
        /// The k-cube trigger configuration
        /// </summary>
        [Tools.Common.StringValueAttribute("KCubeTriggerConfig")]
        KCubeTriggerConfig = 71,

        /// <summary>
        /// The k-cube trigger parameters
        /// </summary>
        [Tools.Common.StringValueAttribute("KCubeTriggerParams")]
        KCubeTriggerParams = 72,

        /// <summary>
        /// The k-cube lock states
        /// </summary>
        [Tools.Common.StringValueAttribute("KCubeLockState")]
        KCubeLockState = 73,

        /// <summary>
        /// The k-cube voice coil scan
        /// </summary>
        [Tools.Common.StringValueAttribute("VoiceCoilScan")]
        VoiceCoilScan = 75,

        /// <summary>
        /// The piezo control settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoControlSettings")]
        PiezoControlSettings = 80,

        /// <summary>
        /// The piezo control mode settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoControlModeSettings")]
        PiezoControlModeSettings = 81,

        /// <summary>
        /// The piezo display settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoDisplaySettings")]
        PiezoDisplaySettings = 82,

        /// <summary>
        /// The piezo feedback settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoFeedbackSettings")]
        PiezoFeedbackSettings = 83,

        /// <summary>
        /// The piezo hub input settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoHubInputSettings")]
        PiezoHubInputSettings = 84,

        /// <summary>
        /// The piezo input source settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoInputSourceSettings")]
        PiezoInputSourceSettings = 85,

        /// <summary>
        /// The piezo output voltage settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoOutputVoltageSettings")]
        PiezoOutputVoltageSettings = 86,

        /// <summary>
        /// The piezo travel range settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoTravelRangeSettings")]
        PiezoTravelRangeSettings = 87,

        /// <summary>
        /// The strain gauge display mode setting
        /// </summary>
        [Tools.Common.StringValueAttribute("StrainGaugeDisplayModeSetting")]
        StrainGaugeDisplayModeSetting = 90,
        
        /// <summary>
        /// The strain gauge analog output settings
        /// </summary>
        [Tools.Common.StringValueAttribute("StrainGaugeAnalogOutputSettings")]
        StrainGaugeAnalogOutputSettings = 91,
        
        /// <summary>
        /// The strain gauge force calibration settings
        /// </summary>
        [Tools.Common.StringValueAttribute("StrainGaugeForceCalibrationSettings")]
        StrainGaugeForceCalibrationSettings = 92,
        
        /// <summary>
        /// The laser control settings
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserControlSettings")]
        LaserControlSettings = 100,
        
        /// <summary>
        /// The laser display settings
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserDisplaySettings")]
        LaserDisplaySettings = 101,

        /// <summary>
        /// The laser display mode setting
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserDisplayModeSetting")]
        LaserDisplayModeSetting = 102,
        
        /// <summary>
        /// The laser input source settings
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserInputSourceSettings")]
        LaserInputSourceSettings = 103,

        /// <summary>
        /// The laser power factor settings
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserPowerFactorSettings")]
        LaserPowerFactorSettings = 104,

        /// <summary>
        /// The laser polarity settings
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserPolaritySettings")]
        LaserPolaritySettings = 105,

        /// <summary>
        /// The laser set point value
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserSetPointValue")]
        LaserSetPointValue = 106,

        /// <summary>
        /// The laser control mode value
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserControlModeValue")]
        LaserControlModeValue = 107,

        /// <summary>
        /// The laser on off state
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserOnOffState")]
        LaserOnOffState = 108,

        /// <summary>
        /// The laser MMI settings
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserMMISettings")]
        LaserMMISettings = 109,

        /// <summary>
        /// The laser op mode settings
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserOPModeSettings")]
        LaserOPModeSettings = 110,

        /// <summary>
        /// The laser trig io settings
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserTrigIOSettings")]
        LaserTrigIOSettings = 111,

        /// <summary>
        /// The laser max limits
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserMaxLimits")]
        LaserMaxLimits = 112,
        
        /// <summary>
        /// The laser ramp up settings
        /// </summary>
        [Tools.Common.StringValueAttribute("LaserRampup")]
        LaserRampUpSettings = 113,

        /// <summary>
        /// The TEC display settings
        /// </summary>
        [Tools.Common.StringValueAttribute("TECDisplaySettings")]
        TECDisplaySettings = 120,

        /// <summary>
        /// The TEC display mode setting
        /// </summary>
        [Tools.Common.StringValueAttribute("TECDisplayModeSetting")]
        TECDisplayModeSetting = 121,

        /// <summary>
        /// The TEC sensor setting
        /// </summary>
        [Tools.Common.StringValueAttribute("TECSensorSetting")]
        TECSensorSetting = 122,

        /// <summary>
        /// The TEC current limit setting
        /// </summary>
        [Tools.Common.StringValueAttribute("TECCurrentLimitSetting")]
        TECCurrentLimitSetting = 123,

        /// <summary>
        /// The TEC temp & current feedback loop settings
        /// </summary>
        [Tools.Common.StringValueAttribute("TECFeedbackLoopSettings")]
        TECFeedbackLoopSettings = 124,

        /// <summary>
        /// The TEC control mode settings
        /// </summary>
        [Tools.Common.StringValueAttribute("TECControlSettings")]
        TECControlSettings = 125,

        /// <summary>
        /// The quad cell GUI settings
        /// </summary>
        [Tools.Common.StringValueAttribute("QuadGUISettings")]
        QuadGUISettings = 130,

        /// <summary>
        /// The quad cell display settings
        /// </summary>
        [Tools.Common.StringValueAttribute("QuadDisplaySettings")]
        QuadDisplaySettings = 131,

        /// <summary>
        /// The quad cell feedback loop settings
        /// </summary>
        [Tools.Common.StringValueAttribute("QuadFeedbackLoopSettings")]
        QuadFeedbackLoopSettings = 132,

        /// <summary>
        /// The quad cell position demanding settings
        /// </summary>
        [Tools.Common.StringValueAttribute("QuadPositionDemandingSettings")]
        QuadPositionDemandingSettings = 133,

        /// <summary>
        /// The quad cell trigger config settings
        /// </summary>
        [Tools.Common.StringValueAttribute("QuadTriggerConfigSettings")]
        QuadTriggerConfigSettings = 134,

        /// <summary>
        /// The quad cell digital IO settings
        /// </summary>
        [Tools.Common.StringValueAttribute("QuadDigitalIOSettings")]
        QuadDigitalIOSettings = 135,

        /// <summary>
        /// The quad cell auto open close loop settings
        /// </summary>
        [Tools.Common.StringValueAttribute("QuadAutoOpenCloseLoopSettings")]
        QuadAutoOpenCloseLoopSettings = 136,

        /// <summary>
        /// The nano trak display settings
        /// </summary>
        [Tools.Common.StringValueAttribute("NanoTrakDisplaySettings")]
        NanoTrakDisplaySettings = 140,

        /// <summary>
        /// The nano trak GUI settings
        /// </summary>
        [Tools.Common.StringValueAttribute("NanoTrakGUISettings")]
        NanoTrakGUISettings = 141,

        /// <summary>
        /// The nano trak input signal amplifier settings
        /// </summary>
        [Tools.Common.StringValueAttribute("NanoTrakInputSignalAmplifierSettings")]
        NanoTrakInputSignalAmplifierSettings = 142,

        /// <summary>
        /// The nano trak tracking settings
        /// </summary>
        [Tools.Common.StringValueAttribute("NanoTrakTrackingSettings")]
        NanoTrakTrackingSettings = 143,

        /// <summary>
        /// The nano trak IO settings
        /// </summary>
        [Tools.Common.StringValueAttribute("NanoTrakIOSettings")]
        NanoTrakIOSettings = 144,

        /// <summary>
        /// The nano trak control mode settings
        /// </summary>
        [Tools.Common.StringValueAttribute("NanoTrakControlModeSettings")]
        NanoTrakControlModeSettings = 145,

        /// <summary>
        /// The nano trak HV amplifier settings
        /// </summary>
        [Tools.Common.StringValueAttribute("NanoTrakHVAmplifierSettings")]
        NanoTrakHVAmplifierSettings = 146,

        /// <summary>
        /// The nano trak mode state
        /// </summary>
        [Tools.Common.StringValueAttribute("NanoTrakModeState")]
        NanoTrakModeState = 147,


        /// <summary>
        /// The solenoid display settings
        /// </summary>
        [Tools.Common.StringValueAttribute("SolenoidDisplaySettings")]
        SolenoidDisplaySettings = 150,

        /// <summary>
        /// The solenoid cycle settings
        /// </summary>
        [Tools.Common.StringValueAttribute("SolenoidCycleSettings")]
        SolenoidCycleSettings = 151,

        /// <summary>
        /// Numbers in this enum are stable identifiers, and each StringValue name is the key the
        /// section is stored under. Renumbering or renaming an existing entry breaks lookups of
        /// settings already saved under the old value; add new sections with unused numbers
        /// instead. The numbers are grouped in blocks of ten per device family, with gaps left for
        /// growth.
        /// </summary>
        [Tools.Common.StringValueAttribute("SolenoidInterlockSetting")]
        SolenoidInterlockSetting = 152,

        /// <summary>
        /// The inertialmotor display settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorDisplaySettings")]
        InertialMotorDisplaySettings = 160,

        /// <summary>
        /// The inertialmotor drive OP settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorDriveOPSettings")]
        InertialMotorDriveOPSettings = 161,

        /// <summary>
        /// The inertialmotor pot source settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorPotSettings")]
        InertialMotorPotSettings = 162,

        /// <summary>
        /// The inertialmotor jog settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorJogSettings")]
        InertialMotorJogSettings = 163,

        /// <summary>
        /// The inertialmotor button settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorButtonSettings")]
        InertialMotorButtonSettings = 164,

        /// <summary>
        /// The inertialmotor limit switch settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorLimitSwitchSettings")]
        InertialMotorLimitSwitchSettings = 165,
        
        /// <summary>
        /// The inertialmotor home settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorHomeSettings")]
        InertialMotorHomeSettings = 166,

        /// <summary>
        /// The inertialmotor MMI settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorMMISettings")]
        InertialMotorMMISettings = 167,

        /// <summary>
        /// The inertialmotor trigger config settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorTriggerConfigSettings")]
        InertialMotorTriggerConfigSettings = 168,

        /// <summary>
        /// The inertial motor trigger params settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorTriggerParamsSettings")]
        InertialMotorTriggerParamsSettings = 169,

        /// <summary>
        /// The inertial motor FB signal settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorFBSigSettings")]
        InertialMotorFBSigSettings = 170,

        /// <summary>
        /// The inertial motor stage settings
        /// </summary>
        [Tools.Common.StringValueAttribute("InertialMotorStageSettings")]
        InertialMotorStageSettings = 171,

        /// <summary>
        /// The rotation settings
        /// </summary>
        [Tools.Common.StringValueAttribute("RotationSettings")]
        RotationSettings = 180,
                
        /// <summary>
        /// The stepper velocity profile
        /// </summary>
        [Tools.Common.StringValueAttribute("StepperVelocityProfileSetting")]
        StepperVelocityProfileSetting = 181,

        /// <summary>
        /// The filter flipper settings
        /// </summary>
        [Tools.Common.StringValueAttribute("FilterFlipperSettings")]
        FilterFlipperSettings = 182,

        /// <summary>
        /// The piezo IO settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoIOSettings")]
        PiezoIOSettings = 183,

        /// <summary>
        /// The piezo notch settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoNotchSettings")]
        PiezoNotchSettings = 184,

        /// <summary>
        /// The piezo PID const settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoPIDConstSettings")]
        PiezoPIDConstSettings = 185,

        /// <summary>
        /// The digital io settings
        /// </summary>
        [Tools.Common.StringValueAttribute("DigitalIOSettings")]
        DigitalIOSettings = 186,

        /// <summary>
        /// The TDI params
        /// </summary>
        [Tools.Common.StringValueAttribute("TDIParams")]
        TDIParams = 187,

        /// <summary>
        /// The polarizer paddle settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PolarizerPaddleSettings")]
        PolarizerPaddleSettings = 190,

        /// <summary>
        /// The polarizer settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PolarizerSettings")]
        PolarizerSettings = 191,

        /// <summary>
        /// The liquid crystal presets
        /// </summary>
        [Tools.Common.StringValueAttribute("LiquidCrystalPresets")]
        LiquidCrystalPresets = 200,
        /// <summary>
        /// The liquid crystal switching mode
        /// </summary>
        [Tools.Common.StringValueAttribute("LiquidCrystalSwitchingMode")]
        LiquidCrystalSwitchingMode = 201,
        /// <summary>
        /// The liquid crystal operating mode
        /// </summary>
        [Tools.Common.StringValueAttribute("LiquidCrystalOperatingMode")]
        LiquidCrystalOperatingMode = 202,
        /// <summary>
        /// The liquid crystal trigger input
        /// </summary>
        [Tools.Common.StringValueAttribute("LiquidCrystalTriggerInput")]
        LiquidCrystalTriggerInput = 203,
        /// <summary>
        /// The liquid crystal analog input
        /// </summary>
        [Tools.Common.StringValueAttribute("LiquidCrystalAnalogInput")]
        LiquidCrystalAnalogInput = 204,

        /// <summary>
        /// The piezo pid constants settings array
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoPIDConstantsSettingsArray")]
        PiezoPIDConstantsSettingsArray = 205,
        /// <summary>
        /// The pid criteria settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PIDCriteriaSettings")]
        PIDCriteriaSettings = 206,
        /// <summary>
        /// The pid criteria settings array
        /// </summary>
        [Tools.Common.StringValueAttribute("PIDCriteriaSettingsArray")]
        PIDCriteriaSettingsArray = 207,
        /// <summary>
        /// The liquid crystal LCD
        /// </summary>
        [Tools.Common.StringValueAttribute("LCD")]
        LCD = 210,
        /// <summary>
        /// The liquid crystal LCD move
        /// </summary>
        [Tools.Common.StringValueAttribute("LCDMoveSettings")]
        LCDMoveSettings = 211,
        /// <summary>
        /// The brushless position loop settings array
        /// </summary>
        [Tools.Common.StringValueAttribute("BrushlessPositionLoopSettingsArray")]
        BrushlessPositionLoopSettingsArray = 212,

        /// <summary>
        /// The brushless current loop settings array
        /// </summary>
        [Tools.Common.StringValueAttribute("BrushlessCurrentLoopSettingsArray")]
        BrushlessCurrentLoopSettingsArray = 213,

        /// <summary>
        /// The trigger io configuration
        /// </summary>
        [Tools.Common.StringValueAttribute("TriggerIOConfig")]
        TriggerIOConfig = 220,

        /// <summary>
        /// The io port configuration settings item
        /// </summary>
        [Tools.Common.StringValueAttribute("IOPortConfig")]
        IOPortConfigSettingsItem = 230,

        /// <summary>
        /// The io port configuration settings array
        /// </summary>
        [Tools.Common.StringValueAttribute("IOPortConfigArray")]
        IOPortConfigSettingsArray = 231,

        /// <summary>
        /// The aux io port configuration
        /// </summary>
        [Tools.Common.StringValueAttribute("AuxIOPortConfig")]
        AuxIOPortConfigSettingsItem = 234,

        /// <summary>
        /// The aux io port configuration array
        /// </summary>
        [Tools.Common.StringValueAttribute("AuxIOPortConfigArray")]
        AuxIOPortConfigSettingsArray = 235,

        /// <summary>
        /// The analog monitor configuration
        /// </summary>
        [Tools.Common.StringValueAttribute("AnalogMonitorConfig")]
        AnalogMonitorConfigSettingsItem = 236,

        /// <summary>
        /// The analog monitor configuration array
        /// </summary>
        [Tools.Common.StringValueAttribute("AnalogMonitorConfigArray")]
        AnalogMonitorConfigSettingsArray = 237,

        /// <summary>
        /// The position readout encoder display settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PositionReadoutEncoderDisplaySettings")]
        PositionReadoutEncoderDisplaySettings = 240,

        /// <summary>
        /// The position readout encoder zeroed
        /// </summary>
        [Tools.Common.StringValueAttribute("PositionReadoutEncoderZeroed")]
        PositionReadoutEncoderZeroed = 241,

        /// <summary>
        /// The PDXC2 Open Loop Move Settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PDXC2OpenLoopMoveSettings")]
        PDXC2OpenLoopMoveSettings = 250,

        /// <summary>
        /// The PDXC2 Closed Loop Settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PDXC2ClosedLoopSettings")]
        PDXC2ClosedLoopSettings = 251,

        /// <summary>
        /// The Amp Out Settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoAmpOutSettings")]
        PiezoAmpOutSettings = 253,

        /// <summary>
        /// The PDXC2 Trigger Settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PDXC2TriggerSettings")]
        PDXC2TriggerSettings = 254,

        /// <summary>
        /// The PDXC2 Jog Parameter Settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PDXC2JogParamsSettings")]
        PDXC2JogParamsSettings = 256,

        /// <summary>
        /// The Strain Gauge Trigger Config
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoStrainGaugeTriggerConfig")]
        PiezoStrainGaugeTriggerConfig = 260,

        /// <summary>
        /// The Strain Gauge MMI Settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoStrainGaugeMMI")]
        PiezoStrainGaugeMMI = 261,

        /// <summary>
        /// The Strain Gauge IO Settings
        /// </summary>
        [Tools.Common.StringValueAttribute("PiezoStrainGaugeIOSettings")]
        PiezoStrainGaugeIOSettings = 262,

        /// <summary>
        /// The Scan Move Params Settings
        /// </summary>
        [Tools.Common.StringValueAttribute("ScanMoveParamsSettings")]
        ScanMoveParamsSettings = 266,

        /// <summary>
        /// The Analog IO Config Settings
        /// </summary>
        [Tools.Common.StringValueAttribute("AnalogIOConfigParamsSettings")]
        AnalogIOConfigSettingsItem = 267,

        [Tools.Common.StringValueAttribute("PositionAlignerGUISettings")]
        Section_PositionAlignerGUI = 270,

        [Tools.Common.StringValueAttribute("PositionAlignerPosDemandSettings")]
        Section_PosDemand = 271,

        [Tools.Common.StringValueAttribute("PositionAlignerFeedbackLoopSettings")]
        Section_FeedbackLoop = 272,

        [Tools.Common.StringValueAttribute("PositionAlignerHomeSettings")]
        Section_Home = 273,

        #endregion
    }

    /// <summary>
    /// Builds a managed DeviceException from a native CDeviceException pointer. Callers need an
    /// unsafe context, and the pointer must stay valid for the whole call.
    /// </summary>
    public unsafe delegate DeviceException GetDeviceExceptionDelegate(DeviceSupport.CDeviceException* exception);

}

/*
 * Builds the parameter objects a simulated generic motor reports, from one of three sources.
 * Overloads taking XmlDeviceSettings and a DeviceUnitConverter convert stored real-unit settings
 * into device units. Overloads extending a Dictionary<string, string> of stage parameters look up
 * named entries through GetValue, each call passing a typed default. The parameterless methods
 * return fixed values. Every method builds a fresh object and no state is shared beyond the
 * constant key strings, so calls may come in any order. Several dictionary overloads read the same
 * InitVelocity and InitAcceleration entries, so changing one entry moves the home, velocity, jog,
 * joystick and MMI settings together.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Holds only constant keys and static methods, so it keeps no state between calls.
    /// </summary>
    public static class DeviceSettingsExt
    {
        /// <summary>
        /// Keys looked up in the stage parameter dictionary. Each text must match the stored key
        /// exactly, spaces included, or the default given in that GetValue call applies instead.
        /// </summary>
        private const string InitVelocity = "InitVelocity";
        private const string InitAcceleration = "InitAcceleration";
        private const string PositionLoopProportionalGain = "Position loop Kp";
        private const string PositionLoopDerivativeGain = "Position loop Kd";
        private const string PositionLoopIntegralGain = "Position loop Ki";
        private const string IntegrationLimit = "Integration Limit";
        private const string DerivativeTime = "Derivative Time";
        private const string PositionLoopKaff = "Position loop Kaff";
        private const string PositionLoopKvff = "Position loop Kvff";
        private const string PositionLoopKout = "Position loop Kout";
        private const string PositionErrorLimit = "Position Error Limit";
        private const string ProfileMode = "Profile Mode";
        private const string InitJerk = "InitJerk";
        private const string StageModelNumberAndAxis = "Stage model number and axis";
        private const string SerialNumber = "Serial number";
        private const string Description = "Description";
        private const string MinPosEencoderReading = "Min pos (encoder) reading";
        private const string MaxPosEencoderReading = "Max pos (encoder) reading";
        private const string MaxVelocity = "Max velocity";
        private const string MaxAcceleration = "Max acceleration";
        private const string MinAcceleration = "Min acceleration";
        private const string EncoderCountPerUnit = "Encoder count per unit";
        private const string CurrentLoopPhAKp = "Current Loop PhA Kp";
        private const string CurrentLoopPhAKi = "Current Loop PhA Ki";
        private const string CurrentLoopPhAIlim = "Current Loop PhA Ilim";
        private const string CurrentLoopKff = "Current Loop Non-Settled Kff";
        private const string CurrentLoopPhAIDeadband = "Current Loop Non-Settled Integral Deadband";
        private const string CurrentLoopSettledPhAKp = "Current Loop Settled Kp";
        private const string CurrentLoopSettledPhAKi = "Current Loop Settled Ki";
        private const string CurrentLoopSettledPhAIlim = "Current Loop Settled Ilim";
        private const string CurrentLoopSettledKff = "Current Loop Settled Kff";
        private const string CurrentLoopSettledPhAIDeadband = "Current Loop Settled Integral Deadband";
        private const string SettleTime = "Settle Time";
        private const string MotionCompleteModeOptions = "Motion Complete Mode Options";
        private const string SettleWindow = "Settle Window";
        private const string TrackingWindow = "Tracking Window";
        private const string MotorLimit = "Motor Limit";
        private const string CurrentFoldbackCurrentLimit = "Current Foldback current limit";
        private const string CurrentFeedbackEnergyLimit = "Current Feedback energy limit";

        /// <summary>
        /// HomeDir and HomeLimitSwitch are narrowed to ushort and short before the enum casts, and
        /// C# accepts a number that names no enum member without complaint. Home velocity goes
        /// through the velocity conversion and is then cast to uint. HomeOffset is zero whatever
        /// the settings hold.
        /// </summary>
        public static HomeParameters HomeParameters(this XmlDeviceSettings settings, DeviceUnitConverter converter)
        {
            return new HomeParameters
            {
                HomeDirection = (TravelDirection)(ushort)settings.Home.HomeDir,
                LimitSwitch = (HomeLimitSwitchDirection)(short)settings.Home.HomeLimitSwitch,
                HomeVelocity =
                    (uint)converter.RealToDeviceUnit(settings.Home.HomeVel,
                        DeviceUnitConverter.UnitTypes.Velocity),
                HomeOffset = 0
            };
        }
        /// <summary>
        /// Direction and limit switch are fixed to forwards, and only the velocity comes from the
        /// dictionary. The InitVelocity value is divided by 10 in unsigned integer arithmetic,
        /// which drops the remainder: the default 1342177 gives 134217. The home velocity is
        /// therefore a tenth of the MaxVelocity that VelocityParameters reads from the same entry.
        /// </summary>
        public static HomeParameters HomeParameters(this Dictionary<string, string> stageParams)
        {
            return new HomeParameters
            {
                HomeDirection = TravelDirection.Forwards,
                LimitSwitch = HomeLimitSwitchDirection.ForwardLimitSwitch,
                HomeVelocity = stageParams.GetValue(InitVelocity, 1342177u)/10u,
                HomeOffset = 0
            };
        }

        /// <summary>
        /// Maps the control defaults across one to one. Minimum and maximum velocity take the
        /// velocity conversion and DefAccn takes the acceleration conversion, so each field gets
        /// the scaling of its own unit type.
        /// </summary>
        public static VelocityParameters VelocityParameters(this XmlDeviceSettings settings, DeviceUnitConverter converter)
        {
            return new VelocityParameters
            {
                MinVelocity = converter.RealToDeviceUnit(settings.Control.DefMinVel, DeviceUnitConverter.UnitTypes.Velocity),
                MaxVelocity = converter.RealToDeviceUnit(settings.Control.DefMaxVel, DeviceUnitConverter.UnitTypes.Velocity),
                Acceleration = converter.RealToDeviceUnit(settings.Control.DefAccn, DeviceUnitConverter.UnitTypes.Acceleration)
            };
        }
        /// <summary>
        /// Minimum velocity is pinned at 0. Maximum and acceleration read InitVelocity and
        /// InitAcceleration with int defaults. HomeParameters passes a uint default for the same
        /// key instead, and the type of the default sets the type GetValue returns.
        /// </summary>
        public static VelocityParameters VelocityParameters(this Dictionary<string, string> stageParams)
        {
            return new VelocityParameters
            {
                MinVelocity = 0,
                MaxVelocity = stageParams.GetValue(InitVelocity, 1342177),
                Acceleration = stageParams.GetValue(InitAcceleration, 1374)
            };
        }

        /// <summary>
        /// Jog mode and stop mode are narrowed to short before their enum casts. Step size uses the
        /// length conversion, while the velocities and the acceleration use their own unit types.
        /// </summary>
        public static JogParameters JogParameters(this XmlDeviceSettings settings, DeviceUnitConverter converter)
        {
            return new JogParameters
            {
                Mode = (JogModes)(short)settings.Jog.JogMode,
                StopMode = (StopModes)(short)settings.Jog.JogStopMode,
                StepSize = converter.RealToDeviceUnit(settings.Jog.JogStepSize,
                    DeviceUnitConverter.UnitTypes.Length),
                MinVelocity =
                    converter.RealToDeviceUnit(settings.Jog.JogMinVel, DeviceUnitConverter.UnitTypes.Velocity),
                MaxVelocity =
                    converter.RealToDeviceUnit(settings.Jog.JogMaxVel, DeviceUnitConverter.UnitTypes.Velocity),
                Acceleration =
                    converter.RealToDeviceUnit(settings.Jog.JogAccn,
                        DeviceUnitConverter.UnitTypes.Acceleration)
            };
        }
        /// <summary>
        /// Fixed to single-step jogs with a profiled stop and a step of 1000 device units, the same
        /// 1000 that the dictionary MoveRelativeParameters returns. Only the velocity and
        /// acceleration follow the dictionary.
        /// </summary>
        public static JogParameters JogParameters(this Dictionary<string, string> stageParams)
        {
            return new JogParameters
            {
                Mode = JogModes.SingleStep,
                StopMode = StopModes.Profiled,
                StepSize = 1000,
                MinVelocity = 0,
                MaxVelocity = stageParams.GetValue(InitVelocity, 1342177),
                Acceleration = stageParams.GetValue(InitAcceleration, 1374)
            };
        }

        /// <summary>
        /// Returns the backlash distance as a plain device-unit length rather than a parameter
        /// object.
        /// </summary>
        public static int BacklashParameters(this XmlDeviceSettings settings, DeviceUnitConverter converter)
        {
            return converter.RealToDeviceUnit(settings.Misc.BacklashDist,
                DeviceUnitConverter.UnitTypes.Length);
        }
        /// <summary>
        /// Ignores the dictionary and reports a backlash distance of zero.
        /// </summary>
        public static int BacklashParameters(this Dictionary<string, string> stageParams)
        {
            return 0;
        }

        /// <summary>
        /// Both hardware limit modes and the soft limit mode are narrowed to short and cast to
        /// their enums. The clockwise and anticlockwise soft positions pass through the length
        /// conversion.
        /// </summary>
        public static LimitSwitchParameters LimitSwitchParameters(this XmlDeviceSettings settings, DeviceUnitConverter converter)
        {
            return new LimitSwitchParameters
            {
                ClockwiseHardwareLimit = (LimitSwitchModes)(short)settings.Limits.CWHardLimit,
                AnticlockwiseHardwareLimit = (LimitSwitchModes)(short)settings.Limits.CCWHardLimit,
                ClockwisePosition = converter.RealToDeviceUnit(settings.Limits.CWSoftLimit, DeviceUnitConverter.UnitTypes.Length),
                AnticlockwisePosition = converter.RealToDeviceUnit(settings.Limits.CCWSoftLimit, DeviceUnitConverter.UnitTypes.Length),
                SoftLimitModes = (LimitSwitchSWModes)(short)settings.Limits.SoftLimitMode
            };
        }
        /// <summary>
        /// Ignores the dictionary. Both hardware limits make on contact, both soft positions are
        /// zero, and the soft limit mode is the Ignored member.
        /// </summary>
        public static LimitSwitchParameters LimitSwitchParameters(this Dictionary<string, string> stageParams)
        {
            return new LimitSwitchParameters
            {
                ClockwiseHardwareLimit = LimitSwitchModes.LimitSwitchMakeOnContact,
                AnticlockwiseHardwareLimit = LimitSwitchModes.LimitSwitchMakeOnContact,
                ClockwisePosition = 0,
                AnticlockwisePosition = 0,
                SoftLimitModes = LimitSwitchSWModes.MOT_LimitSwitchIgnored
            };
        }

        /// <summary>
        /// Copies the rest and move factors with a short cast and no unit conversion, so the stored
        /// numbers are used as they are.
        /// </summary>
        public static PowerParameters PowerParameters(this XmlDeviceSettings settings)
        {
            return new PowerParameters
            {
                RestPercentage = (short)settings.Misc.RestFactor,
                MovePercentage = (short)settings.Misc.MoveFactor
            };
        }
        /// <summary>
        /// Both percentages are zero, and the dictionary is not read.
        /// </summary>
        public static PowerParameters PowerParameters(this Dictionary<string, string> stageParams)
        {
            return new PowerParameters
            {
                RestPercentage = 0,
                MovePercentage = 0
            };
        }

        /// <summary>
        /// The relative move distance comes from the same JogStepSize and length conversion as the
        /// StepSize in JogParameters.
        /// </summary>
        public static int MoveRelativeParameters(this XmlDeviceSettings settings, DeviceUnitConverter converter)
        {
            return converter.RealToDeviceUnit(settings.Jog.JogStepSize, DeviceUnitConverter.UnitTypes.Length);
        }
        public static int MoveRelativeParameters(this Dictionary<string, string> stageParams)
        {
            return 1000;
        }

        /// <summary>
        /// Window0 through Window3 are copied straight from the settings as shorts. Velocity1
        /// through Velocity4 go through the velocity conversion.
        /// </summary>
        public static PotentiometerParameters PotentiometerParameters(this XmlDeviceSettings settings, DeviceUnitConverter converter)
        {
            return new PotentiometerParameters
            {
                Window0 = (short)settings.Potentiometer.PotZeroWnd,
                Velocity1 = converter.RealToDeviceUnit(settings.Potentiometer.PotVel1, DeviceUnitConverter.UnitTypes.Velocity),
                Window1 = (short)settings.Potentiometer.PotWnd1,
                Velocity2 = converter.RealToDeviceUnit(settings.Potentiometer.PotVel2, DeviceUnitConverter.UnitTypes.Velocity),
                Window2 = (short)settings.Potentiometer.PotWnd2,
                Velocity3 = converter.RealToDeviceUnit(settings.Potentiometer.PotVel3, DeviceUnitConverter.UnitTypes.Velocity),
                Window3 = (short)settings.Potentiometer.PotWnd3,
                Velocity4 = converter.RealToDeviceUnit(settings.Potentiometer.PotVel4, DeviceUnitConverter.UnitTypes.Velocity),
            };
        }

        /// <summary>
        /// The two positions use the length conversion. TimeOut is always 2000 and Unused is 0,
        /// whatever the settings hold.
        /// </summary>
        public static ButtonParameters ButtonParameters(this XmlDeviceSettings settings, DeviceUnitConverter converter)
        {
            return new ButtonParameters
            {
                Mode = (ButtonModes)(short)settings.Buttons.ButtonMode,
                Position1 = converter.RealToDeviceUnit(settings.Buttons.ButtonPos1, DeviceUnitConverter.UnitTypes.Length),
                Position2 = converter.RealToDeviceUnit(settings.Buttons.ButtonPos2, DeviceUnitConverter.UnitTypes.Length),
                TimeOut = 2000,
                Unused = 0
            };
        }

        /// <summary>
        /// Copies the DC servo gains and the integral limit without a converter, so they keep the
        /// numbers the settings store. The DCServo value is narrowed to short for FilterControl.
        /// </summary>
        public static DCPIDParameters DCPIDParameters(this XmlDeviceSettings settings)
        {
            return new DCPIDParameters
            {
                Proportional = settings.DCServo.DCProp,
                Integral = settings.DCServo.DCInt,
                Derivative = settings.DCServo.DCDiff,
                IntegralLimit = settings.DCServo.DCIntLim,
                FilterControl = (short)settings.DCServo.DCServo,
            };
        }

        /// <summary>
        /// Each gain is read with a short default and the two limits with int defaults. The type of
        /// each default decides the type GetValue returns, so it must match the field. For example,
        /// a missing "Position loop Kp" entry gives proportionalGain 65, and a missing "Integration
        /// Limit" entry gives integralLimit 200000.
        /// </summary>
        public static BrushlessPositionLoopParameters PositionLoopParameters(this Dictionary<string, string> stageParams)
        {
            return new BrushlessPositionLoopParameters
            {
                proportionalGain = stageParams.GetValue(PositionLoopProportionalGain, (short)65),
                derivativeGain = stageParams.GetValue(PositionLoopDerivativeGain, (short)400),
                integralGain =  stageParams.GetValue(PositionLoopIntegralGain, (short)115),

                integralLimit = stageParams.GetValue(IntegrationLimit, 200000),
                derivativeRecalculationTime =  stageParams.GetValue(DerivativeTime, (short)3),

                accelerationFeedForward = stageParams.GetValue(PositionLoopKaff, (short)1000),
                velocityFeedForward = stageParams.GetValue(PositionLoopKvff, (short)0),

                factorForOutput = stageParams.GetValue(PositionLoopKout, (short)6553),
                positionErrorLimit = stageParams.GetValue(PositionErrorLimit, 20000),

                notUsed = 0,
                lastNotUsed = 0
            };
        }

        /// <summary>
        /// Motor signal bias is fixed at 0. The continuous current limit, the excess energy limit
        /// and the motor signal limit come from the foldback, energy and "Motor Limit" entries,
        /// defaulting to 19660, 7 and 32767. 32767 is short.MaxValue.
        /// </summary>
        public static BrushlessElectricOutputParameters OutputParameters(this Dictionary<string, string> stageParams)
        {
            return new BrushlessElectricOutputParameters
            {
                continuousCurrentLimit = stageParams.GetValue(CurrentFoldbackCurrentLimit, (short)19660),
                excessEnergyLimit = stageParams.GetValue(CurrentFeedbackEnergyLimit, (short)7),
                
                motorSignalBias = 0,
                motorSignalLimit = stageParams.GetValue(MotorLimit, (short) 32767),
                
                notUsed = 0,
                lastNotUsed = 0
            };
        }

        /// <summary>
        /// The settle window defaults to 4 and the tracking window to 0. The settle time is used
        /// only when the motion complete option differs from "Commanded (0)", and the check is an
        /// exact string comparison. For example, with "Settle Time" at 20 and any other option
        /// text, time is 20. An option of "Commanded (0)", or no option entry at all, forces time
        /// to 0 and ignores Settle Time.
        /// </summary>
        public static BrushlessTrackSettleParameters TrackSettleParameters(this Dictionary<string, string> stageParams)
        {
            return new BrushlessTrackSettleParameters
            {
                maxTrackingError = stageParams.GetValue(TrackingWindow, (short)0),
                settledError= stageParams.GetValue(SettleWindow, (short)4),

                time = stageParams.GetValue(MotionCompleteModeOptions, "Commanded (0)") == "Commanded (0)" ?
                    (short)0 : stageParams.GetValue(SettleTime, (short)0),

                notUsed = 0,
                lastNotUsed = 0
            };
        }

        /// <summary>
        /// High and low gear read the same velocity and acceleration entries, so the two gears get
        /// identical values when built from the dictionary. Direction sense is fixed at 1.
        /// </summary>
        public static JoystickParameters JoystickParameters(this Dictionary<string, string> stageParams)
        {
            return new JoystickParameters
            {
                directionSense = 1,
                highGearMaxVelocity = stageParams.GetValue(InitVelocity, 1342177),
                highGearAcceleration = stageParams.GetValue(InitAcceleration, 1374),
                lowGearMaxVelocity= stageParams.GetValue(InitVelocity, 1342177),
                lowGearAcceleration = stageParams.GetValue(InitAcceleration, 1374),
            };
        }

        /// <summary>
        /// The settled flag only chooses which set of keys is read. True reads the Settled entries,
        /// and false reads the Non-Settled and PhA entries. The defaults match in both branches
        /// except proportional gain, which is 0 when settled and 35 otherwise. Phase is 2 in both
        /// branches.
        /// </summary>
        public static BrushlessCurrentLoopParameters CurrentLoopParameters(this Dictionary<string, string> stageParams, bool settled = false)
        {
            
            if (settled)
                return new BrushlessCurrentLoopParameters
                {
                    deadErrorBand = stageParams.GetValue(CurrentLoopSettledPhAIDeadband, (short)50),
                    feedForward = stageParams.GetValue(CurrentLoopSettledKff, (short)0),
                    integralGain = stageParams.GetValue(CurrentLoopSettledPhAKi, (short)80),
                    integralLimit = stageParams.GetValue(CurrentLoopSettledPhAIlim, (short)32767),
                    proportionalGain = stageParams.GetValue(CurrentLoopSettledPhAKp, (short)0),
                    phase = 2,
                    notUsed = 0,
                    lastNotUsed = 0
                };
            return  new BrushlessCurrentLoopParameters
            {
                deadErrorBand = stageParams.GetValue(CurrentLoopPhAIDeadband, (short)50),
                feedForward = stageParams.GetValue(CurrentLoopKff, (short)0),
                integralGain = stageParams.GetValue(CurrentLoopPhAKi, (short)80),
                integralLimit = stageParams.GetValue(CurrentLoopPhAIlim, (short)32767),
                proportionalGain = stageParams.GetValue(CurrentLoopPhAKp, (short)35),
                phase = 2,
                notUsed = 0,
                lastNotUsed = 0
            };
        }

        /// <summary>
        /// Reads the stage model and axis code as a short, defaulting to 18, and sets both IDs from
        /// it. The remaining fields are read independently of that code.
        /// </summary>
        public static StageAxisParameters StageAxisParameters(this Dictionary<string, string> stageParams)
        {
            const string reserved = "";
            StageAxisParameters parameters = new StageAxisParameters();

            short stageAxisNumber = stageParams.GetValue(StageModelNumberAndAxis, (short)18);
            // Codes 16, 17 and 18 copy the code into both IDs, and code 21 maps to axis 3 and
            // stage 117. Any other code matches no case, so axisID and stageID keep whatever the
            // new instance was created with.
            switch (stageAxisNumber)
            {
                case 16:
                    parameters.@axisID = 16;
                    parameters.@stageID = 16;
                    break;
                case 17:
                    parameters.@axisID = 17;
                    parameters.@stageID = 17;
                    break;
                case 18:
                    parameters.@axisID = 18;
                    parameters.@stageID = 18;
                    break;
                case 21:
                    parameters.@axisID = 3;
                    parameters.@stageID = 117;
                    break;
            }
            // Each count, limit and velocity is read on its own with an int default.
            // maxDecceleration takes its value from the "Min acceleration" entry.
            parameters.@countsPerUnit = stageParams.GetValue(EncoderCountPerUnit, 2000);
            parameters.@maxAcceleration = stageParams.GetValue(MaxAcceleration, 10909);
            parameters.@maxDecceleration = stageParams.GetValue(MinAcceleration, 10909);
            parameters.@maxPosition = stageParams.GetValue(MaxPosEencoderReading, 200000);
            parameters.@maxVelocity = stageParams.GetValue(MaxVelocity, 9358541);
            parameters.@minPosition = stageParams.GetValue(MinPosEencoderReading, 0);
            parameters.@partNumber = stageParams.GetValue(Description, "DDSM100");
            // Part number and serial number fall back to the literals shown when their entries are
            // absent.
            parameters.@serialNumber = stageParams.GetValue(SerialNumber, 12000001);
            parameters.@reserved = reserved;
            return parameters;
        }

        /// <summary>
        /// Jerk is read with a uint default. Profile mode is 0 only when the entry reads exactly
        /// "Trapezoidal (0)" or is absent. Any other text, including a different spelling of the
        /// same mode, gives 2.
        /// </summary>
        public static VelocityProfileParameters VelocityProfileParameters(this Dictionary<string, string> stageParams)
        {
            return new VelocityProfileParameters()
            {
                jerk = stageParams.GetValue(InitJerk, 9358541u),
                mode = stageParams.GetValue(ProfileMode, "Trapezoidal (0)") == "Trapezoidal (0)" ? (short)0 : (short)2,
                notUsed = 0,
                lastNotUsed = 0
            };
        }

        /// <summary>
        /// The display and joystick mode fields are fixed. Only the joystick velocity and
        /// acceleration come from the dictionary, read from the same InitVelocity and
        /// InitAcceleration entries as JoystickParameters.
        /// </summary>
        public static MMIParameters MMIParamsParameters(this Dictionary<string, string> stageParams)
        {
            const string reserved = "";
            MMIParameters parameters = new MMIParameters();
            parameters.@DisplayIntensity = 60;
            parameters.@DisplayDimIntensity = 2;
            parameters.@DisplayTimeout = 10;
            parameters.@JoystickDirectionSense = DirectionSenses.Normal;
            parameters.@PresetPos1 = 0;
            parameters.@PresetPos2 = 0;
            parameters.@JoystickMode = JoyStickModes.JS_Jog;
            parameters.@JoystickMaxVelocity = stageParams.GetValue(InitVelocity, 1342177);
            parameters.@JoystickAcceleration = stageParams.GetValue(InitAcceleration, 1374);
            parameters.@reserved = reserved;
            return parameters;
        }

        /// <summary>
        /// Uses the same fixed display values as the dictionary overload. The joystick velocity and
        /// acceleration come from DefMaxVel and DefAccn through the converter, which are the same
        /// sources VelocityParameters uses for the same settings.
        /// </summary>
        public static MMIParameters MMIParamsParameters(this XmlDeviceSettings settings, DeviceUnitConverter converter)
        {
            const string reserved = "";
            MMIParameters parameters = new MMIParameters();
            parameters.@DisplayIntensity = 60;
            parameters.@DisplayDimIntensity = 2;
            parameters.@DisplayTimeout = 10;
            parameters.@JoystickDirectionSense = DirectionSenses.Normal;
            parameters.@PresetPos1 = 0;
            parameters.@PresetPos2 = 0;
            parameters.@JoystickMode = JoyStickModes.JS_Jog;
            parameters.@JoystickMaxVelocity = converter.RealToDeviceUnit(settings.Control.DefMaxVel,
                    DeviceUnitConverter.UnitTypes.Velocity);
            parameters.@JoystickAcceleration =
                    converter.RealToDeviceUnit(settings.Control.DefAccn,
                        DeviceUnitConverter.UnitTypes.Acceleration);
            parameters.@reserved = reserved;
            return parameters;
        }

        /// <summary>
        /// Both gears take DefMaxVel and DefAccn, and each value is converted once per gear with
        /// the matching unit type.
        /// </summary>
        public static JoystickParameters JoystickParameters(this XmlDeviceSettings settings, DeviceUnitConverter converter)
        {
            return new JoystickParameters
            {
                directionSense = 1,
                highGearMaxVelocity = converter.RealToDeviceUnit(settings.Control.DefMaxVel, DeviceUnitConverter.UnitTypes.Velocity),
                highGearAcceleration = converter.RealToDeviceUnit(settings.Control.DefAccn, DeviceUnitConverter.UnitTypes.Acceleration),
                lowGearMaxVelocity = converter.RealToDeviceUnit(settings.Control.DefMaxVel, DeviceUnitConverter.UnitTypes.Velocity),
                lowGearAcceleration = converter.RealToDeviceUnit(settings.Control.DefAccn, DeviceUnitConverter.UnitTypes.Acceleration)
            };
        }

        /// <summary>
        /// Takes no input. Both trigger ports are set to the disabled mode with high polarity.
        /// </summary>
        public static TriggerConfigParameters TriggerConfigParameters()
        {
            const string reserved = "";
            TriggerConfigParameters parameters = new TriggerConfigParameters();
            parameters.@Trigger1Mode =  TriggerPortModes.TrigDisabled;
            parameters.@Trigger1Polarity =  TriggerPortPolaritys.TrigPolarityHigh;
            parameters.@Trigger2Mode =  TriggerPortModes.TrigDisabled;
            parameters.@Trigger2Polarity =  TriggerPortPolaritys.TrigPolarityHigh;
            parameters.@reserved = reserved;
            return parameters;
        }

        /// <summary>
        /// Returns fixed trigger timing: one cycle, pulse width 50, and one pulse in each
        /// direction, with zero intervals and zero start positions.
        /// </summary>
        public static TriggerParamsParameters TriggerParamsParameters()
        {
            const string reserved = "";
            TriggerParamsParameters parameters = new TriggerParamsParameters();
            parameters.@CycleCount = 1;
            parameters.@TriggerPulseWidth = 50;
            parameters.@TriggerIntervalFwd = 0;
            parameters.@TriggerPulseCountFwd = 1;
            parameters.@TriggerStartPositionFwd = 0;
            parameters.@TriggerIntervalRev = 0;
            parameters.@TriggerPulseCountRev = 1;
            parameters.@TriggerStartPositionRev = 0;
            parameters.@reserved = reserved;
            return parameters;
        }

        /// <summary>
        /// Returns fixed loop values that do not depend on any stage. The proportional, integral
        /// and derivative gains are all 10000.
        /// </summary>
        public static PIDLoopParamsParameters PIDLoopParameters()
        {
            const string reserved = "";
            PIDLoopParamsParameters parameters = new PIDLoopParamsParameters();
            parameters.@LoopMode = 1;
            parameters.@ProportionalGain = 10000;
            parameters.@IntegralGain = 10000;
            parameters.@DerivativeGain = 10000;
            parameters.@PIDOutputLimit = 50000;
            parameters.@PIDTolerance = 1000;
            parameters.@PIDEncoderCoeff = 65536;
            parameters.@reserved = reserved;
            return parameters;
        }

        /// <summary>
        /// Scanning starts with Enabled set to 0. Frequency, centre and amplitude are preset values
        /// only.
        /// </summary>
        public static BVCScanParamsParameters BVCScanParameters()
        {
            BVCScanParamsParameters parameters = new BVCScanParamsParameters();
            parameters.@Enabled = 0;
            parameters.@ScanFrequency = 10;
            parameters.@ScanCenterPosition = 0;
            parameters.@ScanAmplitude = 20000;
            parameters.@Unused1 = 0;
            parameters.@Unused2 = 0;
            return parameters;
        }

        /// <summary>
        /// Only the fractional part is optional, and a null argument becomes 0. So
        /// LinearEncoderResolution(500) gives resolution 500 with fraction 0, while
        /// LinearEncoderResolution(500, 3) gives fraction 3.
        /// </summary>
        public static LinearEncoderResolution LinearEncoderResolution(int resolution, short? fractionalPart = null)
        {
            LinearEncoderResolution parameters = new LinearEncoderResolution();
            parameters.@EncoderResolution = resolution;
            parameters.@FracionalPart = fractionalPart != null ? fractionalPart.Value : (short)0;
            return parameters;
        }

        /// <summary>
        /// Holds the same values the dictionary TrackSettleParameters produces when none of its
        /// entries is present: tracking error 0, settled error 4 and time 0.
        /// </summary>
        public static BrushlessTrackSettleParameters TrackSettleParameters()
        {
            return new BrushlessTrackSettleParameters
            {
                maxTrackingError = 0,
                settledError = 4,
                time = 0,
                notUsed = 0,
                lastNotUsed = 0
            };
        }

        /// <summary>
        /// Supplies three preset positions. Reserved is a fresh array of ten ushorts, and new
        /// ushort[10] sets every element to zero.
        /// </summary>
        public static LCDMoveParameters LCDMoveParams()
        {
            LCDMoveParameters parameters = new LCDMoveParameters();
            parameters.@JogAccn = 13744;
            parameters.@JogMaxVel = 6710886;
            parameters.@PresetPositions = new int[] { 220000, 110000, 1350000 };
            parameters.@reserved = new ushort[10];
            parameters.@StepSize = 22000;
            parameters.@StopMode = StopModes.Immediate;
            parameters.@JogMode = JogModes.Continuous;
            return parameters;
        }

        /// <summary>
        /// Display timeout is 0 and joystick sensitivity is 32767. The reserved buffer is a fresh
        /// array of ten zeroed ushorts.
        /// </summary>
        public static LCDParameters LCDParameters()
        {
            LCDParameters parameters = new LCDParameters();
            parameters.@DisplayIntensity = 100;
            parameters.@DisplayDimIntensity = 33;
            parameters.@DisplayTimeout = 0;
            parameters.@JSSensitivity = 32767;
            parameters.@reserved = new ushort[10];
            return parameters;
        }

        /// <summary>
        /// The forward and reverse settings are symmetric: interval 20000, start position 20000 and
        /// one pulse each way. Reserved is a fresh array of six zeroed ints.
        /// </summary>
        public static TriggerIOConfigParameters TriggerIOConfigParameters()
        {
            TriggerIOConfigParameters parameters = new TriggerIOConfigParameters();
            parameters.@CycleCount = 1;
            parameters.@InputSource = TriggerInputSource.TrigPort1;
            parameters.@IntervalFwd = 20000;
            parameters.@IntervalRev = 20000;
            parameters.@IntervalRev = 20000;
            parameters.@TriggerInMode = TriggerInputPortModes.TrigIn_GPI;
            parameters.@TriggerInPolarity =TriggerPortPolaritys.TrigPolarityHigh;
            parameters.@TriggerOutMode = TriggerOutputPortModes.TrigOut_GPO;
            parameters.@TriggerOutPolarity = TriggerPortPolaritys.TrigPolarityHigh;
            parameters.@PulseCountFwd = 1;
            parameters.@PulseCountRev = 1;
            parameters.@PulseWidth = 100;
            parameters.@StartPositionFwd = 20000;
            parameters.@StartPositionRev = 20000;
            parameters.@reserved = new int[6];
            return parameters;
        }

        /// <summary>
        /// Configures port 1 with the DIGIN mode and the SOFTWARE source members.
        /// </summary>
        public static IOPortConfigParameters IOPortConfigParameters()
        {
            IOPortConfigParameters parameters = new IOPortConfigParameters();
            parameters.@PortNo = 1;
            parameters.@Mode = IOPortMode.MOD_IOPORTMODE_DIGIN;
            parameters.@Source = IOPortSource.MOD_IOPORTSOURCE_SOFTWARE;
            return parameters;
        }

        /// <summary>
        /// Configures port 1 in the SW mode with its software state set to 0.
        /// </summary>
        public static AuxIOPortConfigParameters AuxIOPortConfigParameters()
        {
            AuxIOPortConfigParameters parameters = new AuxIOPortConfigParameters();
            parameters.@PortNo = 1;
            parameters.@Mode = AuxIOPortMode.MOD_AUXIOPORTMODE_SW;
            parameters.@SWState = 0;
            return parameters;
        }

        /// <summary>
        /// Monitor 1 uses the POSERROR variable on motor channel 0, with offset and scale both
        /// 1000.
        /// </summary>
        public static AnalogMonitorConfigParameters AnalogMonitorConfigParameters()
        {
            AnalogMonitorConfigParameters parameters = new AnalogMonitorConfigParameters();
            parameters.@MonitorNo = 1;
            parameters.@MonitorVar = MonitorVariable.MOD_MONITORVAR_POSERROR;
            parameters.@MotorChannelNo = 0;
            parameters.@Offset = 1000;
            parameters.@Scale = 1000;
            return parameters;
        }

        /// <summary>
        /// Allocates a two-entry axis array and fills both slots. The second axis uses channel 2
        /// and values one above the first: 11 cycles, dwell 51, distance 2001 and start 5001.
        /// </summary>
        public static RasterScanMoveParameters RasterScanMoveParameters()
        {
            RasterScanMoveParameters parameters = new RasterScanMoveParameters();
            parameters.@AxisMovement = new RasterScanMoveAxisParams[2];

            RasterScanMoveAxisParams param1 = new RasterScanMoveAxisParams();
            param1.@ChannelNo = 1;
            param1.@CycleCount = 10;
            param1.@DwellTime = 50;
            param1.@RelativeDistance = 2000;
            param1.@StartPos = 5000;

            RasterScanMoveAxisParams param2 = new RasterScanMoveAxisParams();
            param2.@ChannelNo = 2;
            param2.@CycleCount = 11;
            param2.@DwellTime = 51;
            param2.@RelativeDistance = 2001;
            param2.@StartPos = 5001;

            parameters.@AxisMovement[0] = param1;
            parameters.@AxisMovement[1] = param2;
            // The scan pattern, trigger polarity, trigger mode and trigger source are fixed to the
            // members shown and do not depend on the axis entries.
            parameters.@ScanPattern = MOT_RasterScanMovePattern.MOT_RasterScanMovePattern_FwdRev;
            parameters.@TriggerInPolarity = TriggerPortPolaritys.TrigPolarityLow;
            parameters.@TriggerMode = MOT_RasterScanMoveTriggerMode.MOT_RasterScanMoveTriggerMode_YStep;
            parameters.@TriggerSource = IOPortSource.MOD_IOPORTSOURCE_CHAN2;
            return parameters;
        }

    }
}

/*
 * Builds the catalogue of selectable device types, each pairing a display name with its device,
 * CLI and UI assembly names and with the subtype that decides which generic files come along. The
 * Devices property initializer creates 39 entries per instance. The constructor body then looks up
 * three benchtop entries by display name and appends three modular rack entries that share that
 * dependency list, leaving 42 entries. The lookups work only because field initializers run before
 * the constructor body.
 */
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.DLLutility.Model
{
    public class DeviceTypeCollection
    {
        /// <summary>
        /// Display names used both as lookup keys for the modular dependencies and as the names of
        /// the modular entries. The first three must match the names written in the Devices
        /// initializer exactly, case included, since == on strings compares ordinally.
        /// </summary>
        private const string BENCHTOPSTEPPERMOTOR = "Benchtop Stepper Motor";
        private const string BENCHTOPPIEZO = "Benchtop Piezo";
        private const string BENCHTOPNANOTRAK = "Benchtop NanoTrak";
        private const string MODULARSTEPPERMOTOR = "Modular Stepper Motor";
        private const string MODULARPIEZO = "Modular Piezo";
        private const string MODULARNANOTRAK = "Modular NanoTrak";

        /// <summary>
        /// Get-only, but the list itself stays mutable: the constructor appends to it and callers
        /// can too. As an instance initializer it gives every new DeviceTypeCollection its own
        /// DeviceType objects. Plain DeviceType entries get only the base files, while MotorType,
        /// PiezoType and NanoTrakType entries also get their family's generic DLLs. Cage Rotator,
        /// Labjack and Long Travel Stage share the same IntegratedStepperMotors names and type, so
        /// they produce the same file set.
        /// </summary>
        public List<DeviceType> Devices { get; } = new List<DeviceType>()
        {
            new MotorType("Benchtop Brushless Motor", @"Thorlabs.MotionControl.Benchtop.BrushlessMotor", @"Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI", @"Thorlabs.MotionControl.Benchtop.BrushlessMotorUI"),
            new MotorType("Benchtop DC Servo", @"Thorlabs.MotionControl.Benchtop.DCServo", @"ThorLabs.MotionControl.Benchtop.DCServoCLI", @"Thorlabs.MotionControl.Benchtop.DCServoUI"),
            new NanoTrakType("Benchtop NanoTrak", @"Thorlabs.MotionControl.Benchtop.NanoTrak", @"Thorlabs.MotionControl.Benchtop.NanoTrakCLI", @"Thorlabs.MotionControl.Benchtop.NanoTrakUI"),
            new PiezoType("Benchtop Piezo", @"Thorlabs.MotionControl.Benchtop.Piezo", @"Thorlabs.MotionControl.Benchtop.PiezoCLI", @"Thorlabs.MotionControl.Benchtop.PiezoUI"),
            new PiezoType("Benchtop Precision Piezo", @"Thorlabs.MotionControl.Benchtop.PrecisionPiezo", @"Thorlabs.MotionControl.Benchtop.PrecisionPiezoCLI", @"Thorlabs.MotionControl.Benchtop.PrecisionPiezoUI"),
            new MotorType("Benchtop Stepper Motor", @"Thorlabs.MotionControl.Benchtop.StepperMotor", @"Thorlabs.MotionControl.Benchtop.StepperMotorCLI", @"Thorlabs.MotionControl.Benchtop.StepperMotorUI"),
            new MotorType("Benchtop Voice Coil", @"Thorlabs.MotionControl.Benchtop.VoiceCoil", @"Thorlabs.MotionControl.Benchtop.VoiceCoilCLI", @"Thorlabs.MotionControl.Benchtop.VoiceCoilUI"),
            new MotorType("Cage Rotator", @"Thorlabs.MotionControl.IntegratedStepperMotors", @"Thorlabs.MotionControl.IntegratedStepperMotorsCLI", @"Thorlabs.MotionControl.IntegratedStepperMotorsUI"),
            new MotorType("Filter Flipper", @"Thorlabs.MotionControl.FilterFlipper", @"Thorlabs.MotionControl.FilterFlipperCLI", @"Thorlabs.MotionControl.FilterFlipperUI"),
            new MotorType("KCube Brushless Motor", @"Thorlabs.MotionControl.KCube.BrushlessMotor", @"Thorlabs.MotionControl.KCube.BrushlessMotorCLI", @"Thorlabs.MotionControl.KCube.BrushlessMotorUI"),
            new MotorType("KCube DC Servo", @"Thorlabs.MotionControl.KCube.DCServo", @"Thorlabs.MotionControl.KCube.DCServoCLI", @"Thorlabs.MotionControl.KCube.DCServoUI"),
            new DeviceType("KCube Inertial Motor", @"Thorlabs.MotionControl.KCube.InertialMotor", @"Thorlabs.MotionControl.KCube.InertialMotorCLI", @"Thorlabs.MotionControl.KCube.InertialMotorUI"),
            new DeviceType("KCube Laser Diode", @"Thorlabs.MotionControl.KCube.LaserDiode", @"Thorlabs.MotionControl.KCube.LaserDiodeCLI", @"Thorlabs.MotionControl.KCube.LaserDiodeUI"),
            new DeviceType("KCube Laser Source", @"Thorlabs.MotionControl.KCube.LaserSource", @"Thorlabs.MotionControl.KCube.LaserSourceCLI", @"Thorlabs.MotionControl.KCube.LaserSourceUI"),
            new DeviceType("KCube Liquid Crystal", @"Thorlabs.MotionControl.KCube.LiquidCrystal", @"Thorlabs.MotionControl.KCube.LiquidCrystalCLI", @"Thorlabs.MotionControl.KCube.LiquidCrystalUI"),
            new NanoTrakType("KCube NanoTrak", @"Thorlabs.MotionControl.KCube.NanoTrak", @"Thorlabs.MotionControl.KCube.NanoTrakCLI", @"Thorlabs.MotionControl.KCube.NanoTrakUI"),
            new PiezoType("KCube Piezo", @"Thorlabs.MotionControl.KCube.Piezo", @"Thorlabs.MotionControl.KCube.PiezoCLI", @"Thorlabs.MotionControl.KCube.PiezoUI"),
            new DeviceType("KCube Position Aligner", @"Thorlabs.MotionControl.KCube.PositionAligner", @"Thorlabs.MotionControl.KCube.PositionAlignerCLI", @"Thorlabs.MotionControl.KCube.PositionAlignerUI"),
            new DeviceType("KCube Solenoid", @"Thorlabs.MotionControl.KCube.Solenoid", @"Thorlabs.MotionControl.KCube.SolenoidCLI", @"Thorlabs.MotionControl.KCube.SolenoidUI"),
            new MotorType("KCube Stepper Motor", @"Thorlabs.MotionControl.KCube.StepperMotor", @"Thorlabs.MotionControl.KCube.StepperMotorCLI", @"Thorlabs.MotionControl.KCube.StepperMotorUI"),
            new PiezoType("KCube Strain Gauge", @"Thorlabs.MotionControl.KCube.StrainGauge", @"Thorlabs.MotionControl.KCube.StrainGaugeCLI", @"Thorlabs.MotionControl.KCube.StrainGaugeUI"),
            new MotorType("Labjack", @"Thorlabs.MotionControl.IntegratedStepperMotors", @"Thorlabs.MotionControl.IntegratedStepperMotorsCLI", @"Thorlabs.MotionControl.IntegratedStepperMotorsUI"),
            new MotorType("Long Travel Stage", @"Thorlabs.MotionControl.IntegratedStepperMotors", @"Thorlabs.MotionControl.IntegratedStepperMotorsCLI", @"Thorlabs.MotionControl.IntegratedStepperMotorsUI"),
            new DeviceType("Polarization Controller", @"Thorlabs.MotionControl.Polarizer", @"Thorlabs.MotionControl.PolarizerCLI", @"Thorlabs.MotionControl.PolarizerUI"),
            new DeviceType("Position Readout Encoder", @"Thorlabs.MotionControl.PositionReadoutEncoder", @"Thorlabs.MotionControl.PositionReadoutEncoderCLI", @"Thorlabs.MotionControl.PositionReadoutEncoderUI"),
            new MotorType("TCube Brushless Motor", @"Thorlabs.MotionControl.TCube.BrushlessMotor", @"Thorlabs.MotionControl.TCube.BrushlessMotorCLI", @"Thorlabs.MotionControl.TCube.BrushlessMotorUI"),
            new MotorType("TCube DC Servo", @"Thorlabs.MotionControl.TCube.DCServo", @"Thorlabs.MotionControl.TCube.DCServoCLI", @"Thorlabs.MotionControl.TCube.DCServoUI"),
            new DeviceType("TCube Inertial Motor", @"Thorlabs.MotionControl.TCube.InertialMotor", @"Thorlabs.MotionControl.TCube.InertialMotorCLI", @"Thorlabs.MotionControl.TCube.InertialMotorUI"),
            new DeviceType("TCube LaserDiode", @"Thorlabs.MotionControl.TCube.LaserDiode", @"Thorlabs.MotionControl.TCube.LaserDiodeCLI", @"Thorlabs.MotionControl.TCube.LaserDiodeUI"),
            new DeviceType("TCube Laser Source", @"Thorlabs.MotionControl.TCube.LaserSource", @"Thorlabs.MotionControl.TCube.LaserSourceCLI", @"Thorlabs.MotionControl.TCube.LaserSourceUI"),
            new NanoTrakType("TCube NanoTrak", @"Thorlabs.MotionControl.TCube.NanoTrak", @"Thorlabs.MotionControl.TCube.NanoTrakCLI", @"Thorlabs.MotionControl.TCube.NanoTrakUI"),
            new PiezoType("TCube Piezo", @"Thorlabs.MotionControl.TCube.Piezo", @"Thorlabs.MotionControl.TCube.PiezoCLI", @"Thorlabs.MotionControl.TCube.PiezoUI"),
            new DeviceType("TCube Quad Detector", @"Thorlabs.MotionControl.TCube.Quad", @"Thorlabs.MotionControl.TCube.QuadCLI", @"Thorlabs.MotionControl.TCube.QuadUI"),
            new DeviceType("TCube Solenoid", @"Thorlabs.MotionControl.TCube.Solenoid", @"Thorlabs.MotionControl.TCube.SolenoidCLI", @"Thorlabs.MotionControl.TCube.SolenoidUI"),
            new MotorType("TCube Stepper Motor", @"Thorlabs.MotionControl.TCube.StepperMotor", @"Thorlabs.MotionControl.TCube.StepperMotorCLI", @"Thorlabs.MotionControl.TCube.StepperMotorUI"),
            new PiezoType("TCube Strain Gauge", @"Thorlabs.MotionControl.TCube.StrainGauge", @"Thorlabs.MotionControl.TCube.StrainGaugeCLI", @"Thorlabs.MotionControl.TCube.StrainGaugeUI"),
            new DeviceType("TCube TEC", @"Thorlabs.MotionControl.TCube.TEC", @"Thorlabs.MotionControl.TCube.TECCLI", @"Thorlabs.MotionControl.TCube.TECUI"),
            new MotorType("TDI Engine", @"Thorlabs.MotionControl.TDIEngine", @"Thorlabs.MotionControl.TDIEngineCLI", @"Thorlabs.MotionControl.TDIEngineUI"),
            new MotorType("Vertical Stage", @"Thorlabs.MotionControl.VerticalStage", @"Thorlabs.MotionControl.VerticalStageCLI", @"Thorlabs.MotionControl.VerticalStageUI")
        };

        public DeviceTypeCollection()
        {
            // One list instance is shared by all three ModularType entries, and ModularType keeps
            // the reference, so every rack entry carries the same three dependencies whatever its
            // display name.
            List<DeviceType> modularDependencies = new List<DeviceType>();
            // FirstOrDefault returns null if no entry has this exact display name, and a null
            // dependency would make ModularType fail when it builds its file list. Renaming
            // "Benchtop Stepper Motor" in the initializer without renaming the constant would
            // cause that.
            modularDependencies.Add(this.Devices.FirstOrDefault(item => item.DisplayName == BENCHTOPSTEPPERMOTOR));
            modularDependencies.Add(this.Devices.FirstOrDefault(item => item.DisplayName == BENCHTOPPIEZO));
            modularDependencies.Add(this.Devices.FirstOrDefault(item => item.DisplayName == BENCHTOPNANOTRAK));

            // All three modular entries use the same ModularRack assembly names and differ only in
            // display name. Whichever one is chosen, the file set is the rack's base files plus
            // whatever BuildFileList adds for the benchtop stepper motor, piezo and NanoTrak
            // types.
            this.Devices.Add(new ModularType(MODULARNANOTRAK, @"Thorlabs.MotionControl.ModularRack", @"Thorlabs.MotionControl.ModularRackCLI", @"Thorlabs.MotionControl.ModularRackUI", modularDependencies));
            this.Devices.Add(new ModularType(MODULARPIEZO, @"Thorlabs.MotionControl.ModularRack", @"Thorlabs.MotionControl.ModularRackCLI", @"Thorlabs.MotionControl.ModularRackUI", modularDependencies));
            // Appended in the order NanoTrak, Piezo, Stepper Motor, so after the 39 initializer
            // entries they sit at indexes 39, 40 and 41.
            this.Devices.Add(new ModularType(MODULARSTEPPERMOTOR, @"Thorlabs.MotionControl.ModularRack", @"Thorlabs.MotionControl.ModularRackCLI", @"Thorlabs.MotionControl.ModularRackUI", modularDependencies));
        }
    }
}

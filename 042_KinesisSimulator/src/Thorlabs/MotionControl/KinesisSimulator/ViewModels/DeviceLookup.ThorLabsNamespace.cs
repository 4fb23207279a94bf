/*
 * Maps each simulated device type, keyed by GenericDeviceBase.LookupID, to two things: a
 * construction definition (type ID, name, group, category, an optional list of ints and a channel
 * count) and a factory delegate that builds the model object and wraps it in its view model.
 * Callers reach one shared copy through Instance, which creates it lazily under a lock, so both
 * tables are built once for everyone who goes through it. From that copy, callers can list names
 * filtered by category and group masks, check whether a type is known, fetch a name, or build a
 * view model. A typical path takes a definition from ConstructionDefinitionLookup and hands it,
 * with the same key, to GetViewModel. The two tables are kept separately, so every device type
 * needs a matching key in each.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using ThorLabs.MotionControl.KinesisSimulator.ViewModels.Devices;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels {
    /// <summary>
    /// The class declares no constructor, so the two inline field initializers are all the work of
    /// construction, and each new DeviceLookup builds its own copies of both tables and all factory
    /// delegates.
    /// </summary>
    public class DeviceLookup {

        /// <summary>
        /// Definition table. Each key must be unique: a collection initializer calls Add per entry,
        /// and a repeated key throws ArgumentException while the object is built. Most keys are a
        /// type's DeviceTypeID. The LabJack and Polarizer entries build the key from the shared
        /// type ID cast to ushort plus a second number, 0 or 1, so two variants with one type ID
        /// get separate entries. For example, key 0 carries LabJack050's name, and key 1 carries
        /// LabJack150's name but still LabJack050's type ID.
        /// </summary>
        private readonly Dictionary<GenericDeviceBase.LookupID, ConstructionDefinition> _constructionDefinitionLookup = new Dictionary<GenericDeviceBase.LookupID, ConstructionDefinition>
        {
            { BenchtopBrushlessMotor.DeviceTypeID,              new ConstructionDefinition(BenchtopBrushlessMotor.DeviceTypeID, BenchtopBrushlessMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.Three) },
            { BenchtopNanoTrak.DeviceTypeID,                    new ConstructionDefinition(BenchtopNanoTrak.DeviceTypeID, BenchtopNanoTrak.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.NanoTrak, new List<int>(){1,2}, ConstructionDefinition.ChannelCounts.None) },
            { BenchtopDCServo1.DeviceTypeID,                    new ConstructionDefinition(BenchtopDCServo1.DeviceTypeID, BenchtopDCServo1.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, new List<int>(){1,3}, ConstructionDefinition.ChannelCounts.One) },
            { BenchtopDCServo3.DeviceTypeID,                    new ConstructionDefinition(BenchtopDCServo3.DeviceTypeID, BenchtopDCServo3.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, new List<int>(){1,3}, ConstructionDefinition.ChannelCounts.Three) },
            { BenchtopPiezo1.DeviceTypeID,                      new ConstructionDefinition(BenchtopPiezo1.DeviceTypeID, BenchtopPiezo1.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop,ConstructionDefinition.DeviceCatagories.Piezo, new List<int>(){1,3}, ConstructionDefinition.ChannelCounts.None) },
            { BenchtopPiezo3.DeviceTypeID,                      new ConstructionDefinition(BenchtopPiezo3.DeviceTypeID, BenchtopPiezo3.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Piezo, new List<int>(){1,3}, ConstructionDefinition.ChannelCounts.None) },
            { BenchtopPrecisionPiezo001.DeviceTypeID,           new ConstructionDefinition(BenchtopPrecisionPiezo001.DeviceTypeID, BenchtopPrecisionPiezo001.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Piezo, null, ConstructionDefinition.ChannelCounts.One) },
            { BenchtopPrecisionPiezo102.DeviceTypeID,           new ConstructionDefinition(BenchtopPrecisionPiezo102.DeviceTypeID, BenchtopPrecisionPiezo102.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Piezo, null, ConstructionDefinition.ChannelCounts.Two) },
            { BenchtopStepperMotor1.DeviceTypeID,               new ConstructionDefinition(BenchtopStepperMotor1.DeviceTypeID, BenchtopStepperMotor1.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, new List<int>(){1,3}, ConstructionDefinition.ChannelCounts.One) },
            { BenchtopStepperMotor3.DeviceTypeID,               new ConstructionDefinition(BenchtopStepperMotor3.DeviceTypeID, BenchtopStepperMotor3.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, new List<int>(){1, 3}, ConstructionDefinition.ChannelCounts.Three) },
            { BenchtopVoiceCoil.DeviceTypeID,                   new ConstructionDefinition(BenchtopVoiceCoil.DeviceTypeID, BenchtopVoiceCoil.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { CageRotator.DeviceTypeID,                         new ConstructionDefinition(CageRotator.DeviceTypeID, CageRotator.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { FilterFlipper.DeviceTypeID,                       new ConstructionDefinition(FilterFlipper.DeviceTypeID, FilterFlipper.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.None) },
            { new GenericDeviceBase.LookupID((ushort)LabJack050.DeviceTypeID, 0), new ConstructionDefinition(LabJack050.DeviceTypeID, LabJack050.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { new GenericDeviceBase.LookupID((ushort)LabJack050.DeviceTypeID, 1), new ConstructionDefinition(LabJack050.DeviceTypeID, LabJack150.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { LabJack490.DeviceTypeID,                          new ConstructionDefinition(LabJack490.DeviceTypeID, LabJack490.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { LongTravelStage.DeviceTypeID,                     new ConstructionDefinition(LongTravelStage.DeviceTypeID, LongTravelStage.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, new List<int>(){1,3}, ConstructionDefinition.ChannelCounts.One) },
            { KCubeBrushlessMotor.DeviceTypeID,                 new ConstructionDefinition(KCubeBrushlessMotor.DeviceTypeID, KCubeBrushlessMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { KCubeDCServo.DeviceTypeID,                        new ConstructionDefinition(KCubeDCServo.DeviceTypeID, KCubeDCServo.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { KCubeInertialMotor.DeviceTypeID,                  new ConstructionDefinition(KCubeInertialMotor.DeviceTypeID, KCubeInertialMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { KCubeLaserDiode.DeviceTypeID,                     new ConstructionDefinition(KCubeLaserDiode.DeviceTypeID, KCubeLaserDiode.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Other, null, ConstructionDefinition.ChannelCounts.None) },
            { KCubeLaserSource.DeviceTypeID,                    new ConstructionDefinition(KCubeLaserSource.DeviceTypeID, KCubeLaserSource.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Other, null, ConstructionDefinition.ChannelCounts.None) },
            { KCubeNanoTrak.DeviceTypeID,                       new ConstructionDefinition(KCubeNanoTrak.DeviceTypeID, KCubeNanoTrak.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.NanoTrak, null, ConstructionDefinition.ChannelCounts.None) },
            { KCubePiezo.DeviceTypeID,                          new ConstructionDefinition(KCubePiezo.DeviceTypeID, KCubePiezo.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Piezo, null, ConstructionDefinition.ChannelCounts.None) },
            { KCubePositionAligner.DeviceTypeID,                new ConstructionDefinition(KCubePositionAligner.DeviceTypeID, KCubePositionAligner.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Other, null, ConstructionDefinition.ChannelCounts.None) },
            { KCubeSolenoid.DeviceTypeID,                       new ConstructionDefinition(KCubeSolenoid.DeviceTypeID, KCubeSolenoid.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.None) },
            { KCubeStepperMotor.DeviceTypeID,                   new ConstructionDefinition(KCubeStepperMotor.DeviceTypeID, KCubeStepperMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { KCubeStrainGauge.DeviceTypeID,                    new ConstructionDefinition(KCubeStrainGauge.DeviceTypeID, KCubeStrainGauge.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Piezo, null, ConstructionDefinition.ChannelCounts.None) },
            { KinesisVerticalStage.DeviceTypeID,                new ConstructionDefinition(KinesisVerticalStage.DeviceTypeID, KinesisVerticalStage.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { new GenericDeviceBase.LookupID((ushort)Polarizer.DeviceTypeID, 0), new ConstructionDefinition(Polarizer.DeviceTypeID, Polarizer2.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.None) },
            { new GenericDeviceBase.LookupID((ushort)Polarizer.DeviceTypeID, 1), new ConstructionDefinition(Polarizer.DeviceTypeID, Polarizer3.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.None) },
            { TCubeBrushlessMotor.DeviceTypeID,                 new ConstructionDefinition(TCubeBrushlessMotor.DeviceTypeID, TCubeBrushlessMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { TCubeDCServo.DeviceTypeID,                        new ConstructionDefinition(TCubeDCServo.DeviceTypeID, TCubeDCServo.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { TCubeInertialMotor.DeviceTypeID,                  new ConstructionDefinition(TCubeInertialMotor.DeviceTypeID, TCubeInertialMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.One) },
            { TCubeLaserDiode.DeviceTypeID,                     new ConstructionDefinition(TCubeLaserDiode.DeviceTypeID, TCubeLaserDiode.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Other, null, ConstructionDefinition.ChannelCounts.None) },
            { TCubeLaserSource.DeviceTypeID,                    new ConstructionDefinition(TCubeLaserSource.DeviceTypeID, TCubeLaserSource.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Other, null, ConstructionDefinition.ChannelCounts.None) },
            { TCubeNanoTrak.DeviceTypeID,                       new ConstructionDefinition(TCubeNanoTrak.DeviceTypeID, TCubeNanoTrak.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.NanoTrak, null, ConstructionDefinition.ChannelCounts.None) },
            { TCubePiezo.DeviceTypeID,                          new ConstructionDefinition(TCubePiezo.DeviceTypeID, TCubePiezo.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Piezo, null, ConstructionDefinition.ChannelCounts.None) },
            { TCubeQuad.DeviceTypeID,                           new ConstructionDefinition(TCubeQuad.DeviceTypeID, TCubeQuad.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Other, null, ConstructionDefinition.ChannelCounts.None) },
            { TCubeSolenoid.DeviceTypeID,                       new ConstructionDefinition(TCubeSolenoid.DeviceTypeID, TCubeSolenoid.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.None) },
            { TCubeStepperMotor.DeviceTypeID,                   new ConstructionDefinition(TCubeStepperMotor.DeviceTypeID, TCubeStepperMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Motor, new List<int>(){1, 3}, ConstructionDefinition.ChannelCounts.One) },
            { TCubeStrainGauge.DeviceTypeID,                    new ConstructionDefinition(TCubeStrainGauge.DeviceTypeID, TCubeStrainGauge.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Piezo, null, ConstructionDefinition.ChannelCounts.None) },
            { TCubeTEC.DeviceTypeID,                            new ConstructionDefinition(TCubeTEC.DeviceTypeID, TCubeTEC.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Other, null, ConstructionDefinition.ChannelCounts.One) },
            { TDIEngine.DeviceTypeID,                           new ConstructionDefinition(TDIEngine.DeviceTypeID, TDIEngine.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, null, ConstructionDefinition.ChannelCounts.Two) }
        };

        /// <summary>
        /// Factory table, keyed like the definition table, including the 0 and 1 variant keys,
        /// which must match it. Each delegate takes definition, lookup key, device ID, serial
        /// number and hardware revision, builds the model and wraps it in a view model.
        /// GetViewModel passes the lookup key as the second argument, which the lambdas name
        /// simulationID. Not every model constructor takes every argument: for BenchtopNanoTrak the
        /// definition is dropped, and for most types the hardware revision is, so passing a
        /// different value there changes nothing. Several types share a view model class, e.g.
        /// BenchtopDCServo1 and BenchtopDCServo3.
        /// </summary>
        private readonly Dictionary<GenericDeviceBase.LookupID, System.Func<ConstructionDefinition, GenericDeviceBase.LookupID, long, string, int, GenericDeviceViewModel>> _deviceFactories = new Dictionary<GenericDeviceBase.LookupID, System.Func<ConstructionDefinition, GenericDeviceBase.LookupID, long, string, int, GenericDeviceViewModel>>
        {
            { BenchtopBrushlessMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new BenchtopBrushlessMotorViewModel(new BenchtopBrushlessMotor(definition, simulationID, deviceID, serialNo)) },
            { BenchtopDCServo1.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new BenchtopDCServoViewModel(new BenchtopDCServo1(definition, simulationID, deviceID, serialNo, hardwareRevision)) },
            { BenchtopDCServo3.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new BenchtopDCServoViewModel(new BenchtopDCServo3(definition, simulationID, deviceID, serialNo, hardwareRevision)) },
            { BenchtopNanoTrak.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new BenchtopNanoTrakViewModel(new BenchtopNanoTrak(simulationID, deviceID, serialNo, hardwareRevision)) },
            { BenchtopPiezo1.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) =>new BenchtopPiezoViewModel(new BenchtopPiezo1(simulationID, deviceID, serialNo, hardwareRevision)) },
            { BenchtopPiezo3.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) =>new BenchtopPiezoViewModel(new BenchtopPiezo3(simulationID, deviceID, serialNo, hardwareRevision)) },
            { BenchtopPrecisionPiezo001.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new BenchtopPiezoViewModel(new BenchtopPrecisionPiezo001(definition, simulationID, deviceID, serialNo)) },
            { BenchtopPrecisionPiezo102.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new BenchtopPiezoViewModel(new BenchtopPrecisionPiezo102(definition, simulationID, deviceID, serialNo)) },
            { BenchtopStepperMotor1.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new BenchtopStepperMotorViewModel(new BenchtopStepperMotor1(definition, simulationID, deviceID, serialNo, hardwareRevision)) },
            { BenchtopStepperMotor3.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new BenchtopStepperMotorViewModel(new BenchtopStepperMotor3(definition, simulationID, deviceID, serialNo, hardwareRevision)) },
            { BenchtopVoiceCoil.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new BenchtopVoiceCoilViewModel(new BenchtopVoiceCoil(definition, simulationID, deviceID, serialNo)) },
            { CageRotator.DeviceTypeID, (definition, simulationID, deviceID,  serialNo, hardwareRevision) => new CageRotatorViewModel(new CageRotator(definition, simulationID, deviceID, serialNo)) },
            { FilterFlipper.DeviceTypeID, (definition, simulationID, deviceID,  serialNo, hardwareRevision) => new FilterFlipperViewModel(new FilterFlipper(simulationID, deviceID, serialNo)) },
            { new GenericDeviceBase.LookupID((ushort)LabJack050.DeviceTypeID, 0), (definition, simulationID, deviceID, serialNo, hardwareRevision) => new LabJackViewModel(new LabJack050(definition, simulationID, deviceID, serialNo)) },
            { new GenericDeviceBase.LookupID((ushort)LabJack050.DeviceTypeID, 1), (definition, simulationID, deviceID, serialNo, hardwareRevision) => new LabJackViewModel(new LabJack150(definition, simulationID, deviceID, serialNo)) },
            { LabJack490.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new LabJackViewModel(new LabJack490(definition, simulationID, deviceID, serialNo)) },
            { LongTravelStage.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new LongTravelStageViewModel(new LongTravelStage(definition, simulationID, deviceID, serialNo, hardwareRevision)) },
            { KCubeBrushlessMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubeBrushlessMotorViewModel(new KCubeBrushlessMotor(definition, simulationID, deviceID, serialNo)) },
            { KCubeDCServo.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubeDCServoViewModel(new KCubeDCServo(definition, simulationID, deviceID, serialNo)) },
            { KCubeInertialMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubeInertialMotorViewModel(new KCubeInertialMotor(simulationID, deviceID, serialNo)) },
            { KCubeLaserDiode.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubeLaserDiodeViewModel(new KCubeLaserDiode(simulationID, deviceID, serialNo)) },
            { KCubeLaserSource.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubeLaserSourceViewModel(new KCubeLaserSource(simulationID, deviceID, serialNo)) },
            { KCubeNanoTrak.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubeNanoTrakViewModel(new KCubeNanoTrak(simulationID, deviceID, serialNo)) },
            { KCubePiezo.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubePiezoViewModel(new KCubePiezo(simulationID, deviceID, serialNo)) },
            { KCubePositionAligner.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubePositionAlignerViewModel(new KCubePositionAligner(simulationID, deviceID, serialNo)) },
            { KCubeSolenoid.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubeSolenoidViewModel(new KCubeSolenoid(simulationID, deviceID, serialNo)) },
            { KCubeStepperMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubeStepperMotorViewModel(new KCubeStepperMotor(definition, simulationID, deviceID, serialNo)) },
            { KCubeStrainGauge.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KCubeStrainGaugeViewModel(new KCubeStrainGauge(simulationID, deviceID, serialNo)) },
            { KinesisVerticalStage.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new KinesisVerticalStageViewModel(new KinesisVerticalStage(definition, simulationID, deviceID, serialNo)) },
            { new GenericDeviceBase.LookupID((ushort)Polarizer.DeviceTypeID, 0), (definition, simulationID, deviceID,  serialNo, hardwareRevision) => new PolarizerViewModel(new Polarizer2(simulationID, deviceID, serialNo)) },
            { new GenericDeviceBase.LookupID((ushort)Polarizer.DeviceTypeID, 1), (definition, simulationID, deviceID,  serialNo, hardwareRevision) => new PolarizerViewModel(new Polarizer3(simulationID, deviceID, serialNo)) },
            { TCubeBrushlessMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeBrushlessMotorViewModel(new TCubeBrushlessMotor(definition, simulationID, deviceID, serialNo)) },
            { TCubeDCServo.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeDCServoViewModel(new TCubeDCServo(definition, simulationID, deviceID, serialNo)) },
            { TCubeInertialMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeInertialMotorViewModel(new TCubeInertialMotor(simulationID, deviceID, serialNo)) },
            { TCubeLaserDiode.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeLaserDiodeViewModel(new TCubeLaserDiode(simulationID, deviceID, serialNo)) },
            { TCubeLaserSource.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeLaserSourceViewModel(new TCubeLaserSource(simulationID, deviceID, serialNo)) },
            { TCubeNanoTrak.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeNanoTrakViewModel(new TCubeNanoTrak(simulationID, deviceID, serialNo)) },
            { TCubePiezo.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubePiezoViewModel(new TCubePiezo(simulationID, deviceID, serialNo)) },
            { TCubeQuad.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeQuadViewModel(new TCubeQuad(simulationID, deviceID, serialNo)) },
            { TCubeSolenoid.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeSolenoidViewModel(new TCubeSolenoid(simulationID, deviceID, serialNo)) },
            { TCubeStepperMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeStepperMotorViewModel(new TCubeStepperMotor(definition, simulationID, deviceID, serialNo, hardwareRevision)) },
            { TCubeStrainGauge.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeStrainGaugeViewModel(new TCubeStrainGauge(simulationID, deviceID, serialNo)) },
            { TCubeTEC.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TCubeTECViewModel(new TCubeTEC(definition, simulationID, deviceID, serialNo)) },
            { TDIEngine.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => new TDIEngineViewModel(new TDIEngine(definition, simulationID, deviceID, serialNo)) }
        };

        /// <summary>
        /// Static so that every thread entering Instance locks the same monitor object.
        /// </summary>
        private static object _instanceLock = new object();

        /// <summary>
        /// Stays null until the first successful Instance call assigns it.
        /// </summary>
        private static DeviceLookup _instance;

        /// <summary>
        /// Returns the shared instance, creating it on first use with a double-checked lock so that
        /// later calls pay no locking cost.
        /// </summary>
        public static DeviceLookup Instance()
        {
            // Fast path: once the instance exists, callers return it without taking the lock.
            if (_instance == null) {
                // Threads that all saw null line up here, one at a time.
                lock (_instanceLock) {
                    // Checked again because another thread may have created the instance while
                    // this one waited for the lock; without this second test two racing threads
                    // would each build a DeviceLookup and the later one would overwrite the first.
                    if (_instance == null) {
                        // Building the instance runs both table initializers; a duplicate key in
                        // either throws here, the assignment does not happen and _instance stays
                        // null, so the next call to Instance tries again and fails the same way.
                        _instance = new DeviceLookup(); 
                    }
                }
            }
            // Every call after the first returns this same object, so the tables, and any edits
            // made through the exposed dictionaries, are shared by all callers.
            return _instance;
        }

        /// <summary>
        /// Exposes the live dictionary rather than a copy, so entries added or removed through it
        /// change what DeviceExists, GetDeviceName and DeviceNameLookup report for every user of
        /// the shared instance.
        /// </summary>
        public Dictionary<GenericDeviceBase.LookupID, ConstructionDefinition> ConstructionDefinitionLookup => _constructionDefinitionLookup;

        /// <summary>
        /// Returns type names for entries whose category and group both pass the flag tests.
        /// HasFlag is true when every bit set in the entry's value is also set in the argument, so
        /// both arguments act as masks. For example, Motor combined with Piezo selects entries of
        /// either category, provided those members are distinct bits. An entry whose value is zero
        /// passes any mask. With no match the result is an empty dictionary, not null.
        /// </summary>
        public Dictionary<GenericDeviceBase.LookupID, string> DeviceNameLookup(ConstructionDefinition.DeviceCatagories catagory, ConstructionDefinition.DeviceGroups @group)
        {
            // Entries are sorted with the default comparer for ConstructionDefinition, then copied
            // into a new Dictionary under their existing keys; since the source keys are already
            // unique, ToDictionary cannot meet a duplicate, and changes to the returned dictionary
            // do not touch the table.
            return _constructionDefinitionLookup
                .Where(item => catagory.HasFlag(item.Value.DeviceCatagory) && @group.HasFlag(item.Value.DeviceGroup))
                .OrderBy(item => item.Value)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value.DeviceName);
        }

        /// <summary>
        /// Exposes the live factory dictionary; a caller that invokes a delegate from it directly
        /// chooses the second argument itself, whereas GetViewModel always passes the lookup key
        /// there.
        /// </summary>
        public Dictionary<GenericDeviceBase.LookupID, System.Func<ConstructionDefinition, GenericDeviceBase.LookupID, long, string, int, GenericDeviceViewModel>> DeviceFactories => _deviceFactories;

        /// <summary>
        /// True only when the key has both a factory and a definition; a key added to just one
        /// table yields false here, even though GetViewModel could still build it.
        /// </summary>
        public bool DeviceExists(GenericDeviceBase.LookupID deviceType)
        {
            // The factory test runs first, and the definition table is consulted only when a
            // factory exists.
            return _deviceFactories.ContainsKey(deviceType) && _constructionDefinitionLookup.ContainsKey(deviceType);
        }

        /// <summary>
        /// Takes a plain int, which compiles only because LookupID declares an implicit conversion
        /// from int; which key a given number becomes is decided by that conversion, in both the
        /// ContainsKey call and the indexer.
        /// </summary>
        public string GetDeviceName(int deviceType)
        {
            // An unknown type gives null rather than an exception, so callers must check the
            // result before using it.
            if (_constructionDefinitionLookup.ContainsKey(deviceType))
            {
                // The indexer cannot miss here because ContainsKey just found the key; used alone
                // it would throw KeyNotFoundException for an unknown type.
                return _constructionDefinitionLookup[deviceType].DeviceName;
            }
            return null;
        }

        /// <summary>
        /// Builds a view model by invoking the key's factory and passing the key itself as the
        /// factory's second argument. The definition comes from the caller, not from
        /// ConstructionDefinitionLookup, so it need not be the table's entry for this key, and only
        /// factories whose model constructor takes a definition use it. The definition table is not
        /// consulted, so DeviceExists is the stricter test.
        /// </summary>
        public GenericDeviceViewModel GetViewModel(ConstructionDefinition definition, GenericDeviceBase.LookupID deviceType, long deviceID, string serialNo, int hardwareRevision)
        {
            // Only the factory table decides whether a view model can be built.
            if (_deviceFactories.ContainsKey(deviceType))
            {
                // The delegate both constructs the model and wraps it, so each call yields a new
                // model and a new view model.
                return _deviceFactories[deviceType].Invoke(definition, deviceType, deviceID, serialNo, hardwareRevision);
            }
            // An unknown key gives null rather than an exception; callers must handle it before
            // using the result.
            return null;
        }
    }
}

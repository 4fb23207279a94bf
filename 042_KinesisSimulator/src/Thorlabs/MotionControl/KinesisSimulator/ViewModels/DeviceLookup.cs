/*
 * Keeps one shared registry of simulated device types, each keyed by a GenericDeviceBase.LookupID.
 * Two tables use the same keys: one holds the ConstructionDefinition for a type (name, group,
 * category and further settings), the other a factory that builds the simulated model and wraps it
 * in its view model. Callers get the shared object from Instance(), can filter names by category
 * and group with DeviceNameLookup, can check with DeviceExists that a key is in both tables, and
 * then pass a definition and identity values to GetViewModel to create a device. Both tables are
 * filled when an instance is constructed, and the code here never changes them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopBrushless;
using Thorlabs.MotionControl.KinesisSimulator.Model.BenchtopDCServo;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels.Devices;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
	/// <summary>
	/// Both tables are instance fields with initializers, so constructing an instance allocates
	/// every ConstructionDefinition and every factory delegate. No device model or view model
	/// exists until GetViewModel invokes a factory.
	/// </summary>
	public class DeviceLookup
	{
		/// <summary>
		/// Stays null until the first call to Instance() completes construction. If building the
		/// tables throws, the field remains null and the next call tries again.
		/// </summary>
		private static DeviceLookup _instance;

		/// <summary>
		/// Creates the shared instance lazily with double-checked locking. Once it exists, later
		/// calls return the same object without taking the lock.
		/// </summary>
		public static DeviceLookup Instance()
		{
			// Fast path: after creation the field is read without entering the lock.
			if (_instance == null)
			{
				// Lets only one thread at a time run the second check and the construction when
				// several threads call Instance() together.
				lock (_instanceLock)
				{
					// Checked again inside the lock because two threads can both see null in the
					// outer check. The first thread to enter constructs the instance; the second
					// then finds the field set and skips creation.
					if (_instance == null)
					{
						// Runs the field initializers for both dictionaries. Collection
						// initializers call Dictionary.Add for each entry, so a repeated key in
						// either table throws ArgumentException. In that case the assignment never
						// happens and the exception propagates out of Instance().
						_instance = new DeviceLookup();
					}					
				}
			}

			return _instance;
		}

		/// <summary>
		/// Static description of each simulated type. Most keys come straight from a model's
		/// DeviceTypeID. Where one hardware ID covers several variants, the key is new LookupID(id,
		/// n) with a distinct second value. For example, 103 with 0, 1 and 2 gives three entries
		/// that share ConstructionDefinition id 103 but have different names and final integers 1,
		/// 2 and 3. Some ids are cast to ushort to build the key. Only those three 103 entries add
		/// a seventh argument, a CommsModeType list of PipeServer and Ethernet.
		/// </summary>
		private readonly Dictionary<GenericDeviceBase.LookupID, ConstructionDefinition> _constructionDefinitionLookup = new Dictionary<GenericDeviceBase.LookupID, ConstructionDefinition>
		{
			{ BenchtopBrushlessBBD203.DeviceTypeID, new ConstructionDefinition(BenchtopBrushlessBBD203.DeviceTypeID, BenchtopBrushlessBBD203.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, null, 3) },
			{ new GenericDeviceBase.LookupID(103, 0), new ConstructionDefinition(103, "BBD301 Motor Controller" , ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, null, 1, new List<SimulationServer.CommsModeType> { SimulationServer.CommsModeType.PipeServer, SimulationServer.CommsModeType.Ethernet}) },
			{ new GenericDeviceBase.LookupID(103, 1), new ConstructionDefinition(103, "BBD302 Motor Controller", ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, null, 2,new List<SimulationServer.CommsModeType> { SimulationServer.CommsModeType.PipeServer, SimulationServer.CommsModeType.Ethernet}) },
			{ new GenericDeviceBase.LookupID(103, 2), new ConstructionDefinition(103, "BBD303 Motor Controller", ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, null, 3, new List<SimulationServer.CommsModeType> { SimulationServer.CommsModeType.PipeServer, SimulationServer.CommsModeType.Ethernet}) },
			{ BenchtopNanoTrak.DeviceTypeID, new ConstructionDefinition(BenchtopNanoTrak.DeviceTypeID, BenchtopNanoTrak.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.NanoTrak, new List<int> { 1,2 }, 0) },
			{ BenchtopDCServoBDC101.DeviceTypeID, new ConstructionDefinition(BenchtopDCServoBDC101.DeviceTypeID, BenchtopDCServoBDC101.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{1,3}, 1) },
			{ BenchtopDCServoBDC103.DeviceTypeID, new ConstructionDefinition(BenchtopDCServoBDC103.DeviceTypeID, BenchtopDCServoBDC103.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{1,3}, 3) },
			{ BenchtopDCServoM30X.DeviceTypeID, new ConstructionDefinition(BenchtopDCServoM30X.DeviceTypeID, BenchtopDCServoM30X.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{1,3}, 1) },
			{ BenchtopDCServoM30XY.DeviceTypeID, new ConstructionDefinition(BenchtopDCServoM30XY.DeviceTypeID, BenchtopDCServoM30XY.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{1,3}, 2) },
			{ BenchtopPiezo1.DeviceTypeID, new ConstructionDefinition(BenchtopPiezo1.DeviceTypeID, BenchtopPiezo1.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Piezo, new List<int>{1,3}, 0) },
			{ BenchtopPiezo3.DeviceTypeID, new ConstructionDefinition(BenchtopPiezo3.DeviceTypeID, BenchtopPiezo3.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Piezo, new List<int>{1,3}, 0) },
			{ BenchtopPrecisionPiezo001.DeviceTypeID, new ConstructionDefinition(BenchtopPrecisionPiezo001.DeviceTypeID, BenchtopPrecisionPiezo001.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Piezo, null, 1) },
			{ BenchtopPrecisionPiezo102.DeviceTypeID, new ConstructionDefinition(BenchtopPrecisionPiezo102.DeviceTypeID, BenchtopPrecisionPiezo102.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Piezo, null, 2) },
			{ BenchtopStepperMotor1.DeviceTypeID, new ConstructionDefinition(BenchtopStepperMotor1.DeviceTypeID, BenchtopStepperMotor1.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{1,3}, 1) },
			{ BenchtopStepperMotor3.DeviceTypeID, new ConstructionDefinition(BenchtopStepperMotor3.DeviceTypeID, BenchtopStepperMotor3.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{1,3}, 3) },
			{ BenchtopVoiceCoil.DeviceTypeID, new ConstructionDefinition(BenchtopVoiceCoil.DeviceTypeID, BenchtopVoiceCoil.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, null, 1) },
			{ IntegratedPrecisionPiezo.DeviceTypeID, new ConstructionDefinition(IntegratedPrecisionPiezo.DeviceTypeID, IntegratedPrecisionPiezo.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Piezo, null, 0) },
			{ new GenericDeviceBase.LookupID((ushort)CageRotator1.DeviceTypeID, 0), new ConstructionDefinition(CageRotator1.DeviceTypeID, CageRotator1.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{3}, 1) },
			{ new GenericDeviceBase.LookupID((ushort)CageRotator2.DeviceTypeID, 1), new ConstructionDefinition(CageRotator2.DeviceTypeID, CageRotator2.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{4}, 1) },
			{ FilterFlipper.DeviceTypeID, new ConstructionDefinition(FilterFlipper.DeviceTypeID, FilterFlipper.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, 0) },
			{ new GenericDeviceBase.LookupID((ushort)LabJack050.DeviceTypeID, 0), new ConstructionDefinition(LabJack050.DeviceTypeID, LabJack050.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, 1) },
			{ new GenericDeviceBase.LookupID((ushort)LabJack050.DeviceTypeID, 1), new ConstructionDefinition(LabJack050.DeviceTypeID, LabJack150.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor,null, 1) },
			{ LabJack490.DeviceTypeID, new ConstructionDefinition(LabJack490.DeviceTypeID, LabJack490.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, 1) },
			{ LongTravelStage.DeviceTypeID, new ConstructionDefinition(LongTravelStage.DeviceTypeID, LongTravelStage.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{1,3,4}, 1) },
			{ KCubeBrushlessMotor.DeviceTypeID, new ConstructionDefinition(KCubeBrushlessMotor.DeviceTypeID, KCubeBrushlessMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{1,2}, 1) },
			{ KCubeDCServo.DeviceTypeID, new ConstructionDefinition(KCubeDCServo.DeviceTypeID, KCubeDCServo.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{1,2}, 1) },
			{ KCubeInertialMotor_1Ch.DeviceTypeID, new ConstructionDefinition(KCubeInertialMotor_1Ch.DeviceTypeID, KCubeInertialMotor_1Ch.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, null, 1) },
			{ KCubeInertialMotor_4Ch.DeviceTypeID, new ConstructionDefinition(KCubeInertialMotor_4Ch.DeviceTypeID, KCubeInertialMotor_4Ch.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, null, 1) },
			{ KCubeLaserDiode.DeviceTypeID, new ConstructionDefinition(KCubeLaserDiode.DeviceTypeID, KCubeLaserDiode.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Other, null, 0) },
			{ KCubeLaserSource.DeviceTypeID, new ConstructionDefinition(KCubeLaserSource.DeviceTypeID, KCubeLaserSource.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Other, null, 0) },
			{ KCubeNanoTrak.DeviceTypeID, new ConstructionDefinition(KCubeNanoTrak.DeviceTypeID, KCubeNanoTrak.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.NanoTrak, null, 0) },
			{ KCubePiezo.DeviceTypeID, new ConstructionDefinition(KCubePiezo.DeviceTypeID, KCubePiezo.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Piezo, null, 0) },
			{ KCubePositionAligner.DeviceTypeID, new ConstructionDefinition(KCubePositionAligner.DeviceTypeID, KCubePositionAligner.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Other, new List<int>{1,2}, 0) },
			{ KCubeSolenoid.DeviceTypeID, new ConstructionDefinition(KCubeSolenoid.DeviceTypeID, KCubeSolenoid.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, null, 0) },
			{ new GenericDeviceBase.LookupID(26, 0), new ConstructionDefinition(26, "KST101 Stepper Drive", ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{3}, 1) },
			{ new GenericDeviceBase.LookupID(26, 1), new ConstructionDefinition(26, "KST201 Stepper Drive", ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{4}, 1) },
			{ KCubeStrainGauge.DeviceTypeID, new ConstructionDefinition(KCubeStrainGauge.DeviceTypeID, KCubeStrainGauge.DeviceTypeName, ConstructionDefinition.DeviceGroups.KCube, ConstructionDefinition.DeviceCatagories.Piezo, null,0) },
			{ KinesisVerticalStage.DeviceTypeID, new ConstructionDefinition(KinesisVerticalStage.DeviceTypeID, KinesisVerticalStage.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, 1) },
			{ new GenericDeviceBase.LookupID((ushort)Polarizer.DeviceTypeID, 0), new ConstructionDefinition(Polarizer.DeviceTypeID, Polarizer2.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, 0) },
			{ new GenericDeviceBase.LookupID((ushort)Polarizer.DeviceTypeID, 1), new ConstructionDefinition(Polarizer.DeviceTypeID, Polarizer3.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Motor, null, 0) },
			{ PositionReadoutEncoder.DeviceTypeID, new ConstructionDefinition(PositionReadoutEncoder.DeviceTypeID, PositionReadoutEncoder.DeviceTypeName, ConstructionDefinition.DeviceGroups.Integrated, ConstructionDefinition.DeviceCatagories.Other, null, 0) },
			{ TCubeBrushlessMotor.DeviceTypeID, new ConstructionDefinition(TCubeBrushlessMotor.DeviceTypeID, TCubeBrushlessMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Motor, null, 1) },
			{ TCubeDCServo.DeviceTypeID, new ConstructionDefinition(TCubeDCServo.DeviceTypeID, TCubeDCServo.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Motor, null, 1) },
			{ TCubeInertialMotor.DeviceTypeID, new ConstructionDefinition(TCubeInertialMotor.DeviceTypeID, TCubeInertialMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Motor, null, 1) },
			{ TCubeLaserDiode.DeviceTypeID, new ConstructionDefinition(TCubeLaserDiode.DeviceTypeID, TCubeLaserDiode.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Other, null, 0) },
			{ TCubeLaserSource.DeviceTypeID, new ConstructionDefinition(TCubeLaserSource.DeviceTypeID, TCubeLaserSource.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Other, null, 0) },
			{ TCubeNanoTrak.DeviceTypeID, new ConstructionDefinition(TCubeNanoTrak.DeviceTypeID, TCubeNanoTrak.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.NanoTrak, null, 0) },
			{ TCubePiezo.DeviceTypeID, new ConstructionDefinition(TCubePiezo.DeviceTypeID, TCubePiezo.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Piezo, null, 0) },
			{ TCubeQuad.DeviceTypeID, new ConstructionDefinition(TCubeQuad.DeviceTypeID, TCubeQuad.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Other, null, 0) },
			{ TCubeSolenoid.DeviceTypeID, new ConstructionDefinition(TCubeSolenoid.DeviceTypeID, TCubeSolenoid.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Motor, null, 0) },
			{ TCubeStepperMotor.DeviceTypeID, new ConstructionDefinition(TCubeStepperMotor.DeviceTypeID, TCubeStepperMotor.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Motor, new List<int>{1,3}, 1) },
			{ TCubeStrainGauge.DeviceTypeID, new ConstructionDefinition(TCubeStrainGauge.DeviceTypeID, TCubeStrainGauge.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Piezo, null, 0) },
			{ TCubeTEC.DeviceTypeID, new ConstructionDefinition(TCubeTEC.DeviceTypeID, TCubeTEC.DeviceTypeName, ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Other, null, 1) },
			{ TDIEngine.DeviceTypeID, new ConstructionDefinition(TDIEngine.DeviceTypeID, TDIEngine.DeviceTypeName, ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Motor, null, 2) }
		};

		/// <summary>
		/// Hands out the live dictionary, not a copy. readonly only fixes the field reference, so a
		/// caller that adds or removes entries changes what DeviceNameLookup and DeviceExists see
		/// for every user of the shared instance.
		/// </summary>
		public Dictionary<GenericDeviceBase.LookupID, ConstructionDefinition> ConstructionDefinitionLookup
		{
			get
			{
				return _constructionDefinitionLookup;
			}
		}

		/// <summary>
		/// Returns the display names of entries whose category and group both fall within the given
		/// flag values. The result is keyed by the same LookupID the other lookups use, so a chosen
		/// name leads straight back to its definition and factory.
		/// </summary>
		public Dictionary<GenericDeviceBase.LookupID, string> DeviceNameLookup(ConstructionDefinition.DeviceCatagories category, ConstructionDefinition.DeviceGroups group )
		{
			// HasFlag is true when every bit of the entry's value is set in the filter, so an
			// entry value of zero passes any filter. With category Motor | Piezo and group KCube,
			// the KCubePiezo entry passes but KCubeLaserDiode (category Other) does not. The
			// default comparer of ConstructionDefinition decides the ordering. ToDictionary builds
			// a new dictionary, which is empty, not null, when nothing matches.
			return _constructionDefinitionLookup.Where((item) => category.HasFlag(item.Value.DeviceCatagory) && group.HasFlag(item.Value.DeviceGroup)).OrderBy((item)=>item.Value).ToDictionary((kvp)=>kvp.Key, (kvp) => kvp.Value.DeviceName);
		}

		//device type -> viewModel
		private readonly Dictionary<GenericDeviceBase.LookupID, Func<ConstructionDefinition, GenericDeviceBase.LookupID, long, string, int, GenericDeviceViewModel>> _deviceFactories = new Dictionary<GenericDeviceBase.LookupID, Func<ConstructionDefinition, GenericDeviceBase.LookupID, long, string, int, GenericDeviceViewModel>>
		{
			{BenchtopBrushlessBBD203.DeviceTypeID, (definition,  simulationID, deviceID, serialNo, hardwareRevision ) => {
				// Each factory receives the caller's definition, the LookupID (named simulationID
				// here), the device ID, the serial number and the hardware revision. It builds the
				// matching model and wraps it in a view model. Every lambda has the same
				// parameters, but each model constructor takes only some of them. This one, like
				// the other brushless benchtop entries, uses the definition and ignores the
				// hardware revision.
				return new BenchtopBrushlessMotorViewModel(new BenchtopBrushlessBBD203(definition, simulationID, deviceID, serialNo));
			}},
			{new GenericDeviceBase.LookupID(103, 0), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// The three 103-based keys share BenchtopBrushlessMotorViewModel and differ only
				// in the model class. They match the three 103 entries in the definition table one
				// for one.
				return new BenchtopBrushlessMotorViewModel(new BenchtopBrushlessBBD301(definition, simulationID, deviceID, serialNo));
			}},
			{new GenericDeviceBase.LookupID(103, 1), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new BenchtopBrushlessMotorViewModel(new BenchtopBrushlessBBD302(definition, simulationID, deviceID, serialNo));
			}},
			{new GenericDeviceBase.LookupID(103, 2), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new BenchtopBrushlessMotorViewModel(new BenchtopBrushlessBBD303(definition, simulationID, deviceID, serialNo));
			}},
            {BenchtopDCServoBDC101.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) =>
            {
                // The DC servo models take the hardware revision as a fifth argument, so the value
                // given to GetViewModel reaches the model here.
                return new BenchtopDCServoViewModel(new BenchtopDCServoBDC101(definition, simulationID, deviceID, serialNo, hardwareRevision));
            }},
            {BenchtopDCServoBDC103.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) =>
            {
                return new BenchtopDCServoViewModel(new BenchtopDCServoBDC103(definition, simulationID, deviceID, serialNo, hardwareRevision));
            }},
			{BenchtopDCServoM30X.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) =>
			{
				return new BenchtopDCServoViewModel(new BenchtopDCServoM30X(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{BenchtopDCServoM30XY.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) =>
			{
				return new BenchtopDCServoViewModel(new BenchtopDCServoM30XY(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{BenchtopNanoTrak.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => {
				// This model constructor takes no definition. The lambda accepts the definition
				// and drops it, so the ConstructionDefinition has no effect on this device through
				// this path.
				return new BenchtopNanoTrakViewModel(new BenchtopNanoTrak(simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{BenchtopPiezo1.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision) => {
				return new BenchtopPiezoViewModel(new BenchtopPiezo1(simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{BenchtopPiezo3.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new BenchtopPiezoViewModel(new BenchtopPiezo3(simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{BenchtopPrecisionPiezo001.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// The precision piezo models take the definition but not the hardware revision,
				// which is the reverse of BenchtopPiezo1 and BenchtopPiezo3 above.
				return new BenchtopPiezoViewModel(new BenchtopPrecisionPiezo001(definition, simulationID, deviceID, serialNo));
			}},
			{BenchtopPrecisionPiezo102.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new BenchtopPiezoViewModel(new BenchtopPrecisionPiezo102(definition, simulationID, deviceID, serialNo));
			}},
			{BenchtopStepperMotor1.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new BenchtopStepperMotorViewModel(new BenchtopStepperMotor1(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{BenchtopStepperMotor3.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new BenchtopStepperMotorViewModel(new BenchtopStepperMotor3(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{BenchtopVoiceCoil.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new BenchtopVoiceCoilViewModel(new BenchtopVoiceCoil(definition, simulationID, deviceID, serialNo));
			}},
			{IntegratedPrecisionPiezo.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hradwareRevision ) => {
				// IntegratedPrecisionPiezo is built from the key, device ID and serial number
				// only. Both the definition and the hardware revision are dropped.
				return new IntegratedPrecisionPiezoViewModel(new IntegratedPrecisionPiezo(simulationID, deviceID, serialNo));
			}},
			{new GenericDeviceBase.LookupID((ushort)CageRotator1.DeviceTypeID, 0), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// Cage rotator keys wrap the cast DeviceTypeID in a new LookupID with second value
				// 0 or 1. This matches the definition table's expression, so both tables hold the
				// same key.
				return new CageRotatorViewModel(new CageRotator1(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{new GenericDeviceBase.LookupID((ushort)CageRotator2.DeviceTypeID, 1), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new CageRotatorViewModel(new CageRotator2(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{FilterFlipper.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new FilterFlipperViewModel(new FilterFlipper(simulationID, deviceID, serialNo));
			}},
			{new GenericDeviceBase.LookupID((ushort)LabJack050.DeviceTypeID, 0), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// Both LabJack keys use LabJack050.DeviceTypeID and differ only in the second
				// value. Value 0 builds a LabJack050 model; value 1 builds a LabJack150 model.
				return new LabJackViewModel(new LabJack050(definition, simulationID, deviceID, serialNo));
			}},
			{new GenericDeviceBase.LookupID((ushort)LabJack050.DeviceTypeID, 1), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// In the definition table this key's name also comes from LabJack150, although its
				// id comes from LabJack050.
				return new LabJackViewModel(new LabJack150(definition, simulationID, deviceID, serialNo));
			}},
			{LabJack490.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new LabJackViewModel(new LabJack490(definition, simulationID, deviceID, serialNo));
			}},
			{LongTravelStage.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new LongTravelStageViewModel(new LongTravelStage(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{KCubeBrushlessMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// The K-Cube brushless and DC servo models take all five arguments, including the
				// definition and the hardware revision.
				return new KCubeBrushlessMotorViewModel(new KCubeBrushlessMotor(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{KCubeDCServo.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new KCubeDCServoViewModel(new KCubeDCServo(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{KCubeInertialMotor_1Ch.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// The K-Cube inertial motor, laser, NanoTrak, piezo, solenoid and strain gauge
				// models are built from the key, device ID and serial number only.
				return new KCubeInertialMotorViewModel(new KCubeInertialMotor_1Ch(simulationID, deviceID, serialNo));
			}},
			{KCubeInertialMotor_4Ch.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new KCubeInertialMotorViewModel(new KCubeInertialMotor_4Ch(simulationID, deviceID, serialNo));
			}},
			{KCubeLaserDiode.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new KCubeLaserDiodeViewModel(new KCubeLaserDiode(simulationID, deviceID, serialNo));
			}},
			{KCubeLaserSource.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new KCubeLaserSourceViewModel(new KCubeLaserSource(simulationID, deviceID, serialNo));
			}},
			{KCubeNanoTrak.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new KCubeNanoTrakViewModel(new KCubeNanoTrak(simulationID, deviceID, serialNo));
			}},
			{KCubePiezo.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new KCubePiezoViewModel(new KCubePiezo(simulationID, deviceID, serialNo));
			}},
			{KCubePositionAligner.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// The position aligner takes the hardware revision but not the definition.
				return new KCubePositionAlignerViewModel(new KCubePositionAligner(simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{KCubeSolenoid.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new KCubeSolenoidViewModel(new KCubeSolenoid(simulationID, deviceID, serialNo));
			}},
			{new GenericDeviceBase.LookupID(26, 0), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// Key LookupID(26, 0) builds KCubeStepperMotor1 and (26, 1) builds
				// KCubeStepperMotor2, and both are shown in KCubeStepperMotorViewModel. A request
				// for (26, 2) has no entry here, so GetViewModel returns null for it.
				return new KCubeStepperMotorViewModel(new KCubeStepperMotor1(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{new GenericDeviceBase.LookupID(26, 1), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new KCubeStepperMotorViewModel(new KCubeStepperMotor2(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{KCubeStrainGauge.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new KCubeStrainGaugeViewModel(new KCubeStrainGauge(simulationID, deviceID, serialNo));
			}},
			{KinesisVerticalStage.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new KinesisVerticalStageViewModel(new KinesisVerticalStage(definition, simulationID, deviceID, serialNo));
			}},
			{new GenericDeviceBase.LookupID((ushort)Polarizer.DeviceTypeID, 0), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// Polarizer keys use Polarizer.DeviceTypeID but build Polarizer2 for second value
				// 0 and Polarizer3 for 1. This matches the names the definition table takes from
				// those two classes.
				return new PolarizerViewModel(new Polarizer2(simulationID, deviceID, serialNo));
			}},
			{new GenericDeviceBase.LookupID((ushort)Polarizer.DeviceTypeID, 1), (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new PolarizerViewModel(new Polarizer3(simulationID, deviceID, serialNo));
			}},
			{PositionReadoutEncoder.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new PositionReadoutEncoderViewModel(new PositionReadoutEncoder(simulationID, deviceID, serialNo));
			}},
			{TCubeBrushlessMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubeBrushlessMotorViewModel(new TCubeBrushlessMotor(definition, simulationID, deviceID, serialNo));
			}},
			{TCubeDCServo.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubeDCServoViewModel(new TCubeDCServo(definition, simulationID, deviceID, serialNo));
			}},
			{TCubeInertialMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubeInertialMotorViewModel(new TCubeInertialMotor(simulationID, deviceID, serialNo));
			}},
			{TCubeLaserDiode.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubeLaserDiodeViewModel(new TCubeLaserDiode(simulationID, deviceID, serialNo));
			}},
			{TCubeLaserSource.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubeLaserSourceViewModel(new TCubeLaserSource(simulationID, deviceID, serialNo));
			}},
			{TCubeNanoTrak.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubeNanoTrakViewModel(new TCubeNanoTrak(simulationID, deviceID, serialNo));
			}},
			{TCubePiezo.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubePiezoViewModel(new TCubePiezo(simulationID, deviceID, serialNo));
			}},
			{TCubeQuad.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubeQuadViewModel(new TCubeQuad(simulationID, deviceID, serialNo));
			}},
			{TCubeSolenoid.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubeSolenoidViewModel(new TCubeSolenoid(simulationID, deviceID, serialNo));
			}},
			{TCubeStepperMotor.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				// Among the T-Cube entries, only the stepper motor passes the hardware revision to
				// its model.
				return new TCubeStepperMotorViewModel(new TCubeStepperMotor(definition, simulationID, deviceID, serialNo, hardwareRevision));
			}},
			{TCubeStrainGauge.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubeStrainGaugeViewModel(new TCubeStrainGauge(simulationID, deviceID, serialNo));
			}},
			{TCubeTEC.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevision ) => {
				return new TCubeTECViewModel(new TCubeTEC(definition, simulationID, deviceID, serialNo));
			}},
			{TDIEngine.DeviceTypeID, (definition, simulationID, deviceID, serialNo, hardwareRevison) => {
				// TDIEngine uses the definition but ignores the hardware revision. Its definition
				// places it in the Benchtop group.
				return new TDIEngineViewModel(new TDIEngine(definition, simulationID, deviceID, serialNo));
			}}
		};

		/// <summary>
		/// True only when the key is present in both tables, so a type registered in just one of
		/// them is reported as missing. The two initializers build their keys with the same
		/// expressions, which is what keeps them aligned.
		/// </summary>
		public bool DeviceExists(GenericDeviceBase.LookupID deviceType)
		{
			return _deviceFactories.ContainsKey(deviceType) && _constructionDefinitionLookup.ContainsKey(deviceType);
		}

		/// <summary>
		/// Builds the view model for deviceType by invoking its factory. The caller supplies the
		/// definition rather than it being looked up here, so nothing checks that it belongs to
		/// deviceType. For example, LookupID(103, 1) runs the BBD302 factory and returns a
		/// BenchtopBrushlessMotorViewModel around a BenchtopBrushlessBBD302 built from definition,
		/// deviceType, deviceID and serialNo. In that case hardwareRevision is unused.
		/// </summary>
		public GenericDeviceViewModel GetViewModel(ConstructionDefinition definition, GenericDeviceBase.LookupID deviceType, long deviceID, string serialNo, int hardwareRevision)
		{
			// Unlike DeviceExists, this checks only the factory table, so a key that has a factory
			// but no definition entry still produces a view model.
			if (_deviceFactories.ContainsKey(deviceType))
			{
				// deviceType fills the slot the factories call simulationID, so the model receives
				// the lookup key itself. Exceptions thrown by a model or view-model constructor
				// are not caught and reach the caller.
				return _deviceFactories[deviceType].Invoke(definition, deviceType, deviceID, serialNo, hardwareRevision);
			}
			else
			{
				//handle unknown device type
				return null;
			}
		}

		/// <summary>
		/// A static field initializer runs when the type is initialized, before any static method
		/// executes. The lock object therefore exists when Instance() first runs, even though it is
		/// declared last.
		/// </summary>
		private static object _instanceLock = new object();
	}
}

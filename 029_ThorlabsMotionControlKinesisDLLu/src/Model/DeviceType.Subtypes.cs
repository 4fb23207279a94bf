/*
 * Specialised device types that extend the base file list with shared generic assemblies chosen by
 * project type. Motor, Piezo and NanoTrak types each call the base AddCommonFiles first. They then
 * add their family's generic CLI DLL for .Net and LabView without UI, or both the CLI and UI DLLs
 * for WinForms, WPF and LabView with UI, and nothing extra for C/C++, Matlab or Python.
 * ModularType instead runs BuildFileList of each dependency into the same set, so one rack entry
 * pulls in the files of several other device types.
 */
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.DLLutility.Model
{
    public class MotorType : DeviceType
    {
        /// <summary>
        /// Because the target is a HashSet, a name contributed by several motor devices in one
        /// selection appears only once in it.
        /// </summary>
        private const string MotorCLIDLL = "Thorlabs.MotionControl.GenericMotorCLI.dll";
        private const string MotorUIDLL = "Thorlabs.MotionControl.GenericMotorUI.dll";

        public MotorType(string name, string deviceDll, string deviceClidll, string deviceUidll) : base(name, deviceDll, deviceClidll, deviceUidll)
        {
        }

        protected override void AddCommonFiles(DLLCopyUtility.ProjectTypes projectType, HashSet<string> fileCollection)
        {
            base.AddCommonFiles(projectType, fileCollection);

            // CPP, MatLab and Python fall to default and get only the base files.
            switch (projectType)
            {
                case DLLCopyUtility.ProjectTypes.WinForms:
                case DLLCopyUtility.ProjectTypes.WPF:
                case DLLCopyUtility.ProjectTypes.LabViewUI:
                    AddFileToCollection(MotorCLIDLL, fileCollection);
                    AddFileToCollection(MotorUIDLL, fileCollection);
                    break;
                case DLLCopyUtility.ProjectTypes.Net:
                case DLLCopyUtility.ProjectTypes.LabView:
                    AddFileToCollection(MotorCLIDLL, fileCollection);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Same pattern as MotorType with the generic piezo DLLs; the piezo, precision piezo and strain
    /// gauge entries in DeviceTypeCollection use it.
    /// </summary>
    public class PiezoType : DeviceType
    {
        private const string PiezoCLIDLL = "Thorlabs.MotionControl.GenericPiezoCLI.dll";
        private const string PiezoUIDLL = "Thorlabs.MotionControl.GenericPiezoUI.dll";

        public PiezoType(string name, string deviceDll, string deviceClidll, string deviceUidll) : base(name, deviceDll, deviceClidll, deviceUidll)
        {
        }

        protected override void AddCommonFiles(DLLCopyUtility.ProjectTypes projectType, HashSet<string> fileCollection)
        {
            base.AddCommonFiles(projectType, fileCollection);

            switch (projectType)
            {
                case DLLCopyUtility.ProjectTypes.WinForms:
                case DLLCopyUtility.ProjectTypes.WPF:
                case DLLCopyUtility.ProjectTypes.LabViewUI:
                    AddFileToCollection(PiezoCLIDLL, fileCollection);
                    AddFileToCollection(PiezoUIDLL, fileCollection);
                    break;
                case DLLCopyUtility.ProjectTypes.Net:
                case DLLCopyUtility.ProjectTypes.LabView:
                    AddFileToCollection(PiezoCLIDLL, fileCollection);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Used by the benchtop, KCube and TCube NanoTrak entries, and reached as a dependency of every
    /// modular rack entry.
    /// </summary>
    public class NanoTrakType : DeviceType
    {
        private const string NanoTrakCLIDLL = "Thorlabs.MotionControl.GenericNanoTrakCLI.dll";
        private const string NanoTrakUIDLL = "Thorlabs.MotionControl.GenericNanoTrakUI.dll";
        public NanoTrakType(string name, string deviceDll, string deviceClidll, string deviceUidll) : base(name, deviceDll, deviceClidll, deviceUidll)
        {
        }

        protected override void AddCommonFiles(DLLCopyUtility.ProjectTypes projectType, HashSet<string> fileCollection)
        {
            base.AddCommonFiles(projectType, fileCollection);

            switch (projectType)
            {
                case DLLCopyUtility.ProjectTypes.WinForms:
                case DLLCopyUtility.ProjectTypes.WPF:
                case DLLCopyUtility.ProjectTypes.LabViewUI:
                    AddFileToCollection(NanoTrakCLIDLL, fileCollection);
                    AddFileToCollection(NanoTrakUIDLL, fileCollection);
                    break;
                case DLLCopyUtility.ProjectTypes.Net:
                case DLLCopyUtility.ProjectTypes.LabView:
                    AddFileToCollection(NanoTrakCLIDLL, fileCollection);
                    break;
                default:
                    break;
            }

        }
    }

    public class ModularType : DeviceType
    {
        /// <summary>
        /// Held by reference, not copied: DeviceTypeCollection passes one list to all three modular
        /// entries, so changing that list changes all three.
        /// </summary>
        private List<DeviceType> _dependencyTypes;

        public ModularType(string name, string deviceDll, string deviceClidll, string deviceUidll, List<DeviceType> dependencyTypes) : base(name, deviceDll, deviceClidll, deviceUidll)
        {
            this._dependencyTypes = dependencyTypes;
        }

        protected override void AddCommonFiles(DLLCopyUtility.ProjectTypes projectType, HashSet<string> fileCollection)
        {
            base.AddCommonFiles(projectType, fileCollection);

            // Each dependency must be non-null or the BuildFileList call throws; the names looked
            // up in DeviceTypeCollection all exist, so the list built there holds three real
            // entries.
            foreach (var device in _dependencyTypes)
            {
                device.BuildFileList(projectType, fileCollection);
            }
        }
    }
}

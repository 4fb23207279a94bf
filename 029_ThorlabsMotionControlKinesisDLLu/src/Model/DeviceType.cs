/*
 * Describes one device kind by its display name and three base file names, and turns it into the
 * file names to copy for a chosen project type. BuildFileList first calls AddCommonFiles for the
 * shared manager and support libraries, then adds the device's own files with the extensions that
 * project type needs. Every name goes into a HashSet owned by the caller, so building lists for
 * several devices into one set yields each shared file only once.
 */
using System.Collections.Generic;
using static Thorlabs.MotionControl.Kinesis.DLLutility.Model.DLLCopyUtility;

namespace Thorlabs.MotionControl.Kinesis.DLLutility.Model
{
    /// <summary>
    /// Defines a single DeviceType
    /// </summary>
    public class DeviceType
    {
        /// <summary>
        /// Shared library names; which of these are added depends on the project type in
        /// AddCommonFiles.
        /// </summary>
        const string DeviceManagerDLL = "Thorlabs.MotionControl.DeviceManager.dll";
        const string DeviceManagerCLIDLL = "Thorlabs.MotionControl.DeviceManagerCLI.dll";
        const string DeviceManagerUIDLL = "Thorlabs.MotionControl.DeviceManagerUI.dll";
        const string ControlsDLL = "Thorlabs.MotionControl.Controls.dll";
        const string PrivateInternalDLL = "Thorlabs.MotionControl.PrivateInternal.dll";

        public string DisplayName { get; private set; }
        public string DeviceUIDLL { get; private set; }
        public string DeviceCLIDLL { get; private set; }
        public string DeviceDLL { get; private set; }

        /// <summary>
        /// The device names are base names without an extension; BuildFileList appends ".dll", ".h"
        /// or ".lib" to them.
        /// </summary>
        public DeviceType(string name, string deviceDll, string deviceClidll, string deviceUidll)
        {
            DisplayName = name;
            DeviceUIDLL = deviceUidll;
            DeviceCLIDLL = deviceClidll;
            DeviceDLL = deviceDll;
        }

        /// <summary>
        /// .NET support libraries, added for Net, LabView, WPF, WinForms and LabViewUI projects but
        /// not for CPP, MatLab or Python.
        /// </summary>
        private List<string> CommonNetDLLs = new List<string>{
            "Thorlabs.MotionControl.Tools.Common.dll",
            "Thorlabs.MotionControl.Tools.Logging.dll",
            "Thorlabs.MotionControl.Tools.WPF.dll",
            "Thorlabs.MotionControl.Tools.WPF.UI.dll",
            "Xceed.Wpf.Toolkit.dll"};

        /// <summary>
        /// The device manager DLL is added for every project type, including any type not named in
        /// the switch. Being virtual, a derived type can override which common files are added.
        /// </summary>
        protected virtual void AddCommonFiles(ProjectTypes projectType, HashSet<string> fileCollection)
        {
            AddFileToCollection(DeviceManagerDLL, fileCollection);
            switch (projectType)
            {
                case ProjectTypes.CPP:
                case ProjectTypes.MatLab:
                case ProjectTypes.Python:
                    break;
                // Net and LabView get the CLI manager layer without the UI manager or the Controls
                // DLL.
                case ProjectTypes.Net:
                case ProjectTypes.LabView:
                    AddFileToCollection(DeviceManagerCLIDLL, fileCollection);
                    AddFileToCollection(PrivateInternalDLL, fileCollection);
                    foreach (var item in CommonNetDLLs)
                        AddFileToCollection(item, fileCollection);
                    break;
                // WPF adds the UI manager but, unlike WinForms and LabViewUI, not the Controls
                // DLL.
                case ProjectTypes.WPF:
                    AddFileToCollection(DeviceManagerCLIDLL, fileCollection);
                    AddFileToCollection(DeviceManagerUIDLL, fileCollection);
                    AddFileToCollection(PrivateInternalDLL, fileCollection);
                    foreach (var item in CommonNetDLLs)
                        AddFileToCollection(item, fileCollection);
                    break;
                case ProjectTypes.WinForms:
                case ProjectTypes.LabViewUI:
                    AddFileToCollection(DeviceManagerCLIDLL, fileCollection);
                    AddFileToCollection(DeviceManagerUIDLL, fileCollection);
                    AddFileToCollection(PrivateInternalDLL, fileCollection);
                    AddFileToCollection(ControlsDLL, fileCollection);
                    foreach (var item in CommonNetDLLs)
                        AddFileToCollection(item, fileCollection);
                    break;
            }
        }
        /// <summary>
        /// Example: for DeviceDLL "X" and CPP, the set gains the device manager DLL plus "X.dll",
        /// "X.h" and "X.lib"; for Python it gains only the device manager DLL and "X.dll".
        /// </summary>
        public void BuildFileList(ProjectTypes projectType, HashSet<string> fileCollection)
        {
            AddCommonFiles(projectType, fileCollection);
            // The native device DLL is added for every project type, before the type-specific
            // files.
            AddFileToCollection(DeviceDLL + ".dll", fileCollection);
            switch (projectType)
            {
                case ProjectTypes.CPP:
                case ProjectTypes.MatLab:
                    AddFileToCollection(DeviceDLL + ".h", fileCollection);
                    AddFileToCollection(DeviceDLL + ".lib", fileCollection);
                    break;
                case ProjectTypes.Net:
                case ProjectTypes.LabView:
                    AddFileToCollection(DeviceCLIDLL + ".dll", fileCollection);
                    break;
                case ProjectTypes.WinForms:
                case ProjectTypes.WPF:
                case ProjectTypes.LabViewUI:
                    AddFileToCollection(DeviceCLIDLL + ".dll", fileCollection);
                    AddFileToCollection(DeviceUIDLL + ".dll", fileCollection);
                    break;
            }
        }

        /// <summary>
        /// HashSet.Add leaves the set unchanged for a name already present, so repeated names from
        /// several devices are harmless.
        /// </summary>
        protected void AddFileToCollection(string file, HashSet<string> fileCollection)
        {
            fileCollection.Add(file);
        }
    }
}

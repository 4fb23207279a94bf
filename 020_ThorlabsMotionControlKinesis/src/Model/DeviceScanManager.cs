/*
 * Runs a diagnostic scan on a device as it is added, writing the start, every issue found, each
 * fix result and completion to the default event log under the name "Device Scan". AddDevice looks
 * the device up in DeviceModel, scans its core device and also its channel device when that is a
 * separate object, and only non-simulated devices that implement IDeviceScanning are actually
 * scanned. Found issues are fixed only when automatic fixing is requested and the issue offers a
 * fix.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model {
    public class DeviceScanManager : IDisposable {
        private const string ExternalDisplayName = "Device Scan";
        private const string STATUSMSG_Start = "Device scan started";
        private const string STATUSMSG_Finish = "Device scan complete";
        private const string STATUSMSG_Aborted = "Device scan aborted";
        private const string STATUSMSG_IssueDetected = "Issue detected";
        private const string STATUSMSG_IssueResolved = "Issue resolved";
        private const string STATUSMSG_IssueUnresolved = "Unable to resolve issue";

        #region Private instance variables...

        private EventLogger _eventLogger;
        private HashSet<DeviceReference> __deviceReferences = new HashSet<DeviceReference>();
        #endregion

        #region Structors...

        public DeviceScanManager() { }

        /// <summary>
        /// Only drops the logger reference given to Initialize.
        /// </summary>
        public void Dispose() {
            _eventLogger = null;
        }
        #endregion

        #region Controller Lifecycle...

        public void Initialize(EventLogger eventLogger) {
            _eventLogger = eventLogger;            
        }
        #endregion

        #region Public Methods...

        /// <summary>
        /// A null reference is ignored; AddDevice always asks for automatic fixes.
        /// </summary>
        public void AddDevice(DeviceReference deviceReference) {
            if (deviceReference == null)
                return;

            StartDeviceScan(deviceReference, true);
        }

        public void RemoveDevice(DeviceReference deviceReference) {
        }
        #endregion

        #region Private Methods...

        /// <summary>
        /// Returns quietly if the device is not open in DeviceModel. The caption name comes from
        /// the core device and is reused for the channel device's scan.
        /// </summary>
        private void StartDeviceScan(DeviceReference deviceReference, bool automaticallyFixErrors) {            
            GenericDeviceHolder.GenericDevice device = DeviceModel.Instance[deviceReference];
            if (device == null || device.CoreDevice == null)
                return;
            string deviceName = device.CoreDevice.DeviceName;
            StartDeviceScan(deviceName, automaticallyFixErrors, DeviceModel.Instance[deviceReference].CoreDevice as ThorlabsGenericCoreDeviceCLI);
            if (device.Device != device.CoreDevice) {
                StartDeviceScan(deviceName, automaticallyFixErrors, DeviceModel.Instance[deviceReference].Device as ThorlabsGenericCoreDeviceCLI);
            }
        }

        /// <summary>
        /// The cast yields null for a device that is not a Thorlabs core device, which is skipped
        /// like a simulated one.
        /// </summary>
        private void StartDeviceScan(string deviceName, bool automaticallyFixErrors, ThorlabsGenericCoreDeviceCLI thorlabsGenericCoreDeviceCLI) {
            if(thorlabsGenericCoreDeviceCLI == null || thorlabsGenericCoreDeviceCLI.IsSimulation)
                return;
            StartDeviceScan(deviceName, thorlabsGenericCoreDeviceCLI.DeviceID, thorlabsGenericCoreDeviceCLI as IDeviceScanning, automaticallyFixErrors);
        }

        /// <summary>
        /// The caption combines name and ID; for a device named Stage with ID 12345678 the start
        /// line reads "Stage (S/N 12345678): Device scan started".
        /// </summary>
        private void StartDeviceScan(string deviceName, string deviceID, IDeviceScanning deviceScanning, bool automaticallyFixErrors) {
            if (deviceScanning == null)
                return;
            List<DeviceScanIssue> issueList = new List<DeviceScanIssue>();

            string captionText = $"{deviceName} (S/N {deviceID})";
            EventLogManager.DefaultLogger.RecordInfo(ExternalDisplayName, $"{captionText}: {STATUSMSG_Start}");
            // A false result from CheckForIssues logs an abort and returns, so no completion
            // message follows.
            if(!deviceScanning.CheckForIssues(ref issueList)) {
                EventLogManager.DefaultLogger.RecordWarning(ExternalDisplayName, captionText, STATUSMSG_Aborted);
                return;
            }
            // Without automatic fixing, found issues are not logged at all and the scan goes
            // straight to its completion message.
            if (issueList != null && issueList.Count > 0 && automaticallyFixErrors) {
                foreach (DeviceScanIssue scanIssue in issueList) {
                    EventLogManager.DefaultLogger.RecordWarning(ExternalDisplayName, captionText, $"{STATUSMSG_IssueDetected} (\"{scanIssue.Description}\")");
                    // Short-circuit: FixIssue is called only when a fix is offered; an issue with
                    // no fix, or a fix that returns false, is logged as unresolved.
                    if (scanIssue.AutomaticFixAvailable && deviceScanning.FixIssue(scanIssue)) {
                        EventLogManager.DefaultLogger.RecordInfo(ExternalDisplayName, $"{captionText}: {STATUSMSG_IssueResolved} (\"{scanIssue.Description}\")");
                    }
                    else {
                        EventLogManager.DefaultLogger.RecordError(ExternalDisplayName, captionText, $"{STATUSMSG_IssueUnresolved} (\"{scanIssue.Description}\")");
                    }
                }
            }

            EventLogManager.DefaultLogger.RecordInfo(ExternalDisplayName, $"{captionText}: {STATUSMSG_Finish}");
            issueList?.Clear();
            issueList = null;
        }
        #endregion
    }
}

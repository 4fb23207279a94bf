namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The interface to provide custom scanning for local ThorlabsDotNetCommandInterface.dll path
    /// </summary>
    public interface IDeviceScanning
    {
        /// <summary>
        /// Checks the specified detected issues.  Called from each specific controller during DeviceScan.Check()
        /// </summary>
        /// <param name="detectedIssues">The detected issues.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        bool CheckForIssues(ref List<DeviceScanIssue> detectedIssues);

        /// <summary>
        /// Fixes the verified detected issue.  This should be called from within DeviceScan.Check(), but an option may be given in the UI to allow for user control
        /// </summary>
        /// <param name="detectedIssue">The detected issue.</param>
        /// <returns>returns true if fixed the given issue successfully</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool FixIssue(DeviceScanIssue detectedIssue);
    }
}

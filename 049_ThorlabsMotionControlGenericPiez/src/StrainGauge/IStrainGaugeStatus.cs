/*
 * Read-only strain gauge status: the reading, its display mode, raw status bits and zeroing flags.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge
{
    using System.Runtime.InteropServices;

    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    #region StrainGaugeInterface
    public interface IStrainGaugeStatus
    {
        decimal Reading { get; }

        /// <summary>
        /// Uses the same TSGDisplayModes enum that SetDisplayMode takes.
        /// </summary>
        DisplayModeSettings.TSGDisplayModes ReadingMode { get; }

        uint Status { get; }

        bool IsZeroed { [return: MarshalAs(UnmanagedType.U1)] get; }

        bool IsZeroing { [return: MarshalAs(UnmanagedType.U1)] get; }
    }
    #endregion
}

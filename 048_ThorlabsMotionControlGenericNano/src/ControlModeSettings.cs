/*
 * Exposes fields of native NanoTrak settings blocks as managed properties by reading and writing
 * raw memory through pointers. Each wrapper resolves its data block pointers once, in the
 * constructor, through Module1. Every property then dereferences those pointers directly, so the
 * native item must outlive the wrapper; nothing here frees it.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    /// <summary>
    /// Wrapper for the CControlModeSettingsItem::CControlModeSettings union.
    /// </summary>
    public partial class ControlModeSettings
    {
        unsafe readonly Thorlabs.MotionControl.GenericNanoTrak.CControlModeSettingsItem* _pSettings;
        unsafe readonly Thorlabs.MotionControl.GenericNanoTrak.CControlModeSettingsItem.CControlModeSettings* _pData;

        #region Constructors

        /// <summary>
        /// Resolves the union pointer once, so later property access uses the block found at
        /// construction and never queries Module1 again.
        /// </summary>
        public unsafe ControlModeSettings(Thorlabs.MotionControl.GenericNanoTrak.CControlModeSettingsItem* pSettings)
        {
            _pSettings = pSettings;
            _pData = Module1.GetControlModeData(pSettings);
        }

        /// <summary>
        /// Does the same as the pointer overload for callers holding an IntPtr. IntPtr.Zero reaches
        /// Module1.GetControlModeData as a null item pointer.
        /// </summary>
        public unsafe ControlModeSettings(System.IntPtr pSettings)
        {
            var p = pSettings.ToPointer();

            _pSettings = (Thorlabs.MotionControl.GenericNanoTrak.CControlModeSettingsItem*)p;
            _pData = Module1.GetControlModeData((Thorlabs.MotionControl.GenericNanoTrak.CControlModeSettingsItem*)p);
        }

        #endregion

        #region Properties

        public unsafe bool Chan1Enable
        {
            // Reads and writes only the first byte of the union, as a bool.
            get { return *(bool*)_pData; }
            set { *(bool*)_pData = value; }
        }
        #endregion

        #region Nested types
        public enum NanoTrakControlModeTypes
        {
            [StringValue("Open loop")]
            OpenLoop = 1,
            [StringValue("Close loop")]
            CloseLoop = 2,
        }
        #endregion
    }

    /// <summary>
    /// Wrapper for the CTrackingSettingsItem settings.
    /// </summary>
    public partial class TrackingSettings
    {
        unsafe readonly Thorlabs.MotionControl.GenericNanoTrak.CTrackingSettingsItem* _pSettings;
        unsafe readonly Thorlabs.MotionControl.GenericNanoTrak.CTrackingSettingsItem.CTrackingCircleSettings* _pCircleData;
        unsafe readonly Thorlabs.MotionControl.GenericNanoTrak.CTrackingSettingsItem.CTrackingMiscSettings* _pMiscData;

        #region Constructors

        public unsafe TrackingSettings(Thorlabs.MotionControl.GenericNanoTrak.CTrackingSettingsItem* pSettings)
        {
            _pSettings = pSettings;
            _pCircleData = Module1.GetCircleSettingsData(pSettings);
            _pMiscData = Module1.GetMiscSettingsData(pSettings);
        }

        #endregion

        #region Properties
        public unsafe double UserDiameter
        {
            // Reads and writes the first eight bytes of the circle block as a double.
            get { return *(double*)_pCircleData; }
            set { *(double*)_pCircleData = value; }
        }

        public unsafe int LoopGain
        {
            // Reads and writes the first four bytes of the misc block as a 32-bit int.
            get { return *(int*)_pMiscData; }
            set { *(int*)_pMiscData = value; }
        }
        #endregion

    }
}

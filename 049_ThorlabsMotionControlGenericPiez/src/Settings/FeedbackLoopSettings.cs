using Thorlabs.MotionControl.GenericPiezo;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    /// <summary>
    /// Device snapshot for Feedback Loop Settings
    /// </summary>
    public partial class FeedbackLoopSettings
    {
        /// <summary>
        /// Pointer reference to the feedback loop settings
        /// </summary>
        private unsafe CFeedbackLoopSettingsItem* _pSettings;
        /// <summary>
        /// Cached once from the item's pData in the constructor; the property reads and writes go
        /// straight to that native block, so no copy is kept.
        /// </summary>
        private unsafe CFeedbackLoopSettingsItem.CFeedbackLoopSettings* _pData;

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedbackLoopSettings"/> class.
        /// </summary>
        /// <param name="pSettings">The pSettings pointer reference.</param>
        public unsafe FeedbackLoopSettings(CFeedbackLoopSettingsItem* pSettings)
        {
            _pSettings = pSettings;
            _pData =  (CFeedbackLoopSettingsItem.CFeedbackLoopSettings*)_pSettings->pData;
        }

        /// <summary>
        /// Gets or sets the proportional index.
        /// </summary>
        /// <value>The proportional index.</value>
        public unsafe int ProportionalIndex
        {
            get { return _pData->proportionalIndex; }
            // The value is narrowed to short; anything outside the short range wraps silently
            // instead of throwing.
            set { _pData->proportionalIndex = (short) value; }
        }

        /// <summary>
        /// Gets or sets the integral index.
        /// </summary>
        public unsafe int IntegralIndex
        {
            get { return _pData->integralIndex; }
            set { _pData->integralIndex = (short) value; }
        }
    }
}

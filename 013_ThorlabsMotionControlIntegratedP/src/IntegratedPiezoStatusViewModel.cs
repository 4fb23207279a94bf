/*
 * Turns raw piezo status reports into bindable properties for a WPF view and passes closed-loop
 * and open-loop switching back to the owning GenericPiezoModel. Callers pass each new status to
 * UpdateStatus. It replaces the held status only when the status word differs, decodes the fault
 * bits into IsOverTemp, IsPSUStatusOK and IsStrainGaugeOutOfRange, syncs the loop mode and raises
 * change notifications. Voltage, IsEnabled, IsZeroed and IsZeroing read straight from whichever
 * status object is held, so they refresh only when UpdateStatus swaps it. Setting IsClosedLoop,
 * from the view or from UpdateStatus, calls the owner's mode setter and raises
 * OnControlModeChanged.
 */
using System;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.GenericPiezoUI.Models;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels
{
    public class IntegratedPiezoStatusViewModel : ObservableObject
    {

        #region constants

        /// <summary>
        /// Single-bit masks tested against the status word, each helper below reporting true only
        /// when its bit is set; for a word of 0x1800 the over-temperature and 5 V supply bits read
        /// as set and the strain gauge bit as clear.
        /// </summary>
        private const UInt32 OVER_TEMP = 0x800;
        private const UInt32 PSU_5V_OUT_OF_RANGE = 0x1000;
        private const UInt32 STRAIN_GAUGE_OUT_OF_RANGE = 0x2000;
        private const UInt32 HV_AMP_OVER_TEMP = 0x4000;
        private const UInt32 HV_PSU_OVER_TEMP = 0x8000;

        #endregion

        #region Public Events

        public delegate void OnControlModeChangedDelegate(Boolean isCLosedLoop);
        /// <summary>
        /// Raised with the new mode, true meaning closed loop, when the mode is changed through
        /// IsClosedLoop or found changed in UpdateStatus.
        /// </summary>
        public event OnControlModeChangedDelegate OnControlModeChanged;
        #endregion

        #region Private Data

        private readonly GenericPiezoModel _owner;
        private IPiezoStatus _status;
        private Boolean _isClosedLoop;
        private Boolean _IsOverTemp;
        /// <summary>
        /// Starts true so the supply reads as healthy until a status word with the 5 V out-of-range
        /// bit arrives.
        /// </summary>
        private Boolean _IsPSUStatusOK = true;
        private Boolean _IsStrainGaugeOutOfRange;

        #endregion

        #region Constructors

        public IntegratedPiezoStatusViewModel(GenericPiezoModel owner)
        {
            _owner = owner;
            // A default status object keeps the pass-through properties from reading a null status
            // before the first UpdateStatus call.
            _status = new PiezoStatus();
        }

        public IntegratedPiezoStatusViewModel(GenericPiezoModel owner, PiezoStatus status)
        {
            _owner = owner;
            _status = status;
        }
        #endregion

        #region Public Properties

        protected IPiezoStatus Status { get { return _status; } }

        public decimal Voltage { get { return _status.Voltage; } }

        public virtual bool IsEnabled { get { return _status.IsEnabled; } }

        public bool IsClosedLoop
        {
            get { return _isClosedLoop; }

            set
            {
                if (value != _isClosedLoop)
                {
                    // The branch is chosen from the old value: since value differs from it, a
                    // false old value means switching to closed loop and a true one means
                    // switching to open loop.
                    if (!_isClosedLoop)
                    {
                        _owner.SetClosedLoopMode();
                        if (OnControlModeChanged != null)
                        {
                            OnControlModeChanged(value);
                        }
                    }
                    else
                    {
                        _owner.SetOpenLoopMode();
                        if (OnControlModeChanged != null)
                        {
                            OnControlModeChanged(value);
                        }
                    }
                    // The field is written only after the owner has been told, so handlers of
                    // OnControlModeChanged still see the previous IsClosedLoop value.
                    _isClosedLoop = value;
                    RaisePropertyChanged(() => IsClosedLoop);
                }
            }
        }

        public bool IsActive
        {
            get
            {
                IntegratedPrecisionPiezoStatus status = Status as IntegratedPrecisionPiezoStatus;
                if (status != null)
                {
                    return status.IsActive;
                }
                else
                {
                    // Any status that is not the integrated precision type counts as active.
                    return true;
                }
            }
        }

        public bool IsOverTemp
        {
            get { return _IsOverTemp; }

            set
            {
                if (value != _IsOverTemp)
                {
                    _IsOverTemp = value;
                    RaisePropertyChanged(() => IsOverTemp);
                }
            }
        }

        public bool IsPSUStatusOK
        {
            get { return _IsPSUStatusOK; }

            set
            {
                if (value != _IsPSUStatusOK)
                {
                    _IsPSUStatusOK = value;
                    RaisePropertyChanged(() => IsPSUStatusOK);
                }
            }
        }

        public String PSUOutOfRangeMessage
        {
            get { return "USB PSU is out of acceptable range"; }
        }

        public String StrainGaugeOutOfRangeMessage
        {
            get { return "Strain Gauge is outside of acceptable range"; }
        }

        public bool IsStrainGaugeOutOfRange
        {
            get { return _IsStrainGaugeOutOfRange; }

            set
            {
                if (value != _IsStrainGaugeOutOfRange)
                {
                    _IsStrainGaugeOutOfRange = value;
                    RaisePropertyChanged(() => IsStrainGaugeOutOfRange);
                }
            }
        }

        public Boolean IsZeroed { get { return _status.IsZeroed; } }

        public Boolean IsZeroing { get { return _status.IsZeroing; } }

        #endregion

        #region Public functions
        bool OverTemp(IPiezoStatus status)
        {
            // Masks out one bit and compares it to the mask, so other set bits never affect the
            // result.
            return ((status.Status & OVER_TEMP) == OVER_TEMP);
        }

        public bool StrainGaugeOutOfRange(IPiezoStatus status)
        {
            return ((status.Status & STRAIN_GAUGE_OUT_OF_RANGE) == STRAIN_GAUGE_OUT_OF_RANGE);
        }

        public bool PsuOutOfRange(IPiezoStatus status)
        {
            return ((status.Status & PSU_5V_OUT_OF_RANGE) == PSU_5V_OUT_OF_RANGE);
        }

        public bool HVAmpOverTemp(IPiezoStatus status)
        {
            return ((status.Status & HV_AMP_OVER_TEMP) == HV_AMP_OVER_TEMP);
        }

        public bool HVPsuOverTemp(IPiezoStatus status)
        {
            return ((status.Status & HV_PSU_OVER_TEMP) == HV_PSU_OVER_TEMP);
        }

        public virtual bool UpdateStatus(IPiezoStatus status)
        {
            // Only a change in the status word is acted on; a report with an identical word is
            // dropped and returns false, and the held object, with its voltage, stays in place.
            if (status.Status != this.Status.Status)
            {
                _status = status;
                // The reported mode is compared with the property before assigning it; the
                // assignment runs the setter, which calls the owner's mode setter and raises
                // OnControlModeChanged.
                if (status.IsClosedLoop != this.IsClosedLoop)
                {
                    if (OnControlModeChanged != null)
                    {
                        OnControlModeChanged(status.IsClosedLoop);
                    }
                    IsClosedLoop = status.IsClosedLoop;
                }
                // Example: word 0x1800 gives IsOverTemp true, IsPSUStatusOK false and
                // IsStrainGaugeOutOfRange false, and each setter raises its own notification only
                // if its value changed.
                IsOverTemp = OverTemp(status);
                IsPSUStatusOK = !PsuOutOfRange(status);
                IsStrainGaugeOutOfRange = StrainGaugeOutOfRange(status);

                // The pass-through properties have no setters, so they are announced here
                // explicitly once _status has been replaced.
                RaisePropertyChanged(() => Voltage);
                RaisePropertyChanged(() => IsActive);
                RaisePropertyChanged(() => IsEnabled);
                RaisePropertyChanged(() => IsOverTemp);
                RaisePropertyChanged(() => IsZeroed);
                RaisePropertyChanged(() => IsZeroing);
                return true;
            }
            return false;
        }

        #endregion

    }
}

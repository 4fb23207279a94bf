/*
 * Presents a piezo status snapshot to the view and turns loop-mode selections into device calls on
 * the owning GenericPiezoModel. UpdateStatus swaps in a new snapshot only when it differs from the
 * one held. It then raises notifications for the status-backed properties and re-derives the
 * cached closed/open loop flags. The read-only properties read straight from the current snapshot.
 * IsClosedLoop and IsOpenLoop keep their own cached pair, so a user's choice shows at once, before
 * the device reports it.
 */
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.Tools.WPF;


namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels
{
    public class PiezoStatusViewModel : ObservableObject
    {        
        private readonly GenericPiezoModel _owner;

        private IPiezoStatus _status;

        private bool _isOpenLoop;

        private bool _isClosedLoop;

        public PiezoStatusViewModel(GenericPiezoModel owner)
        {
            _owner = owner;
            // A default snapshot keeps the getters usable before the first UpdateStatus.
            _status = new PiezoStatus();
        }

        public PiezoStatusViewModel(GenericPiezoModel owner, PiezoStatus status)
        {
            _owner = owner;
            _status = status;
        }

        public virtual bool UpdateStatus(IPiezoStatus status)
        {
            // status is dereferenced here, so it must not be null. The return value tells the
            // caller whether anything changed.
            bool statusUpdate = !status.Equals(_status);

            if (statusUpdate)
            {
                _status = status;
                RaisePropertyChanged(() => IsClosedLoop);
                RaisePropertyChanged(() => IsOpenLoop);
                RaisePropertyChanged(() => IsActuatorFitted);
                RaisePropertyChanged(() => IsFeedbackConnected);
                RaisePropertyChanged(() => IsZeroed);
                RaisePropertyChanged(() => IsZeroing);
                RaisePropertyChanged(() => Position);
                RaisePropertyChanged(() => Voltage);
                RaisePropertyChanged(() => IsEnabled);

                // The loop flags are re-derived from the snapshot, so any earlier user selection
                // is replaced by what the device reports.
                _isClosedLoop = status.IsClosedLoop;
                RaisePropertyChanged(() => IsClosedLoop);
                _isOpenLoop = !_isClosedLoop;
                RaisePropertyChanged(() => IsOpenLoop);           
            }

            return statusUpdate;
        }

        protected IPiezoStatus Status
        {
            get { return _status; }
        }

        public bool IsActuatorFitted
        {
            get { return _status.IsActuatorFitted; }
        }
        public bool IsFeedbackConnected
        {
            get { return _status.IsFeedbackConnected; }
        }

        public bool IsZeroed
        {
            get { return _status.IsZeroed; }
        }

        public bool IsZeroing
        {
            get { return _status.IsZeroing; }
        }

        public decimal Position
        {
            get { return _status.Position; }
        }
        
        public decimal Voltage
        {
            get { return _status.Voltage; }
        }

        public bool IsInError
        {
            get { return false ; }
        }

        public virtual bool IsActive
        {
            get { return true ; }
        }

        public virtual bool IsEnabled
        {
            get { return _status.IsEnabled ; }
        }

        public bool IsClosedLoop
        {
            get { return _isClosedLoop; }
            set
            {
                // Only a switch from open to closed calls the device. Assigning false is ignored,
                // so leaving closed loop goes through IsOpenLoop.
                if ((value == true) && (!_isClosedLoop))
                {
                    _owner.SetClosedLoopMode();
                    _isClosedLoop = true;
                    _isOpenLoop = false;
                    RaisePropertyChanged(() => IsClosedLoop);
                    RaisePropertyChanged(() => IsOpenLoop);
                }
            }
        }

        public bool IsOpenLoop
        {
            get
            {
                return _isOpenLoop;
            }
            set
            {
                if ((value == true) && (!_isOpenLoop))
                {
                    _owner.SetOpenLoopMode();
                    _isClosedLoop = false;
                    _isOpenLoop = true;

                    RaisePropertyChanged(() => IsClosedLoop);
                    RaisePropertyChanged(() => IsOpenLoop);
                }
                // Unlike IsClosedLoop, this setter stores any assigned value. Assigning false
                // therefore leaves both flags false until the next UpdateStatus.
                _isOpenLoop = value;
                RaisePropertyChanged(()=>IsOpenLoop);
            }
        }

        public PiezoControlModeTypes FeedbackMode
        {
            get
            {
                // Derived from the cached flag, so it follows user selections as well as status
                // updates.
                return _isClosedLoop ? PiezoControlModeTypes.CloseLoop : PiezoControlModeTypes.OpenLoop;
            }
        }
    }
}

/*
 * Presents a HidHat both as a single value and as its set of hat buttons. The constructor builds
 * one HidHatButtonViewModel per entry in hatCtrl.Buttons, with the same owner, and exposes them in
 * ButtonList. Connect here subscribes only to the hat's OnValueChange and does not connect the
 * button view models. Each value change queues a Value notification through _wrappedDispatcher,
 * and Value and UseAsButtonArray read and write straight through to the model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Joystick.Model.HidInput;

namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    /// <summary>
    /// Hat View Model
    /// </summary>
    internal class HidHatViewModel : HidNumericBaseViewModel
    {
        #region Constructor
        public HidHatViewModel(IHIDViewModelOwner owner, HidHat hatCtrl)
            : base(owner, hatCtrl, ControlTypes.Button)
        {
            _hatCtrl = hatCtrl;
            // The child view models are created unconnected, so each needs its own Connect call
            // before it reports state changes.
            var btList = hatCtrl.Buttons.Select(item => new HidHatButtonViewModel(owner, item)).ToList();
            ButtonList = new ObservableCollection<HidHatButtonViewModel>(btList);
        }
        #endregion

        #region Base Class Overrides

        public override void Connect()
        {
            // Connected comes from HidNumericBaseViewModel. Checking it keeps a repeated Connect
            // from subscribing twice.
            if (Connected) return;

            _hatCtrl.OnValueChange += AnalogCtrlOnOnAnalogCtrlChange;
            Connected = true;
        }

        public override void Disconnect()
        {
            if (!Connected) return;

            Connected = false;
            _hatCtrl.OnValueChange -= AnalogCtrlOnOnAnalogCtrlChange;
        }
        #endregion

        #region Private Methods

        private void AnalogCtrlOnOnAnalogCtrlChange(object sender, int i)
        {
            // The int argument is ignored. Value rereads _hatCtrl.Value when the queued action
            // runs.
            _wrappedDispatcher.BeginInvoke(new Action(() => 
                RaisePropertyChanged(() => Value)));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Get the current value of the control
        /// </summary>
        public int Value
        {
            get { return _hatCtrl.Value; }
        }

        /// <summary>
        /// Get/Set if the item is an individual button array or a single axis value
        /// </summary>
        public bool UseAsButtonArray
        {
            get { return _hatCtrl.UseAsButtonArray; }
            set 
            {
                // The mode is stored on the HidHat itself, not in this view model.
                _hatCtrl.UseAsButtonArray = value; 
                RaisePropertyChanged(()=>UseAsButtonArray);
            }
        }

        /// <summary>
        /// The List of Button View Models
        /// </summary>
        public ObservableCollection<HidHatButtonViewModel> ButtonList
        {
            get { return _buttonList; }
            set
            {
                _buttonList = value;
                RaisePropertyChanged(()=>ButtonList);
            }
        }
        #endregion

        #region Private Fields
        private readonly HidHat _hatCtrl;
        private ObservableCollection<HidHatButtonViewModel> _buttonList;
        #endregion
    }
}

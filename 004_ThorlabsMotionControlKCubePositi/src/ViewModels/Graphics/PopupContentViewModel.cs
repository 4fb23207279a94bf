/*
 * Popup editors for a plotted point. The base view model turns its Set and Reset commands into
 * ActionCommand and ResetCommand events, which PositionGraphicViewModel subscribes to when the
 * content is assigned. EditablePopupContent adds X and Y numeric editors; their validity drives
 * IsValid, and their own action also fires ActionCommand. OpenLoopPopupContent edits the output
 * point and CloseLoopPopupContent the closed-loop point. Each is filled through UpdateParameters
 * when the popup opens and, on Set, writes clamped values back through ApplyChanges.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.Graphics
{
    public class PopupContentViewModel : ObservableObject
    {
        public event EventHandler ActionCommand;
        public event EventHandler ResetCommand;

        public PopupContentViewModel() { }

        private ICommand _getSetCommand;
        private ICommand _getResetCommand;

        /// <summary>
        /// Commands are created lazily on first read and then reused, so bindings always see the
        /// same instance.
        /// </summary>
        public ICommand ClickSetCommand => _getSetCommand ?? (_getSetCommand = new RelayCommand(Set));
        public ICommand ClickResetCommand => _getResetCommand ?? (_getResetCommand = new RelayCommand(Reset));

        private void Reset()
        {
            Reset(this, null);
        }

        private void Set()
        {
            FireActionEvent(this,null);
        }

        /// <summary>
        /// Does nothing in the base class; editable subclasses copy the point they edit into their
        /// X and Y editors.
        /// </summary>
        public virtual void UpdateParameters(Point outputPosition, Point diffPosition, Point sumPosition)
        {
        }

        public virtual void ApplyChanges(PositionGraphicViewModel viewModel)
        {
        }

        private bool _isValid = true;
        /// <summary>
        /// Raises a change notification only when the value actually changes; the owning graphic
        /// view model refuses to apply changes while this is false.
        /// </summary>
        public bool IsValid { get { return _isValid; } set
        {
            if (_isValid != value)
            {
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        } }

        /// <summary>
        /// Reports the sender passed in, so forwarded editor actions still appear to come from this
        /// popup content.
        /// </summary>
        protected void FireActionEvent(object sender, EventArgs args)
        {
            ActionCommand?.Invoke(sender, args);
        }

        protected void Reset(object sender, EventArgs args)
        {
            ResetCommand?.Invoke(sender, args);
        }
    }

    public class EditablePopupContent : PopupContentViewModel
    {

        /// <summary>
        /// The constructor is protected, so only the open- and closed-loop subclasses create the
        /// two editors. ClipValueToMinMax is false on both, which is why ApplyChanges clamps the
        /// values itself.
        /// </summary>
        protected EditablePopupContent()
        {
            SetXPositionViewModel = new DoubleUpDownViewModel(null, 0, PositionAlignerConverter.MinPosition, PositionAlignerConverter.MaxPosition, 0.01, 2, "V", "") { ClipValueToMinMax = false };
            SetXPositionViewModel.IsValueValidChanged += IsValueValidChanged;
            SetXPositionViewModel.ActionCommand += (sender, e) => FireActionEvent(this, null);

            SetYPositionViewModel = new DoubleUpDownViewModel(null, 0, PositionAlignerConverter.MinPosition, PositionAlignerConverter.MaxPosition, 0.01, 2, "V", "") { ClipValueToMinMax = false };
            SetYPositionViewModel.IsValueValidChanged += IsValueValidChanged;
            SetYPositionViewModel.ActionCommand += (sender, e) => FireActionEvent(this, null);
        }

        private DoubleUpDownViewModel _setXPositionViewModel;
        public DoubleUpDownViewModel SetXPositionViewModel
        {
            get { return _setXPositionViewModel; }
            set { _setXPositionViewModel = value; RaisePropertyChanged(() => SetXPositionViewModel); }
        }

        private DoubleUpDownViewModel _setYPositionViewModel;
        public DoubleUpDownViewModel SetYPositionViewModel
        {
            get { return _setYPositionViewModel; }
            set { _setYPositionViewModel = value; RaisePropertyChanged(() => SetYPositionViewModel); }
        }

        /// <summary>
        /// Recomputes validity from both editors, whichever one changed, so one valid field can't
        /// hide the other's invalid value.
        /// </summary>
        private void IsValueValidChanged(object sender, bool e)
        {
            IsValid = !(SetXPositionViewModel.IsInvalid || SetYPositionViewModel.IsInvalid);
        }
    }

    public class OpenLoopPopupContent : EditablePopupContent
    {
        public override void UpdateParameters(Point outputPosition, Point diffPosition, Point sumPosition)
        {
            SetXPositionViewModel.Value = outputPosition.X;
            SetYPositionViewModel.Value = outputPosition.Y;
        }

        public override void ApplyChanges(PositionGraphicViewModel viewModel)
        {
            Point pt = viewModel.OutputPoint.Position;
            // Clamps each axis into [MinPosition, MaxPosition] before comparing, and moves the
            // output point only when the clamped point differs from the current one.
            pt.X = Math.Max(Math.Min(SetXPositionViewModel.Value, PositionAlignerConverter.MaxPosition), PositionAlignerConverter.MinPosition);
            pt.Y = Math.Max(Math.Min(SetYPositionViewModel.Value, PositionAlignerConverter.MaxPosition), PositionAlignerConverter.MinPosition);
            if (viewModel.OutputPoint.Position != pt)
            {
                viewModel.SetOutputPoint(pt);
            }
        }
    }

    public class CloseLoopPopupContent : EditablePopupContent
    {
        public override void UpdateParameters(Point outputPosition, Point diffPosition, Point sumPosition)
        {
            // Loads the closed-loop value, which OpenPopup passes from DiffPoint.PositionExt.
            SetXPositionViewModel.Value = diffPosition.X;
            SetYPositionViewModel.Value = diffPosition.Y;
        }

        public override void ApplyChanges(PositionGraphicViewModel viewModel)
        {
            Point pt = viewModel.DiffPoint.Position;
            pt.X = Math.Max(Math.Min(SetXPositionViewModel.Value, PositionAlignerConverter.MaxPosition), PositionAlignerConverter.MinPosition);
            pt.Y = Math.Max(Math.Min(SetYPositionViewModel.Value, PositionAlignerConverter.MaxPosition), PositionAlignerConverter.MinPosition);
            // Compares against DiffPoint.Position and only raises the closed-loop request; the
            // diff point itself is not moved here.
            if (viewModel.DiffPoint.Position != pt)
            {
                viewModel.SetClosedLoopPositionPoint(pt);
            }
        }
    }
}

/*
 * Holds the state that a WPF progress view binds to: two progress bars (major and minor), each
 * with a current value, a range, a status text and visibility flags, plus the visibility and
 * command of a cancel button. Every setter stores the value first and then raises a
 * property-changed notification for an expression naming that property, so bound controls read the
 * new value. No setter compares against the old value, so assigning the same value still notifies.
 * Cancel clicks go through a lazily created RelayCommand to CancelCmd, which is empty here and
 * virtual so a derived class can supply the behaviour.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF.UI.Interfaces;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class ProgressViewModel : ObservableObject, IProgress
    {
        
        #region Variables

        /// <summary>
        /// Progress values and ranges start at 0 until assigned.
        /// </summary>
        private int _majorProgress;
        private int _minorProgress;
        private int _majorProgressRange;
        private int _minorProgressRange;
        /// <summary>
        /// Status strings stay null until assigned.
        /// </summary>
        private string _majorStatus;
        private string _minorStatus;
        private Visibility _showMajorProgress;
        private Visibility _showMinorProgress;
        private Visibility _showMajorStatus;
        private Visibility _showMinorStatus;
        /// <summary>
        /// Visibility fields start at the enum's default, Visibility.Visible, so every element
        /// shows until a caller hides it.
        /// </summary>
        private Visibility _showCancel;


        #endregion //variables


        #region Commands

        private ICommand _getCancelCommand;
        public ICommand ClickCancelCommand
        {
            get
            {
                // The first read creates and caches the command, and later reads return that same
                // instance. This keeps the button bound to one command object.
                return _getCancelCommand ??
                       (_getCancelCommand =
                           new RelayCommand(CancelCmd));
            }
        }

        /// <summary>
        /// The base does nothing, so clicking cancel has no effect unless a derived class overrides
        /// this.
        /// </summary>
        protected virtual void CancelCmd()
        {
        }

        #endregion //commands




        #region Properties

        public Visibility ShowCancel
        {
            get { return _showCancel; }
            set
            {
                _showCancel = value;
                RaisePropertyChanged(() => ShowCancel);
            }
        }

        public Visibility ShowMajorProgress
        {
            get { return _showMajorProgress; }
            set
            {
                _showMajorProgress = value;
                RaisePropertyChanged(() => ShowMajorProgress);
            }
        }

        public Visibility ShowMinorProgress
        {
            get { return _showMinorProgress; }
            set
            {
                _showMinorProgress = value;
                RaisePropertyChanged(() => ShowMinorProgress);
            }
        }

        public Visibility ShowMajorStatus
        {
            get { return _showMajorStatus; }
            set
            {
                _showMajorStatus = value;
                RaisePropertyChanged(() => ShowMajorStatus);
            }
        }

        public Visibility ShowMinorStatus
        {
            get { return _showMinorStatus; }
            set
            {
                _showMinorStatus = value;
                RaisePropertyChanged(() => ShowMinorStatus);
            }
        }

        /// <summary>
        /// The value is not clamped or checked against MajorProgressRange, so a caller can set it
        /// above the range or below zero.
        /// </summary>
        public int MajorProgress
        {
            get { return _majorProgress; }
            set
            {
                _majorProgress = value;
                RaisePropertyChanged(()=> MajorProgress);
            }
        }

        /// <summary>
        /// As with the major bar, the value is not checked against MinorProgressRange.
        /// </summary>
        public int MinorProgress
        {
            get { return _minorProgress; }
            set
            {
                _minorProgress = value;
                RaisePropertyChanged(()=> MinorProgress);
            }
        }

        /// <summary>
        /// A range of 0, the default, gives the bar no span until a caller sets it.
        /// </summary>
        public int MajorProgressRange
        {
            get { return _majorProgressRange; }
            set
            {
                _majorProgressRange = value;
                RaisePropertyChanged(() => MajorProgressRange);
            }
        }

        public int MinorProgressRange
        {
            get { return _minorProgressRange; }
            set
            {
                _minorProgressRange = value;
                RaisePropertyChanged(() => MinorProgressRange);
            }
        }

        public string MajorStatus
        {
            get { return _majorStatus; }
            set
            {
                _majorStatus = value;
                RaisePropertyChanged(()=> MajorStatus);
            }
        }

        public string MinorStatus
        {
            get { return _minorStatus; }
            set
            {
                _minorStatus = value;
                RaisePropertyChanged(()=> MinorStatus);
            }
        }
        #endregion //Properties

    }
}

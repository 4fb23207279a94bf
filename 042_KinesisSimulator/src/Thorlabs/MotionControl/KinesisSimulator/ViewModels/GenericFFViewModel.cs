/*
 * Binds a filter flipper channel to the UI. Two commands jog the device in opposite directions.
 * Status events from the device's simulator update an integer Position on the WPF dispatcher
 * thread. Initialize subscribes to the simulator and Uninitialize unsubscribes, so they must be
 * called as a pair, in that order.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericFFViewModel : GenericChannelViewModel
    {
        private readonly FilterFlipper _filterFlipper;
        private FilterFlipperSimulator _simulator;
        private readonly byte _channelAddress;

        private ICommand _getJogForwardCommand;
        private ICommand _getJogBackCommand;

        private int _position;

        /// <summary>
        /// Created on first read and then cached, so repeated bindings share one command. It runs
        /// Jog1, which jogs in the Reverse direction.
        /// </summary>
        public ICommand ClickJog1Command
        {
            get { return _getJogForwardCommand ?? (_getJogForwardCommand = new RelayCommand(Jog1)); }
        }

        /// <summary>
        /// Cached the same way as ClickJog1Command; it runs Jog2, which jogs Forwards.
        /// </summary>
        public ICommand ClickJog2Command
        {
            get { return _getJogBackCommand ?? (_getJogBackCommand = new RelayCommand(Jog2)); }
        }

        public GenericFFViewModel(FilterFlipper device, byte bayAddress, string channelName, string actuatorName) : base(device, bayAddress, channelName)
        {
            _channelAddress = bayAddress;
            _filterFlipper = device;
        }

        public override void Initialize()
        {
            // _simulator is assigned only here, so Uninitialize depends on Initialize having run
            // first.
            _simulator = _filterFlipper.GetSimulator();
            _simulator.StatusUpdated += GenericMotorViewModel_StatusUpdated;
        }

        private void GenericMotorViewModel_StatusUpdated(FilterFlipperStatus status)
        {
            // With no running WPF application there is no dispatcher, so the update is dropped.
            if (Application.Current == null) return;

            // BeginInvoke queues the assignment to the UI thread without blocking the simulator's
            // thread, so Position changes later, not before this handler returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Position = status.Position;
            }));
        }

        public override void Uninitialize()
        {
            _simulator.StatusUpdated -= GenericMotorViewModel_StatusUpdated;
        }

        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                RaisePropertyChanged(() => Position);
            }
        }

        private void Jog1()
        {
            if (_filterFlipper != null) _filterFlipper.Jog(MoveSimulator.Directions.Reverse);
        }

        private void Jog2()
        {
            if (_filterFlipper != null) _filterFlipper.Jog(MoveSimulator.Directions.Forwards);
        }
    }
}

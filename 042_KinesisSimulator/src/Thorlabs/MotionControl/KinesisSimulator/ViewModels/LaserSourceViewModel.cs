/*
 * Shows a laser source channel. Each simulator status event sets the enabled state, current and
 * power strings on the WPF dispatcher thread, and blanks the voltage and photo-current fields that
 * only diodes fill.
 */
using System;
using System.Windows;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class LaserSourceViewModel : GenericLaserViewModel
    {
        private readonly GenericLaserSource _laserDevice;
        private LaserSimulator<LaserSourceStatus> _simulator;
        private readonly byte _channelAddress;

        public LaserSourceViewModel(GenericLaserSource device, byte bayAddress) : base(device)
        {
            _laserDevice = device;
            _channelAddress = bayAddress;
            IsLaserDiode = false;
            IsLaserSource = true;
        }

        public override void Initialize()
        {
            _simulator = _laserDevice.GetSimulator(_channelAddress);
            _simulator.StatusUpdated += GenericLaserViewModel_StatusUpdated;
        }

        protected void GenericLaserViewModel_StatusUpdated(LaserSourceStatus status)
        {
            // Without a running WPF application the update is dropped.
            if (Application.Current == null) return;

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsEnabled = status.IsLaserEnabled;
                OutputCurrent = $"{status.MaxCurrent * status.LaserCurrent / 32767:0.0} mA";
                OutputVoltage = "";
                PhotoCurrent = "";
                // LaserPower is read as a fraction of MaxPower with 32767 as full scale, so a
                // LaserPower of 32767 shows MaxPower itself.
                OutputPower = $"{status.MaxPower * status.LaserPower / 32767:0.0} mW";
            }));
        }
    }
}

/*
 * Shows a laser diode channel. Simulator status events are formatted into current, photo-current
 * and voltage strings on the WPF dispatcher thread, and the power string is left blank.
 */
using System;
using System.Windows;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class LaserDiodeViewModel : GenericLaserViewModel
    {
        private readonly GenericLaserDiode _laserDevice;
        private LaserSimulator<LaserDiodeStatus> _simulator;
        private readonly byte _channelAddress;

        public LaserDiodeViewModel(GenericLaserDiode device, byte bayAddress) : base(device)
        {
            _laserDevice = device;
            _channelAddress = bayAddress;
            // Sets the inherited flags so this view model counts as a diode rather than a source.
            IsLaserDiode = true;
            IsLaserSource = false;
        }

        public override void Initialize()
        {
            _simulator = _laserDevice.GetSimulator(_channelAddress);
            _simulator.StatusUpdated += GenericLaserViewModel_StatusUpdated;
        }

        protected void GenericLaserViewModel_StatusUpdated(LaserDiodeStatus status)
        {
            // Without a running WPF application the update is dropped.
            if (Application.Current == null) return;

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsEnabled = status.IsLaserEnabled;
                // LaserCurrent is treated as a fraction of MaxCurrent with 32767 as full scale;
                // the product is taken before the division.
                OutputCurrent = $"{status.MaxCurrent * status.LaserCurrent / 32767:0.0} mA";

                // (Status / 16) % 16 picks the photo-current range. The values 1, 2, 4 and 8 give
                // full scales of 10 uA, 1 uA, 100 mA and 10 mA, and any other value shows a
                // percentage. For example, range 2 with PhotoCurrent 16384 gives about 0.5000 uA.
                switch ((status.Status / 16) % 16 ) 
                {
                    case 1:
                        PhotoCurrent = $"{10.0 * status.PhotoCurrent / 32767:0.0000} uA";
                        break;
                    case 2:
                        PhotoCurrent = $"{1.0 * status.PhotoCurrent / 32767:0.0000} uA";
                        break;
                    case 4:
                        PhotoCurrent = $"{100.0 * status.PhotoCurrent / 32767:0.0000} mA";
                        break;
                    case 8:
                        PhotoCurrent = $"{10.0 * status.PhotoCurrent / 32767:0.0000} mA";
                        break;
                    default:
                        PhotoCurrent = $"{100.0 * status.PhotoCurrent / 32767:0.0} %";
                        break;
                }
                OutputVoltage = $"{(double)status.LaserVoltage:0.0} mV";
                OutputPower = "";
            }));
        }
    }
}

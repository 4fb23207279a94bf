/*
 * Ties a position readout encoder to the shared device view model. DeviceModel creates the device
 * from one prefix, Device reads it back by cast, and CreateUserControl returns the chosen view
 * with its view model, ignoring the channel argument.
 */
using System.Collections.Generic;
using System.Text;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.PositionReadoutEncoderCLI;
using Thorlabs.MotionControl.PositionReadoutEncoderUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public class PositionReadoutEncoderViewModel : DeviceBaseViewModel
    {
        public PositionReadoutEncoderViewModel() :
            base(new DeviceModel(new List<int> { ReadoutEncoderCLI.DevicePrefix }, ReadoutEncoder.CreatePositionReadoutEncoder), 1, "Position Readout Encoder - Unloaded")
        {
            
        }

        public ReadoutEncoder Device
        {
            // The as cast yields null until a ReadoutEncoder is loaded.
            get { return _model.Device as ReadoutEncoder; }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            // The large or small view is chosen here, and both are built with file settings.
            var retVal = largeView ? PositionReadoutEncoderUI.CreateLargeView(Device, DeviceSettingsUseOptionType.UseFileSettings) : PositionReadoutEncoderUI.CreateSmallView(Device, DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            return retVal;
        } 
    } 
}

/*
 * Ties a vertical stage to the shared device view model. DeviceModel creates it through
 * CreateVerticalStage from one prefix, Device casts it back, and CreateUserControl builds the
 * chosen view with file settings and passes out its view model.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.VerticalStageCLI;
using Thorlabs.MotionControl.VerticalStageUI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;

namespace Thorlabs.MotionControl.Controls.ViewModel
{
    public class VerticalStageViewModel : DeviceBaseViewModel
    {
        public VerticalStageViewModel() :
            base(new DeviceModel(new List<int> { VerticalStage.DevicePrefix }, VerticalStage.CreateVerticalStage), 1, "VerticalStage - Unloaded")
        {
            
        }

        public VerticalStage Device
        {
            // The property is null until the model holds a VerticalStage.
            get { return _model.Device as VerticalStage; }
        }

        public override DeviceUserControl CreateUserControl(int channel, bool largeView, out IDeviceViewModel deviceViewModel)
        {
            // The channel argument is unused, and no channel is stored.
            var retVal = largeView ? VerticalStageUI.VerticalStageUI.CreateLargeView(Device, DeviceSettingsUseOptionType.UseFileSettings) : VerticalStageUI.VerticalStageUI.CreateSmallView(Device, DeviceSettingsUseOptionType.UseFileSettings);
            deviceViewModel = retVal.DeviceViewModel;
            return retVal;
        } 
    } 
}

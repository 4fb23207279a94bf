/*
 * Code-behind for the small NanoTrak control, which binds to a NanoTrakDisplayViewModel through
 * the base class and gives that view model settings and device-info factories tied to this
 * control.
 */
using System.Windows;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.Views.Factories;
using Thorlabs.MotionControl.DeviceManagerUI.Views.Factories;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.ModularRackUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.Controls;
using static Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions;

namespace Thorlabs.MotionControl.ModularRackUI.Views
{
    public partial class ModularRackNanoTrakSmallView : DeviceUserControl
    {
        public ModularRackNanoTrakSmallView(NanoTrakDisplayViewModel viewModel):base(viewModel)
        {
            this.InitializeComponent();
            // The factories are set on the view model only after InitializeComponent has run, and
            // each is constructed with this control.
            viewModel.SettingsFactory = new Thorlabs.MotionControl.Benchtop.NanoTrakUI.Views.Factories.SettingsFactory(this);
            viewModel.ShowDeviceInfoFactory = new DeviceInfoFactory(this);
        }
    }


}

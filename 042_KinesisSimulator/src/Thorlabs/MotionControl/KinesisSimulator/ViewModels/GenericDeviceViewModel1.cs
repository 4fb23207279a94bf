/*
 * Extends the device view model for a device with a single channel view model, held in
 * SingleChannels. Changes to ConnectionEnabled are pushed to that channel. The channel's
 * Initialize and Uninitialize run after the base versions, so a channel assigned before Initialize
 * already receives the enabled flag that base initialization sets.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;


namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericDeviceViewModel1 : GenericDeviceViewModel
    {
        private GenericChannelViewModel _singleChannels;

        public GenericDeviceViewModel1(GenericDeviceBase simulation)
            : base(simulation){}

        public GenericChannelViewModel SingleChannels
        {
            get { return _singleChannels; }
            set 
            { 
                _singleChannels = value;
                RaisePropertyChanged(() => SingleChannels);
            }
        }

        protected override void UpdateConnectionEnabled(bool enabled)
        {
            if (_singleChannels != null)
            {
                _singleChannels.ConnectionEnabled = enabled;
            }
        }

        public override void Initialize(IGenericDeviceViewModelOwner owner)
        {
            base.Initialize(owner);
            SingleChannels?.Initialize();
        }

        public override void Uninitialize()
        {
            base.Uninitialize();
            SingleChannels?.Uninitialize();
        }
    }
}

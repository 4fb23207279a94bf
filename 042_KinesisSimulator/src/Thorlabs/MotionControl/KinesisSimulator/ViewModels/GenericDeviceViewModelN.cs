/*
 * Extends the device view model for a device with any number of channel view models, held in
 * MultiChannels, which starts as an empty collection. Changes to ConnectionEnabled are pushed to
 * every channel in the collection. Each channel is initialized or uninitialized after the base
 * class has done its own work.
 */
using System.Collections.ObjectModel;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericDeviceViewModelN : GenericDeviceViewModel
    {
        private ObservableCollection<GenericChannelViewModel> _multiChannels = new ObservableCollection<GenericChannelViewModel>();

        public GenericDeviceViewModelN(GenericDeviceBase simulation)
            : base(simulation){}

        public ObservableCollection<GenericChannelViewModel> MultiChannels
        {
            get { return _multiChannels; }
            set 
            { 
                _multiChannels = value;
                RaisePropertyChanged(() => MultiChannels);
            }
        }

        protected override void UpdateConnectionEnabled(bool enabled)
        {
            // Only channels present at that moment are updated. A channel added after Initialize
            // gets the flag at the next change and is not initialized by this class.
            foreach (var channel in _multiChannels)
            {
                channel.ConnectionEnabled = enabled;
            }
        }

        public override void Initialize(IGenericDeviceViewModelOwner owner)
        {
            base.Initialize(owner);
            foreach (var channel in MultiChannels)
            {
                channel.Initialize();
            }
        }

        public override void Uninitialize()
        {
            base.Uninitialize();
            foreach (var channel in MultiChannels)
            {
                channel.Uninitialize();
            }
            
        }
    }
}

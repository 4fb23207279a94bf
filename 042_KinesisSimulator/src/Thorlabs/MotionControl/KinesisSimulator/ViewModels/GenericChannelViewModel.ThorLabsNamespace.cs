/*
 * Holds a channel's display name and a ConnectionEnabled flag for binding, raising PropertyChanged
 * whenever either is set; Initialize and Uninitialize are empty virtual hooks for subclasses.
 */
namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels
{
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.Tools.WPF;

    public class GenericChannelViewModel:ObservableObject
    {
        private readonly GenericDeviceBase _simulation;
        private string _channelName;
        private bool _connectionEnabled;

        /// <summary>
        /// Only the name and the simulation reference are stored; bayAddress is not kept.
        /// </summary>
        public GenericChannelViewModel(GenericDeviceBase simulation, byte bayAddress, string channelName)
        {
            ChannelName = channelName;
            _simulation = simulation;
        }

        public string ChannelName
        {
            get { return _channelName; }
            set
            {
                _channelName = value;
                RaisePropertyChanged(() => ChannelName);
            }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Uninitialize()
        {
        }

        public bool ConnectionEnabled
        {
            get { return _connectionEnabled; }
            set
            {
                _connectionEnabled = value;
                RaisePropertyChanged(() => ConnectionEnabled);
            }
        }
    }
}

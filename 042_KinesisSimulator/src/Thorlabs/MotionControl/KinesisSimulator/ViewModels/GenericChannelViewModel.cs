/*
 * Holds a bindable channel name and connection flag for one channel of a simulated device, and
 * both setters raise change notifications. The owning simulation is kept only in a private field.
 * Initialize and Uninitialize do nothing here but are virtual, so derived channel view models can
 * add set-up and tear-down steps.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class GenericChannelViewModel : ObservableObject
    {
        #region Fields
        private readonly GenericDeviceBase _simulation;
        private string _channelName;
        private bool _connectionEnabled;
        #endregion
        #region Constructor
        public GenericChannelViewModel(GenericDeviceBase simulation, byte bayAddress, string channelName)
        {
            ChannelName = channelName;
            _simulation = simulation;            
        }
        #endregion
        #region Properties
        public string ChannelName 
        {
            get { return _channelName; }
            set
            {
                _channelName = value;
                RaisePropertyChanged(()=>ChannelName);
            }
        }
        #endregion
        public virtual void Initialize()
        {
        }

        public virtual void Uninitialize()
        {
        }

        /// <summary>
        /// Raises a change notification on every set, even when the value does not change, so
        /// listeners may react to a repeated value.
        /// </summary>
        public bool ConnectionEnabled
        {
            get { return _connectionEnabled; }
            set
            {
                _connectionEnabled = value;
                RaisePropertyChanged(()=>ConnectionEnabled);               
            }
        }
    }
}

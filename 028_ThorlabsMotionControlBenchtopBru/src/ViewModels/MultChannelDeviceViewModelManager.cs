using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels
{
    /// <summary>
    /// Process-wide registry keyed two ways: base units by serial number, channels by an identity
    /// string "[serial]-[channel]". Add methods take the static lock; lookups and removals do not.
    /// </summary>
    internal class MultChannelDeviceViewModelManager
    {
        #region Fields

        /// <summary>
        /// The sync objects for ensuring thread safety
        /// </summary>
        private static object _staticLock = new object();

        /// <summary>
        /// The instance.
        /// </summary>
        private static MultChannelDeviceViewModelManager _instance;

        /// <summary>
        /// The device view models
        /// </summary>
        private Dictionary<string, AdvancedMotorDisplayViewModel> _deviceViewModels = new Dictionary<string, AdvancedMotorDisplayViewModel>();
        /// <summary>
        /// The motherboard models
        /// </summary>
        private Dictionary<int, MotherboardModel> _motherBoardModels = new Dictionary<int, MotherboardModel>();

        #endregion Fields
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MultChannelDeviceViewModelManager"/> class.
        /// </summary>
        protected MultChannelDeviceViewModelManager()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets an instance of this singleton class
        /// </summary>
        internal static MultChannelDeviceViewModelManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_staticLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new MultChannelDeviceViewModelManager();
                        }
                    }
                }
                return _instance;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Adds the AdvancedMotor multi channel device.
        /// </summary>
        /// <param name="identity">The identity. The identity is a string of the form [motherboard serial no]-[channel no]</param>
        /// <param name="viewModel">The view model.</param>
        /// <returns>System.Boolean.</returns>
        public bool AddAdvancedMotorChannel(string identity, AdvancedMotorDisplayViewModel viewModel)
        {
            lock (_staticLock)
            {
                if (_deviceViewModels.Keys.Contains(identity))
                {
                    return false;
                }
                else
                {
                    _deviceViewModels.Add(identity, viewModel);
                }
            }
            return true;
        }

        /// <summary>
        /// Adds the mboard.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="motherboard">The motherboard.</param>
        /// <returns>System.Boolean.</returns>
        public bool AddMboard(int serialNumber, MotherboardModel motherboard)
        {
            lock (_staticLock)
            {
                if (_motherBoardModels.Keys.Contains(serialNumber))
                {
                    return false;
                }
                else
                {
                    _motherBoardModels.Add(serialNumber, motherboard);
                }
            }
            return true;
        }

        /// <summary>
        /// Checks to see if multichannel device exists in the dictionary
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns><c>true</c> if multichannel device view model exists; otherwise, <c>false</c>.</returns>
        public bool MultiChannelDeviceExists(int serialNumber)
        {
            // Prefix test on the serial text: serial 12 also matches keys of serial 123 such as
            // "123-1", since those start with "12".
            return _motherBoardModels.Keys.Contains(serialNumber) && _deviceViewModels.Keys.Any(k => k.StartsWith(serialNumber.ToString()));
        }

        /// <summary>
        /// Gets the multi channel device using the serial number of the motherboard device.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>MultiChannelDeviceModel.</returns>
        public MultiChannelDeviceModel GetMultChannelViewModel(int serialNumber)
        {
            bool found = false;
            MultiChannelDeviceModel mcvm = null;
            if (_motherBoardModels.Keys.Contains(serialNumber))
            {
                {
                    MotherboardModel motherBoardModel = _motherBoardModels[serialNumber];
                    IList<AdvancedMotorDisplayViewModel> viewmodels = new List<AdvancedMotorDisplayViewModel>();
                    // Only channels 1 to 3 are looked up, so a channel registered under a higher
                    // number is never returned here.
                    for (int i = 1; i <= 3; i++)
                    {
                        // Missing channels are skipped, not padded, so the list can be shorter
                        // than three and its positions need not match channel numbers.
                        if (_deviceViewModels.Keys.Contains(GetIdentity(serialNumber, i)))
                        {
                            viewmodels.Add(_deviceViewModels[GetIdentity(serialNumber, i)]);
                            found = true;
                        }
                    }
                    // A base unit with no registered channel gives null, the same as an unknown
                    // serial number.
                    if (found)
                    {
                        mcvm = new MultiChannelDeviceModel(motherBoardModel, viewmodels);
                        return mcvm;
                    }
                }
            }
            // Reached with null when the serial number is not registered or no channel from 1 to 3
            // was found.
            return mcvm;
        }

        /// <summary>
        /// Gets the identity which is used in the internal Dictionary collection as the key
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="channelNumber">The channel number.</param>
        /// <returns>System.String.</returns>
        private string GetIdentity(int serialNumber, int channelNumber)
        {
            // Serial 83 and channel 2 give "83-2"; this must match the identity format callers
            // pass to AddAdvancedMotorChannel.
            return string.Format(serialNumber.ToString() + "-{0}", channelNumber);
        }

        /// <summary>
        /// Removes the device.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns><c>true</c> if successfully removed; otherwise, <c>false</c>.</returns>
        public bool RemoveDevice(int serialNumber)
        {
            // The && short-circuits: when the base unit is not registered, its channels are left
            // in place; the result is false if either removal finds nothing.
            return
                _motherBoardModels.Remove(serialNumber) && 
                RemoveDeviceChannels(serialNumber);
        }

        /// <summary>
        /// Removes the device channels.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns><c>true</c> if successfully removed; otherwise, <c>false</c>.</returns>
        private bool RemoveDeviceChannels(int serialNumber)
        {
            bool found = false;
            // Stops at the first missing channel number, so with channels 1 and 3 registered only
            // "…-1" is removed and "…-3" stays.
            for (int i = 1; _deviceViewModels.Remove(GetIdentity(serialNumber, i)); i++)
            {
                found = true;
            }
            return found;
        }

        /// <summary>
        /// Removes the device channel.
        /// </summary>
        /// <param name="identity">The identity.</param>
        /// <returns><c>true</c> if successfully removed; otherwise, <c>false</c>.</returns>
        internal bool RemoveDeviceChannel(string identity)
        {
            bool bRet = _deviceViewModels.Remove(identity);
            int serialNumber = GetSerialNumber(identity);
            // Same prefix test as MultiChannelDeviceExists, so a channel of another serial whose
            // text starts with this one keeps the base unit alive.
            if (!_deviceViewModels.Keys.Any(id => id.StartsWith(serialNumber.ToString())))
            {
                // Throws KeyNotFoundException when no base unit is registered under this serial,
                // even if the channel itself was removed.
                _motherBoardModels[serialNumber].Uninitialize();
                _motherBoardModels.Remove(serialNumber);
            }
            return bRet;
        }

        /// <summary>
        /// Gets the serial number fromthe identity
        /// </summary>
        /// <param name="identity">The identity.</param>
        /// <returns>System.Int32.</returns>
        private int GetSerialNumber(string identity)
        {
            string[] split = identity.Split(new[] { '-' });
            // Expects "[serial]-[channel]"; int.Parse throws FormatException when the part before
            // the first '-' is not an integer.
            return int.Parse(split[0]);
        }
        #endregion Methods
    }
}

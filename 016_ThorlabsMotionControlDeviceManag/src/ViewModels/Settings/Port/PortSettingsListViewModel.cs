/*
 * Keeps one PortViewModel per described port and pairs each with the IOPortConfigurationSet that
 * has the same port number in the device settings. GetSettings copies each set's mode onto the
 * matching port. PutSettings copies each port's selected mode into the matching set and writes the
 * list back with SetData. Ports and sets without a partner are skipped in both directions. Every
 * change to a port's mode or level marks the list as modified through OnModified. When an
 * IAuxPortBNCFunctions is given, the change also passes the port number, mode and level on to it.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.IOConfig;
using Thorlabs.MotionControl.DeviceManagerCLI.Settings;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.Models.Port;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels.Settings.Port
{
    /// <summary>
    /// The I/O ports of a controller board, each set to one of the modes it offers.
    /// </summary>
    public class PortSettingsListViewModel : GeneralizedSettingsBaseViewModel<IIOPortConfigurationSettingsArray>
    {
        public PortSettingsListViewModel(IEditableSource owner, IList<PortInformation> ports, Dictionary<int, DevicePhysicalInfoModel> channelLimits, IAuxPortBNCFunctions auxPortFunctions)
            : base(owner, false)
        {
            // Port order follows the given list. Each port gets this list as its owner, so its
            // edits reach MarkAsModified.
            Ports = ports.Select(port => new PortViewModel(this, port, auxPortFunctions)).ToList();
        }

        public IList<PortViewModel> Ports { get; }

        public override void GetSettings(IIOPortConfigurationSettingsArray deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            base.GetSettings(deviceSettings, settingsLoadType);
            // Sets whose port numbers match no PortViewModel are ignored. If two ports share a
            // number, only the first one is updated.
            foreach (IOPortConfigurationSet set in deviceSettings.PortConfigArray.GetData())
            {
                PortViewModel port = Ports.FirstOrDefault(item => item.PortNumber == set.PortNumber);
                if (port != null)
                {
                    // Going through the setter marks the list as modified and reports the new mode
                    // to the aux functions, even during a load.
                    port.SelectedMode = set.PortMode;
                }
            }
            IsValid = true;
            ActiveSettings = deviceSettings.PortConfigArray.IsActiveSettings(settingsLoadType);
        }

        public override void PutSettings(IIOPortConfigurationSettingsArray deviceSettings)
        {
            // The sets from GetData are changed and then the same list is passed to SetData, so
            // sets for ports not shown here keep their modes.
            IList<IOPortConfigurationSet> sets = deviceSettings.PortConfigArray.GetData();
            foreach (PortViewModel port in Ports)
            {
                IOPortConfigurationSet set = sets.FirstOrDefault(item => item.PortNumber == port.PortNumber);
                if (set != null)
                {
                    set.PortMode = port.SelectedMode;
                }
            }
            deviceSettings.PortConfigArray.SetData(sets);
        }

        /// <summary>
        /// Called by each PortViewModel whenever its mode or level changes.
        /// </summary>
        internal void OnModified()
        {
            MarkAsModified();
        }

        /// <summary>
        /// One I/O port: its name, the modes it offers and the mode selected; a BNC digital output
        /// passes its level on to the aux I/O state.
        /// </summary>
        public class PortViewModel : ObservableObject
        {
            private readonly PortSettingsListViewModel _owner;
            private readonly IAuxPortBNCFunctions _auxPortFunctions;
            /// <summary>
            /// _isHigh starts false, so a mode change made before any level is set reports the port
            /// as low.
            /// </summary>
            private PortModeTypes _selectedMode;
            private bool _isHigh;

            public PortViewModel(PortSettingsListViewModel owner, PortInformation port, IAuxPortBNCFunctions auxPortFunctions)
            {
                _owner = owner;
                _auxPortFunctions = auxPortFunctions;
                PortNumber = port.PortNumber;
                Name = port.Name;
                PortModes = port.PortModes;
            }

            public int PortNumber { get; }

            public string Name { get; }

            public List<PortModeTypes> PortModes { get; }

            public PortModeTypes SelectedMode
            {
                get { return _selectedMode; }
                set
                {
                    _selectedMode = value;
                    _owner.OnModified();
                    // The aux functions get the new mode together with the current level, so a
                    // port switched to a digital output brings its level along.
                    _auxPortFunctions?.OnPortChanged((uint)PortNumber, _selectedMode, _isHigh);
                    RaisePropertyChanged(() => SelectedMode);
                }
            }

            /// <summary>
            /// The level only reaches the aux functions; PutSettings does not write it into the
            /// port sets.
            /// </summary>
            public bool IsHigh
            {
                get { return _isHigh; }
                set
                {
                    _isHigh = value;
                    _owner.OnModified();
                    _auxPortFunctions?.OnPortChanged((uint)PortNumber, _selectedMode, _isHigh);
                    RaisePropertyChanged(() => IsHigh);
                }
            }
        }
    }
}

/*
 * Backs a dialog that configures and builds a new simulated device. The Catagory and Group filters
 * narrow the device types offered by DeviceLookup. Choosing a type through the NewTypeID setter
 * refreshes the channel stage choices, hardware versions and comms modes, then picks a simulation
 * number not already taken. Static fields (_createdDevices, _cachedId and the default filters)
 * outlive each dialog, so the next dialog reopens on the last type and carries on numbering.
 * CreateSimulation turns the selections into a ConstructionDefinition and asks DeviceLookup for a
 * device view model, and a static overload does the same from an XmlSimulation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Input;
using Thorlabs.MotionControl.KinesisSimulator.Model.Devices;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.ConstructionDefinition;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.GenericDeviceBase;
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.SimulationServer;
using Thorlabs.MotionControl.KinesisSimulator.Model.Transport;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class CreateSimulationViewModel : BaseViewModel
    {
        #region Field

        /// <summary>
        /// Both commands are created lazily on first read and then reused.
        /// </summary>
        private System.Windows.Input.ICommand _getOKRelayCommand;
        private System.Windows.Input.ICommand _getCancelRelayCommand;

        private Dictionary<ConstructionDefinition.DeviceCatagories, string> _catagories;
        private ConstructionDefinition.DeviceCatagories _catagory;

        /// <summary>
        /// Type to preselect when a dialog opens: the last type created, or a type found in the
        /// existing simulations. It is static, so it is shared by all instances.
        /// </summary>
        private static LookupID? _cachedId;
        private bool _canCreateSimulation;
        /// <summary>
        /// Template definitions keyed by device type, filled once by the static constructor and
        /// copied for each new simulation.
        /// </summary>
        private static readonly Dictionary<LookupID, ConstructionDefinition> _constructionDefinitions;
        private ObservableCollection<ConstructionDefinitionItemViewModel> _constructionDefinitionItems;
        /// <summary>
        /// Highest serial used so far for each device type. BuildCache fills it from existing
        /// simulations only while it is empty, and CreateSimulation overwrites an entry on each
        /// creation.
        /// </summary>
        private static Dictionary<LookupID, int> _createdDevices = new Dictionary<LookupID, int>();
        /// <summary>
        /// Static so the filter chosen in one dialog becomes the starting filter of the next.
        /// </summary>
        private static ConstructionDefinition.DeviceCatagories _defaultDeviceCatagory = ConstructionDefinition.DeviceCatagories.All;
        private static ConstructionDefinition.DeviceGroups _defaultDeviceGroup = ConstructionDefinition.DeviceGroups.All;
        private Dictionary<LookupID, string> _deviceTypes;
        private Dictionary<LookupID, string> _deviceTypes2;

        private Dictionary<long, GenericDeviceBase> _devices = new Dictionary<long, GenericDeviceBase>();

        /// <summary>
        /// Full simulation ids already in use; UpdateNewSimulationID flags a clash against this
        /// list.
        /// </summary>
        private readonly List<long> _existingSimulations;
        private bool _error;
        private string _hostID;
        private ConstructionDefinition.DeviceGroups _group;
        private Dictionary<ConstructionDefinition.DeviceGroups, string> _groups;
        private int _hardwareVersion;
        private Dictionary<int, string> _hardwareVersions;
        private Dictionary<CommsModeType, string> _modeTypes;
        private static Logger _logger;
        private static int _loggerEventID = 1001;
        private LookupID _newTypeID;
        private int _newSimulationID;
        private CommsModeType _newModeTypeID;
        /// <summary>
        /// Port used for the Ethernet transport; it is only checked when CreateSimulation verifies
        /// the endpoint.
        /// </summary>
        private uint _portID = 40303;
        private string _statusString;
        private bool _showHostID;

        #endregion

        #region Construction

        /// <summary>
        /// Resolves the definition table once, before any instance or the static CreateSimulation
        /// can read it.
        /// </summary>
        static CreateSimulationViewModel()
        {
            _constructionDefinitions = DeviceLookup.Instance().ConstructionDefinitionLookup;
        }

        public CreateSimulationViewModel(List<long> existingSimulations)
        {
            _existingSimulations = existingSimulations;
            // Runs before BuildConstructionList so that the cached type and serials exist when a
            // type is preselected.
            BuildCache(_existingSimulations);
            SimulationID = 1;
            Catagories = EnumAttribute.EnumDescriptions<ConstructionDefinition.DeviceCatagories>();

            Groups = EnumAttribute.EnumDescriptions<ConstructionDefinition.DeviceGroups>();

            DeviceTypes2 = DeviceLookup.Instance().DeviceNameLookup(ConstructionDefinition.DeviceCatagories.All, ConstructionDefinition.DeviceGroups.All);
            _catagory = _defaultDeviceCatagory;
            _group = _defaultDeviceGroup;
            // Sets NewTypeID, whose setter rebuilds options, modes and the serial for the chosen
            // type.
            BuildConstructionList();

            UpdateDeviceOptions(NewTypeID);
            // The logger is only needed later, by the endpoint checks that CreateSimulation runs.
            _logger = new Logger(_loggerEventID, true);
        }

        /// <summary>
        /// Splits each full id into a type and a serial and keeps the highest serial per type. For
        /// example, 45000007 gives Id (45000007/1000000)%100 = 45 and Serial 45000007%1000000 = 7.
        /// The cache is only rebuilt while it is empty, so serials recorded by earlier dialogs are
        /// kept.
        /// </summary>
        private void BuildCache(List<long> existingSimulations)
        {
            if (_createdDevices.Count == 0 && existingSimulations.Count > 0)
            {
                _createdDevices =
                    (from item in existingSimulations.Select(item => new  { Id = (int)((item/1000000)%100), Serial = (int)(item%1000000)}) 
                     group item by item.Id 
                     into item 
                     select item).ToDictionary(item => (LookupID)item.Key, item => item.Max(item1 => item1.Serial));
                if (!_cachedId.HasValue && _createdDevices.Count > 0)
                {
                    // Takes the first key the dictionary yields as the type to preselect.
                    _cachedId = _createdDevices.First().Key;
                }
            }
        }

        #endregion

        #region Properties

        public ICommand ClickCancelCommand
        {
            get { return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel)); }
        }

        public ICommand ClickOKCommand
        {
            // OK only closes the dialog; the owner is expected to call CreateSimulation
            // afterwards.
            get { return _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK)); }
        }

        public bool CanCreateSimulation
        {
            get { return _canCreateSimulation; }
            set
            {
                _canCreateSimulation = value;
                RaisePropertyChanged(() => CanCreateSimulation);
            }
        }

        public Dictionary<ConstructionDefinition.DeviceCatagories, string> Catagories
        {
            get { return _catagories; }
            set
            {
                _catagories = value;
                RaisePropertyChanged(() => Catagories);
            }
        }

        /// <summary>
        /// Changing the filter also stores it as the static default and rebuilds the type list,
        /// which reselects NewTypeID.
        /// </summary>
        public ConstructionDefinition.DeviceCatagories Catagory
        {
            get { return _catagory; }
            set
            {
                _catagory = value;
                _defaultDeviceCatagory = value;
                RaisePropertyChanged(() => Catagory);
                BuildConstructionList();
            }
        }

        public ObservableCollection<ConstructionDefinitionItemViewModel> ConstructionDefinitionItems
        {
            get { return _constructionDefinitionItems; }
            set
            {
                _constructionDefinitionItems = value;
                RaisePropertyChanged(() => ConstructionDefinitionItems);
            }
        }


        public Dictionary<LookupID, string> DeviceTypes
        {
            get { return _deviceTypes; }
            set
            {
                _deviceTypes = value;
                RaisePropertyChanged(() => DeviceTypes);
            }
        }

        public Dictionary<LookupID, string> DeviceTypes2
        {
            get { return _deviceTypes2; }
            set
            {
                _deviceTypes2 = value;
                RaisePropertyChanged(() => DeviceTypes2);
            }
        }

        /// <summary>
        /// Must be assigned by the owner before either command runs, because Cancel and OK
        /// dereference it.
        /// </summary>
        public IDialogCloseFactory DialogCloseFactory { get; set; }

        public bool Error
        {
            get { return _error; }
            set
            {
                _error = value;
                RaisePropertyChanged(() => Error);
            }
        }

        public Dictionary<ConstructionDefinition.DeviceGroups, string> Groups
        {
            get { return _groups; }
            set
            {
                _groups = value;
                RaisePropertyChanged(() => Groups);
            }
        }

        public ConstructionDefinition.DeviceGroups Group
        {
            get { return _group; }
            set
            {
                _group = value;
                _defaultDeviceGroup = value;
                RaisePropertyChanged(() => Group);
                BuildConstructionList();
            }
        }

        public string HostID
        {
            get { return _hostID; }
            set
            {
                _hostID = value;
                RaisePropertyChanged(() => HostID);
            }
        }

        public Dictionary<int, string> HardwareVersions
        {
            get { return _hardwareVersions; }
            set
            {
                _hardwareVersions = value;
                RaisePropertyChanged(() => HardwareVersions);
                // ShowHardwareVersions is derived from this dictionary, so its change is raised as
                // well.
                RaisePropertyChanged(() => this.ShowHardwareVersions);
            }
        }

        public int HardwareVersion
        {
            get { return _hardwareVersion; }
            set
            {
                _hardwareVersion = value;
                RaisePropertyChanged(() => HardwareVersion);
            }
        }

        public Dictionary<CommsModeType, string> ModeTypes
        {
            get { return _modeTypes; }
            set
            {
                _modeTypes = value;
                RaisePropertyChanged(() => ModeTypes);
            }
        }

        public int NewDeviceID
        {
            get { return _newTypeID.DeviceID; }
        }

        /// <summary>
        /// Used as the millions part of the full simulation id.
        /// </summary>
        public int NewDevicePrefix
        {
            get { return _newTypeID.DeviceID; }
        }

        /// <summary>
        /// Order matters here. UpdateDeviceOptions sets StatusString before UpdateNewSimulationID
        /// reads it into CanCreateSimulation. The serial then starts at one past the highest serial
        /// recorded for this type, or at 1 when none is recorded.
        /// </summary>
        public LookupID NewTypeID
        {
            get { return _newTypeID; }
            set
            {
                _newTypeID = value;
                RaisePropertyChanged(() => NewTypeID);
                UpdateDeviceOptions(NewTypeID);
                UpdateNewSimulationID();
                UpdateModeTypes();
                if (_createdDevices.ContainsKey(_newTypeID))
                {
                    SimulationID = _createdDevices[_newTypeID] + 1;
                }
                else
                {
                    SimulationID = 1;
                }
                //incrmeent ID value to find an unused id
                for(int count=999;Error&&count>0;count--)
                {
                    SimulationID += 1;
                }
            }
        }

        public CommsModeType NewModeTypeID
        {
            get { return _newModeTypeID; }
            set
            {
                _newModeTypeID = value;
                RaisePropertyChanged(() => NewModeTypeID);
                // Shows or hides the host field and refills it for Ethernet.
                UpdateHostStatus();
            }
        }

        /// <summary>
        /// Type prefix times one million plus the serial. For example, DeviceID 45 and serial 7
        /// give 45000007. Serials must stay below 1,000,000 for BuildCache to split the id back.
        /// </summary>
        public int NewSimulationID
        {
            get { return (NewDevicePrefix * 1000000) + _newSimulationID; }
        }

        public string NewSimulationIDTxt
        {
            // Same value wrapped in parentheses for display, for example "(45000007)".
            get { return String.Format("({0})", ((NewDevicePrefix * 1000000) + _newSimulationID)); }
        }

        public UInt32 PortID
        {
            get { return _portID; }
            set
            {
                _portID = value;
                RaisePropertyChanged(() => PortID);
            }
        }

        public int SimulationID
        {
            get { return _newSimulationID; }
            set
            {
                _newSimulationID = value;
                RaisePropertyChanged(() => SimulationID);
                // Every serial change re-evaluates the clash check and CanCreateSimulation.
                UpdateNewSimulationID();
            }
        }

        public bool ShowHardwareVersions
        {
            // Relies on HardwareVersions being non-null, which UpdateDeviceOptions ensures on each
            // type change.
            get { return HardwareVersions.Any(); }
        }

        public bool ShowHostID
        {
            get { return _showHostID; }
            set
            {
                _showHostID = value;
                RaisePropertyChanged(() => ShowHostID);
            }
        }

        public string StatusString
        {
            get { return _statusString; }
            set
            {
                _statusString = value;
                RaisePropertyChanged(() => StatusString);
            }
        }

        #endregion

        /// <summary>
        /// Returns null when creation is not allowed or the Ethernet endpoint cannot be bound;
        /// otherwise it returns the view model for the configured device.
        /// </summary>
        public GenericDeviceViewModel CreateSimulation()
        {
            if (CanCreateSimulation)
            {
                // The static cache is updated before the Ethernet check, so a later null return
                // still leaves this serial and type recorded.
                _createdDevices[NewTypeID] = SimulationID;
                _cachedId = NewTypeID;
                TransportInfo transportInfo = null;
                if (_newModeTypeID == CommsModeType.Ethernet)
                {
                    // Ethernet needs an address this machine can bind on the chosen port. Any
                    // other mode uses the pipe server transport.
                    if (VerifyingIPAddress(_hostID, _portID))
                    {
                        var comSpec = new ComSpec(_hostID, _portID);
                        transportInfo = new TransportInfo(CommsModeType.Ethernet, comSpec);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    transportInfo = new TransportInfo(CommsModeType.PipeServer);
                }

                // Copies the template for the type and attaches the chosen transport.
                ConstructionDefinition cd = new ConstructionDefinition(_constructionDefinitions[NewTypeID], transportInfo);
                if (cd == null)
                {
                    return null;
                }

                // Takes each channel's chosen actuator from the row with the same index. When the
                // type has channels but no actuators, StatusString blocks creation, so this loop
                // is not reached with missing rows.
                for (int index = 0; index < cd.ConfigurableChannels; index++)
                {
                    ConstructionDefinition.ConstructionDefinitionItem cdi = new ConstructionDefinition.ConstructionDefinitionItem();
                    if (cdi == null)
                    {
                        return null;
                    }
                    cdi.ActuatorName = ConstructionDefinitionItems[index].Actuator;
                    cdi.ActuatorList = ConstructionDefinitionItems[index].Actuators.ToList();
                    cd.Channels[index] = cdi;
                }

                // The full simulation id also serves, as text, as the serial number.
                return DeviceLookup.Instance().GetViewModel(cd, NewTypeID, NewSimulationID, NewSimulationID.ToString(), HardwareVersion);
            }
            return null;
        }

        /// <summary>
        /// Rebuilds a simulation from a stored XmlSimulation without a dialog. A ComSpec string
        /// selects Ethernet, otherwise the pipe server is used. Any exception while building the
        /// definition, such as an unknown type or too few stored actuators, is logged and gives
        /// null.
        /// </summary>
        public static GenericDeviceViewModel CreateSimulation(XmlSimulation simulation)
        {
            if (simulation == null)
            {
                return null;
            }

            // Created here because this static path can run before any instance has made a logger.
            _logger = new Logger(_loggerEventID, true);

            TransportInfo transportInfo = null;

            if (simulation.ComSpec != null)
            {
                ComSpec comSpec;
                ComSpec.TryParse(simulation.ComSpec, out comSpec);
                transportInfo = new TransportInfo(CommsModeType.Ethernet, comSpec);
            }
            else
            {
                transportInfo = new TransportInfo(CommsModeType.PipeServer);
            }
            ConstructionDefinition cd;
            
            try
            {
                cd = new ConstructionDefinition(_constructionDefinitions[(LookupID)simulation.DeviceType], transportInfo);

                for (int index = 0; index < cd.ConfigurableChannels; index++)
                {
                    ConstructionDefinition.ConstructionDefinitionItem cdi = new ConstructionDefinition.ConstructionDefinitionItem();
                    cdi.ActuatorName = simulation.Actuators[index].ActuatorName;
                    // The actuator choices come from the current DeviceActuators list for the
                    // type, not from the stored file.
                    cdi.ActuatorList = DeviceActuators.Instance().GetActuatorNames((LookupID)cd.DeviceType);
                    cd.Channels[index] = cdi;
                }
            }
            catch (Exception e)
            {
                _logger.LogError(EventCatagory.General, String.Format("Unable to create simulation from ThorlabsDefaultSimulations file, device id: {0}", simulation.ID), e);
                
                return null;
            }

            // Uses the stored id and serial as they are, instead of composing them from the type
            // prefix.
            return DeviceLookup.Instance().GetViewModel(cd, (LookupID)simulation.DeviceType,
                                                                simulation.ID,
                                                                simulation.SerialNo,
                                                                simulation.HardwareVersion);

        }

        #region Private Methods

        /// <summary>
        /// Refilters the types and keeps the cached type if the filter still contains it, otherwise
        /// the first match. An empty match gives the default LookupID value, which the option
        /// builders treat like any type missing from the definitions.
        /// </summary>
        private void BuildConstructionList()
        {
            DeviceTypes = DeviceLookup.Instance().DeviceNameLookup(_catagory, _group);
            NewTypeID = _cachedId.HasValue && DeviceTypes.Keys.Contains(_cachedId.Value) ? _cachedId.Value : DeviceTypes.Keys.FirstOrDefault();
        }

        private void Cancel()
        {
            DialogCloseFactory.CancelDialog();
        }

        /// <summary>
        /// A literal address is used directly. Otherwise DNS is queried and the first IPv4 address
        /// is taken. DNS errors are logged, and null is returned when no IPv4 address is found.
        /// </summary>
        private IPEndPoint GetIPEndPoint(string host, UInt32 portNo)
        {
            IPAddress safeIP;
            if (IPAddress.TryParse(host, out safeIP))
            {
                return new IPEndPoint(safeIP, (int)portNo);
            }
            else
            {
                IPAddress[] iPs = null;
                try
                {
                    iPs = Dns.GetHostAddresses(host);
                }
                catch(Exception e) 
                {
                    _logger.LogError(EventCatagory.General, String.Format("No IP address found for supplied host name {0}", host), e);
                }
                if ((iPs != null) && iPs.Any())
                {
                    var iPv4 = from ipa in iPs where ipa.AddressFamily == AddressFamily.InterNetwork select ipa;
                    if (iPv4.Any())
                    {
                        return new IPEndPoint(iPv4.First(), (int)portNo);
                    }
                }
                _logger.LogError(EventCatagory.General, String.Format("No IP V4 address found for supplied host name {0}", host), null);
                return null;
            }
        }

        /// <summary>
        /// Display text for the mode list; modes other than these two get an empty string.
        /// </summary>
        private string ModeTypeConverter(CommsModeType modeType)
        {
            string result = string.Empty;
            switch (modeType)
            {
                case CommsModeType.PipeServer:
                    {

                        result = "Standard connection";
                        break;
                    }
                case CommsModeType.Ethernet:
                    {
                        result = "Ethernet connection";
                        break;
                    }
            }
            return result;
        }

        private void OK()
        {
            DialogCloseFactory.CloseDialog();
        }

        /// <summary>
        /// Clears StatusString, then rebuilds the per-channel stage rows, hardware versions and
        /// selected version for the type. A type missing from the definitions gets empty rows, no
        /// versions and version 1.
        /// </summary>
        private void UpdateDeviceOptions(LookupID deviceType)
        {
            StatusString = "";
            if (_constructionDefinitions.ContainsKey(deviceType))
            {
                ConstructionDefinition cd = _constructionDefinitions[deviceType];
                List<ConstructionDefinitionItemViewModel> items = new List<ConstructionDefinitionItemViewModel>();
                List<string> linearActuators = DeviceActuators.Instance().GetActuatorNames(deviceType);

                //Check for missing device xml
                if (cd.ConfigurableChannels > 0)
                {
                    if (linearActuators == null || linearActuators.Count == 0)
                    {
                        StatusString = "No stage definitions available" + Environment.NewLine + "Please run Kinesis to build device definitions";
                    }
                }

                if (linearActuators != null && linearActuators.Count > 0)
                {
                    // One channel gets a single row labelled "Stage". Several channels get
                    // "Channel 1 Stage", "Channel 2 Stage" and so on. Every row defaults to the
                    // first actuator.
                    if (cd.ConfigurableChannels == 1)
                    {
                        items.Add(new ConstructionDefinitionItemViewModel()
                        {
                            Name = "Stage",
                            Actuator = linearActuators.First(),
                            Actuators = new ObservableCollection<string>(linearActuators)
                        });
                    }
                    else if (cd.ConfigurableChannels > 1)
                    {
                        for (int index = 0; index < cd.ConfigurableChannels; index++)
                        {
                            items.Add(new ConstructionDefinitionItemViewModel
                            {
                                Name = String.Format("Channel {0} Stage", index + 1),
                                Actuator = linearActuators.First(),
                                Actuators = new ObservableCollection<string>(linearActuators)
                            });
                        }
                    }
                }
                ConstructionDefinitionItems = new ObservableCollection<ConstructionDefinitionItemViewModel>(items);
                // Versions are listed highest first, and a null list becomes an empty dictionary.
                // For example, {2, 1, 3} lists as 3, 2, 1.
                HardwareVersions = cd.HardwareVersions?.OrderByDescending(item => item).ToDictionary(item => item, item => item.ToString()) ?? new Dictionary<int, string>();
                // Selects the highest version, or 1 when the list is empty. In the example above
                // it selects 3.
                HardwareVersion = (HardwareVersions.Select(item => item.Key).DefaultIfEmpty(1).Max());
            }
            else
            {
                ConstructionDefinitionItems = new ObservableCollection<ConstructionDefinitionItemViewModel>();
                HardwareVersions = new Dictionary<int, string>();
                HardwareVersion = 1;
            }
        }

        /// <summary>
        /// Raises every property derived from the type and serial, then recomputes the flags. Error
        /// holds when the full id is already in use or DeviceLookup does not know the type.
        /// Creation also needs an empty StatusString.
        /// </summary>
        private void UpdateNewSimulationID()
        {
            RaisePropertyChanged(() => NewDeviceID);
            RaisePropertyChanged(() => NewSimulationID);
            RaisePropertyChanged(() => NewSimulationIDTxt);
            RaisePropertyChanged(() => NewDevicePrefix);
            Error = _existingSimulations.Contains(NewSimulationID) || !DeviceLookup.Instance().DeviceExists(NewTypeID);
            CanCreateSimulation = !Error && String.IsNullOrEmpty(StatusString);
        }

        private void UpdateModeTypes()
        {
            Dictionary<CommsModeType, string> modeTypeDictionary = new Dictionary<CommsModeType, string>();
            // A type missing from the definitions, as when the filter matches nothing, leaves the
            // list empty and the mode at its default.
            if (_constructionDefinitions.ContainsKey(NewTypeID))
            {
                foreach (CommsModeType modeType in _constructionDefinitions[NewTypeID].AvailableCommsModes)
                {
                    modeTypeDictionary.Add(modeType, ModeTypeConverter(modeType));
                }
            }
            ModeTypes = modeTypeDictionary;
            modeTypeDictionary = null;
            
            //select valid communication mode
            NewModeTypeID = ModeTypes.Keys.FirstOrDefault();
        }

        /// <summary>
        /// On each switch to Ethernet the host field is reset to this machine's name, replacing any
        /// earlier entry.
        /// </summary>
        private void UpdateHostStatus()
        {
            if (_newModeTypeID == CommsModeType.Ethernet)
            {
                ShowHostID = true;
                HostID = Environment.MachineName.ToString();
            }
            else
            {
                ShowHostID = false;
            }
        }

        /// <summary>
        /// Resolves the endpoint and tries to bind a TCP socket to it. Success means this machine
        /// owns the address and the port is free; the socket is closed straight away. Any exception
        /// returns false, including a null endpoint from GetIPEndPoint.
        /// </summary>
        private bool VerifyingIPAddress(string host, UInt32 portNo)
        {
            _logger.LogStatusUpdate(EventCatagory.General, String.Format("Verifying IP address"));
            IPEndPoint ipEP = GetIPEndPoint(host, portNo);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Bind(ipEP);
                socket.Close();
                socket = null;
                return true;
            }
            catch (Exception e)
            {
                _logger.LogError(EventCatagory.General, String.Format("TcpIpListener Socket binding failed  with endpoint {0}:{1}, end point removed from listener", host, portNo), e);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// One row of the stage grid: a label, the chosen actuator, and its choices.
        /// CreateSimulation reads Actuator and Actuators by channel index.
        /// </summary>
        public class ConstructionDefinitionItemViewModel : ObservableObject
        {
            #region Fields

            private string _actuator;
            private ObservableCollection<string> _actuators;
            private string _name;

            #endregion

            #region Properties

            public string Actuator
            {
                get { return _actuator; }
                set
                {
                    _actuator = value;
                    RaisePropertyChanged(() => Actuator);
                }
            }

            public ObservableCollection<string> Actuators
            {
                get { return _actuators; }
                set
                {
                    _actuators = value;
                    RaisePropertyChanged(() => Actuators);
                }
            }

            public string Name
            {
                get { return _name; }
                set
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }

            #endregion
        }
    }
}

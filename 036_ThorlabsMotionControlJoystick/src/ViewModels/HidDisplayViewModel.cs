/*
 * Builds a preview of the active joystick map for display. UpdateMappings fetches the map for the
 * selected device and selected configuration. For analog, button and hat controls, it keeps those
 * whose name is a key in the map and whose mapped action FindAction resolves, and wraps each in a
 * HidDisplayItemViewModel. An action aimed at "Selected" is resolved against the selected name
 * through the selected-device manager. The three lists drive ShowAnalogs, ShowButtons and
 * ShowHats, which together set HasItems, and ShowView also depends on the device manager running.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.Joystick.Model;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Joystick.Model.Configuration;
using Thorlabs.MotionControl.Joystick.Model.HidInput;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    /// <summary>
    /// One row of the preview: four strings, each of whose setters raises its own change
    /// notification.
    /// </summary>
    public class HidDisplayItemViewModel : ObservableObject
    {
        #region Public Properties

        /// <summary>
        /// The Type of the Item
        /// </summary>
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        /// <summary>
        /// The HID Name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// The function assigned to the control
        /// </summary>
        public string Function
        {
            get { return _function; }
            set
            {
                _function = value;
                RaisePropertyChanged(() => Function);
            }
        }

        /// <summary>
        /// The target the function controls
        /// </summary>
        public string Target
        {
            get { return _target; }
            set
            {
                _target = value;
                RaisePropertyChanged(() => Target);
            }
        }
        #endregion


        #region Private Fields
        private string _type;
        private string _name;
        private string _target;
        private string _function;
        #endregion

        #region Constructor
        /// <summary>
        /// Construct an instance
        /// </summary>
        /// <param name="type"></param>
        /// <param name="controlName"></param>
        /// <param name="actionItem"></param>
        /// <param name="selectedName"></param>
        internal HidDisplayItemViewModel(string type, string controlName, HidActionMapItem actionItem, string selectedName)
        {
            Type = type;
            Name = controlName;
            // Target and Function first take the action's own keys. Only the "Selected" case below
            // overwrites them, and that comparison is exact and case-sensitive.
            Target = actionItem.TargetKey;
            Function = actionItem.ActionKey;

            //When target is "selected", load the selected map preview
            if (actionItem.TargetKey == "Selected")
            {
                // Example: ActionKey "K", TargetKey "Selected" and selectedName "S". If the
                // selected-device manager returns an action for ("S", "K"), Target and Function
                // become that action's keys. Otherwise Target becomes "S" and Function becomes
                // "Not Used".
                var currentAction = HidActionManager.Instance().SelectedDeviceManager.GetAction(selectedName, actionItem.ActionKey);
                if (currentAction != null)
                {
                    Target = currentAction.TargetKey;
                    Function = currentAction.ActionKey;
                }
                else
                {
                    Target = selectedName;
                    Function = "Not Used";
                }
            }
        }
        #endregion
        
    }

    public class HidDisplayViewModel : ObservableObject
    {
        #region Constructor

        public HidDisplayViewModel()
        {
        }

        #endregion

        #region Singleton Instancing
        private static object _instanceLock = new object();
        private static HidDisplayViewModel _instance;

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists. The
        /// inner test stops two threads that both passed the outer test from each creating an
        /// instance. The public constructor can still make separate instances that Instance does
        /// not return.
        /// </summary>
        public static HidDisplayViewModel Instance
        {
            get
            {
                if (_instance == null)
                    lock (_instanceLock)
                        if (_instance == null)
                            _instance = new HidDisplayViewModel();
                return _instance;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The HID Numeric Item View Models
        /// </summary>
        public List<HidDisplayItemViewModel> AnalogItems
        {
            get { return _analogItems; }
            set
            {
                // Setting a list also raises ShowAnalogs, because that value is derived from the
                // list and has no setter of its own.
                _analogItems = value;
                RaisePropertyChanged(() => AnalogItems);
                RaisePropertyChanged(()=>ShowAnalogs);
            }
        }

        /// <summary>
        /// Set the axis preview should be shown
        /// </summary>
        public bool ShowAnalogs
        {
            // A null list and an empty list both count as nothing to show.
            get { return _analogItems != null && _analogItems.Count > 0; }
        }

        /// <summary>
        /// The List of Buttons
        /// </summary>
        public List<HidDisplayItemViewModel> ButtonItems
        {
            get { return _buttonItems; }
            set
            {
                _buttonItems = value;
                RaisePropertyChanged(() => ButtonItems);
                RaisePropertyChanged(()=>ShowButtons);
            }
        }

        /// <summary>
        /// Set the button prev should be shown
        /// </summary>
        public bool ShowButtons
        {
            get { return _buttonItems != null && _buttonItems.Count > 0; }
        }

        /// <summary>
        /// The List of Hats
        /// </summary>
        public List<HidDisplayItemViewModel> HatItems
        {
            get { return _hatItems; }
            set
            {
                _hatItems = value;
                RaisePropertyChanged(() => HatItems);
                RaisePropertyChanged(()=>ShowHats);
            }
        }

        /// <summary>
        /// Set the hat prev should be shown
        /// </summary>
        public bool ShowHats
        {
            get { return _hatItems != null && _hatItems.Count > 0; }
        }

        private void UpdateAnalogItems(Dictionary<string, string> mappings, string selectedName)
        {
            //Loop over map input data to create viewmodels for data being
            //displayed in mapping view.
            HidDeviceManager devManger = HidDeviceManager.Instance();
            HidActionManager actions = HidActionManager.Instance();
            // The first ToDictionary maps each matching control name to FindAction's result and
            // throws ArgumentException if two controls share a name. The Where drops names whose
            // action is not found, and the second ToDictionary rebuilds the dictionary from what
            // remains. Example: mappings {"A":"K1","B":"K2"} with controls A, B and C, where
            // FindAction("K2") returns null, yields one entry, for A.
            var dic= devManger.Values.Where((item) => mappings.ContainsKey(item.Name)).ToDictionary((item) => item.Name, (HidNumericBase item) => actions.FindAction(mappings[item.Name])).Where((item) => item.Value != null).ToDictionary((item) => item.Key, (item) => item.Value);
            AnalogItems = dic.Select((item) => new HidDisplayItemViewModel("Analog", item.Key, item.Value, selectedName)).ToList();
        }

        private void UpdateButtonItems(Dictionary<string, string> mappings, string selectedName)
        {
            //Loop over map input data to create viewmodels for data being
            //displayed in mapping view.
            HidDeviceManager devManger = HidDeviceManager.Instance();
            HidActionManager actions = HidActionManager.Instance();
            // Applies the same filtering as the analog case to Buttons, labelled "Button".
            var dic = devManger.Buttons.Where((item) => mappings.ContainsKey(item.Name)).ToDictionary((item) => item.Name, (HidButton item) => actions.FindAction(mappings[item.Name])).Where((item) => item.Value != null).ToDictionary((item) => item.Key, (item) => item.Value);
            ButtonItems = dic.Select((item) => new HidDisplayItemViewModel("Button", item.Key, item.Value, selectedName)).ToList();
        }

        private void UpdateHatItems(Dictionary<string, string> mappings, string selectedName)
        {
            //Loop over map input data to create viewmodels for data being
            //displayed in mapping view.
            HidDeviceManager devManger = HidDeviceManager.Instance();
            HidActionManager actions = HidActionManager.Instance();
            // Applies the same filtering again over HatButtons, so each HidHatButton gets its own
            // "Hat" row.
            var dic = devManger.HatButtons.Where((item) => mappings.ContainsKey(item.Name)).ToDictionary((item) => item.Name, (HidHatButton item) => actions.FindAction(mappings[item.Name])).Where((item) => item.Value != null).ToDictionary((item) => item.Key, (item) => item.Value);
            HatItems = dic.Select((item) => new HidDisplayItemViewModel("Hat", item.Key, item.Value, selectedName)).ToList();
        }

        public void UpdateMappings(string selectedName)
        {
            var dev = HidDeviceManager.Instance();
            var cfg = HidConfigManager.Instance();
            var conMgr = HidConnectionManager.Instance();
            // The map is chosen by both the device manager's SelectedDeviceName and the config
            // manager's SelectedMap. selectedName is used only to resolve "Selected" targets.
            var cfgMap = conMgr.GetSelectedMap(dev.SelectedDeviceName, cfg.SelectedMap);
            // This first value is provisional and is recomputed at the end. A map whose keys match
            // no control, or no known action, still ends false.
            HasItems = cfgMap != null && cfgMap.Count>0;
            // With no map, the previous lists are cleared, so the final HasItems is false.
            if (cfgMap != null)
            {
                //Load Analog Items
                UpdateAnalogItems(cfgMap, selectedName);
                //Load Button Items
                UpdateButtonItems(cfgMap, selectedName);
                //Load Hats
                UpdateHatItems(cfgMap, selectedName);
            }
            else
            {
                AnalogItems = new List<HidDisplayItemViewModel>();
                ButtonItems = new List<HidDisplayItemViewModel>();
                HatItems = new List<HidDisplayItemViewModel>();
            }
            // HasItems can be raised twice per call: first from the map count, then from the built
            // lists.
            HasItems = ShowButtons || ShowAnalogs || ShowHats;
        }

        public bool HasItems
        {
            get { return _hasItems; }
            set
            {
                _hasItems = value;
                RaisePropertyChanged(() => HasItems);
            }
        }

        public bool ShowView
        {
            // IsRunning is read on every get. This class raises ShowView only from its setter, so
            // a change in IsRunning alone sends no notification from here.
            get { return _showView && HidDeviceManager.Instance().IsRunning; }
            set
            {
                _showView = value;
                RaisePropertyChanged(()=>ShowView);
            }
        }

        #endregion

        #region Private Properties
        private List<HidDisplayItemViewModel> _analogItems;
        private List<HidDisplayItemViewModel> _buttonItems;
        private List<HidDisplayItemViewModel> _hatItems;
        private bool _showView;
        private bool _hasItems;
        #endregion
    }
}

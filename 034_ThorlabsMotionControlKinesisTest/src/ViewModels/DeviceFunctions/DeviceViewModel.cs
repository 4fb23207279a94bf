/*
 * Top-level view model for one device. It wraps the generic device in the device-functions model,
 * sorts its elements into category view models, and tracks a single selected element together with
 * its details view model. The constructor installs placeholder categories so bindings have data
 * before InitializeTests. InitializeTests then keys ungrouped items by display name and rebuilds
 * each category from filtered copies, plus a Group category built from the model's groups.
 * Selection runs through SetSelected: it resolves the name to an element, creates that element's
 * details on demand, and pushes the name to the other categories so they stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.TestClient;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{

    public class DeviceViewModel : ObservableObject, ITestClientDeviceViewModel, IGroupOwner, IOutputViewOwner
    {
        /// <summary>
        /// Source of the device, the test items and the item groups; created once in the
        /// constructor.
        /// </summary>
        private readonly Model.DeviceFunctions.DeviceFunctions _testClientDevice;
        /// <summary>
        /// Ungrouped elements keyed by display name; null until InitializeTests runs.
        /// </summary>
        private Dictionary<string, ElementViewModel> _allDeviceElements;
        /// <summary>
        /// Grouped elements keyed by group key; null until InitializeTests runs.
        /// </summary>
        private Dictionary<string, ElementBaseViewModel> _allGroupedElements;

        /// <summary>
        /// One view model per category; SetSelected walks all of them to keep their selection in
        /// step.
        /// </summary>
        private Dictionary<CatagoriesViewModel.Catagories, CatagoriesViewModel> _groups = new Dictionary<CatagoriesViewModel.Catagories, CatagoriesViewModel>();

        public DeviceViewModel(IGenericDeviceCLI genericDevice, IOutputView outputView)
        {

            OutputView = outputView;
            
            _testClientDevice = new Model.DeviceFunctions.DeviceFunctions(genericDevice);

            // Empty placeholders; InitializeTests replaces them with filled dictionaries for the
            // same categories.
            AddGroup(CatagoriesViewModel.Catagories.Property, new Dictionary<string, ElementBaseViewModel>());
            AddGroup(CatagoriesViewModel.Catagories.Request, new Dictionary<string, ElementBaseViewModel>());
            AddGroup(CatagoriesViewModel.Catagories.Get, new Dictionary<string, ElementBaseViewModel>());
            AddGroup(CatagoriesViewModel.Catagories.Set, new Dictionary<string, ElementBaseViewModel>());
            AddGroup(CatagoriesViewModel.Catagories.Request, new Dictionary<string, ElementBaseViewModel>());   
        }

        

        private void AddGroup(CatagoriesViewModel.Catagories catagory, Dictionary<string, ElementBaseViewModel> collection)
        {
            // Assigning through the indexer replaces any existing entry for the category instead
            // of throwing, so a repeated call for the same category rebuilds it. The Groups setter
            // is not used, so no change notification is raised here.
            Groups[catagory] = new CatagoriesViewModel(this, catagory, collection);
        }
        

        public bool InitializeTests()
        {
            // The model's result is stored, but the rest of the method runs whatever that result
            // is.
            Initialized = _testClientDevice.InitializeTests();

            try
            {
                // ToDictionary throws ArgumentException if two ungrouped items share a display
                // name. The catch block rethrows it, so initialization stops there.
                _allDeviceElements = _testClientDevice.TestClientItems.Where(item => !item.Value.Grouped).ToDictionary(item => item.Value.DisplayName, item => new ElementViewModel(item.Value));
            }
            catch (System.ArgumentException)
            {
                var duplicateKeys = _testClientDevice.TestClientItems.Where(item=>!item.Value.Grouped).Select(item=>item.Value.DisplayName).ToList();
                // duplicate keys
                throw;
            }

            // Property takes every non-method element. Methods are split by MethodType into
            // Execute, Request, Set and Get, so a method with any other operation type appears in
            // none of these categories.
            AddGroup(CatagoriesViewModel.Catagories.Property, _allDeviceElements.Where(item=>!item.Value.IsMethod).ToDictionary(item => item.Key, item => (ElementBaseViewModel)item.Value));
            AddGroup(CatagoriesViewModel.Catagories.Execute, _allDeviceElements.Where(item => item.Value.IsMethod && item.Value.MethodType == Operations.Execute).ToDictionary(item => item.Key, item => (ElementBaseViewModel)item.Value));
            AddGroup(CatagoriesViewModel.Catagories.Request, _allDeviceElements.Where(item => item.Value.IsMethod && item.Value.MethodType == Operations.Request).ToDictionary(item => item.Key, item => (ElementBaseViewModel)item.Value));
            AddGroup(CatagoriesViewModel.Catagories.Set, _allDeviceElements.Where(item => item.Value.IsMethod && item.Value.MethodType == Operations.Set).ToDictionary(item => item.Key, item => (ElementBaseViewModel)item.Value));
            AddGroup(CatagoriesViewModel.Catagories.Get, _allDeviceElements.Where(item => item.Value.IsMethod && item.Value.MethodType == Operations.Get).ToDictionary(item => item.Key, item => (ElementBaseViewModel)item.Value));

            // Each model group becomes one ElementGroupViewModel under the group's own key, kept
            // apart from the ungrouped dictionary.
            _allGroupedElements = _testClientDevice.TestClientGroups.ToDictionary(item => item.Key, item => (ElementBaseViewModel)new ElementGroupViewModel(item.Value));

            AddGroup(CatagoriesViewModel.Catagories.Group, _allGroupedElements);

            // AddGroup only changed the dictionary's contents, not the Groups reference, so an
            // explicit notification is needed for bindings to refresh.
            RaisePropertyChanged(() => Groups);

            // Selects the first element when there is one; null source means every group
            // updates its selection.
            var firstElementName = _allDeviceElements.Keys.FirstOrDefault();
            // With no ungrouped elements, nothing is selected and MethodDetails stays unset.
            if (firstElementName != null)
            {
                SetSelected(null, firstElementName);
            }

            return Initialized;
        }
        

        public Dictionary<string, ElementViewModel> AllDeviceElements
        {
            // Returns the same dictionary that InitializeTests fills; it is null before then.
            get { return _allDeviceElements; }
            set
            {
                _allDeviceElements = value;
                RaisePropertyChanged(()=>AllDeviceElements);
            }
        }

        public Dictionary<CatagoriesViewModel.Catagories, CatagoriesViewModel> Groups
        {
            get { return _groups; }
            set { _groups = value; RaisePropertyChanged(()=>Groups); }
        }

        private string _selectedItemName;
        public string SelectedElementName
        {
            get { return _selectedItemName; }
            set
            {
                _selectedItemName = value;
                RaisePropertyChanged(() => SelectedElementName);

                // Only valid after InitializeTests, because both dictionaries are null before it,
                // and the name must not be null because the lookups reject null keys. Ungrouped
                // elements are checked first, so a name found in both dictionaries resolves to the
                // ungrouped element. An unknown name clears the selection.
                if (_allDeviceElements.ContainsKey(_selectedItemName))
                {
                    SelectedElementBaseViewModel = _allDeviceElements[_selectedItemName];
                }
                else if (_allGroupedElements.ContainsKey(_selectedItemName))
                {
                    SelectedElementBaseViewModel = _allGroupedElements[_selectedItemName];
                }
                else
                {
                    SelectedElementBaseViewModel = null;
                }
            }
        }


        private ElementBaseViewModel _selectedItem;
        
        public ElementBaseViewModel SelectedElementBaseViewModel
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedElementBaseViewModel);

                if (_selectedItem == null)
                {
                    // Clearing the selection also clears the details pane.
                    MethodDetails = null;
                    return;
                }

                // Details are created once per element and cached on it, so switching back to an
                // element shows the same details view model with its earlier inputs.
                if (_selectedItem.MethodDetails == null)
                {
                    _selectedItem.MethodDetails = DetailsBaseViewModel.CreateViewModel(this, _selectedItem, _testClientDevice.Device);
                }
                MethodDetails = _selectedItem.MethodDetails;
            }
        }
        

        private DetailsBaseViewModel _methodDetails;

        public DetailsBaseViewModel MethodDetails
        {
            get { return _methodDetails; }
            set
            {
                _methodDetails = value;
                RaisePropertyChanged(() => MethodDetails);
            }
        }
        
        /// <summary>
        /// The category that raised the change is skipped because it already shows the selection;
        /// every other category is told the new name.
        /// </summary>
        public void SetSelected(CatagoriesViewModel source, string selectedItem)
        {
            SelectedElementName = selectedItem;
            foreach (var group in _groups)
            {
                if (group.Value != source)
                {
                    group.Value.SelectedElement = selectedItem;
                }
            }
        }

        private bool _initialized;

        /// <summary>
        /// Holds the result of the last InitializeTests call.
        /// </summary>
        public bool Initialized
        {
            get { return _initialized; }
            set { _initialized = value;
                RaisePropertyChanged(() => Initialized);
            }
        }

        /// <summary>
        /// Output sink shared with the details view models, which log through Owner.OutputView.
        /// </summary>
        public IOutputView OutputView { get; }
    }
}

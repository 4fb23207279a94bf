/*
 * Adapts a single device control to the holder content interface and reports IsCollection as
 * false. It wraps the control in a DeviceContentViewModel, forwards the control's SettingsUpdated
 * event to the owner's DeviceSettingsUpdated, and turns DeviceDetailsChanged into change
 * notifications for the name properties. Lookups by device or by control return the match only
 * when it is this one item, and null otherwise. The Devices setter can swap the wrapped item,
 * moving both event subscriptions to the new one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class SingleDeviceContentViewModel : ObservableObject, IDeviceHolderContent
    {
        private readonly IDeviceHolderManager _owner;
        private IDeviceContentItem _content;

        public SingleDeviceContentViewModel(IDeviceHolderManager owner, DeviceUserControl deviceUserControl)
        {
            _owner = owner;
            _content = new DeviceContentViewModel(deviceUserControl.DeviceViewModel.DeviceReference, deviceUserControl);
            _content.DeviceUserControl.DeviceViewModel.SettingsUpdated += DeviceHolderViewModel_SettingsUpdated;
            Title = deviceUserControl.DeviceViewModel.DeviceTitle;
            _content.DeviceReference.DeviceDetailsChanged += DeviceReference_DeviceDetailsChanged;
        }

        /// <summary>
        /// Removes both handlers from whichever item is wrapped when the finalizer runs.
        /// </summary>
        ~SingleDeviceContentViewModel()
        {
            _content.DeviceReference.DeviceDetailsChanged -= DeviceReference_DeviceDetailsChanged;
            _content.DeviceUserControl.DeviceViewModel.SettingsUpdated -= DeviceHolderViewModel_SettingsUpdated;
        }

        private void DeviceReference_DeviceDetailsChanged(object sender, System.EventArgs e)
        {
            // Title is fixed at construction, so its notification re-reads the same value; the
            // other three read the current device reference.
            RaisePropertyChanged(() => DisplayName);
            RaisePropertyChanged(() => SerialNo);
            RaisePropertyChanged(() => Title);
            RaisePropertyChanged(() => Name);
        }

        public bool UsesDevice(DeviceReference device)
        {
            return _content.Device == device;
        }

        public bool UsesAnyDevice(List<DeviceReference> device)
        {
            // Uses the list's Contains, so the match follows DeviceReference equality.
            return device.Contains(_content.Device);
        }

        public List<IDeviceViewModel> GetViewModels()
        {
            return new List<IDeviceViewModel> { _content.DeviceUserControl.DeviceViewModel };
        }

        private void DeviceHolderViewModel_SettingsUpdated(object sender, System.EventArgs e)
        {
            // With no owner, the event is ignored.
            _owner?.DeviceSettingsUpdated(_content.Device);
        }

        public DeviceReferenceBaseViewModel DeviceReferenceViewModel
        {
            get { return _content.DeviceReference; }
        }

        public DeviceReference GetDevice(DeviceUserControl userControl)
        {
            if (_content.DeviceUserControl != userControl)
            {
                return null;
            }
            return _content.Device;
        }

        public DeviceUserControl GetUserControl(DeviceReference deviceReference)
        {
            if (_content.Device != deviceReference)
            {
                return null;
            }
            return _content.DeviceUserControl;
        }

        public List<IDeviceContentItem> Devices
        {
            get { return new List<IDeviceContentItem> { _content }; }
            set
            {
                // A null list, an empty list or one with more than one item is ignored, and the
                // current item is kept. Handlers are removed from the old item before they are
                // attached to the new one, so the old item no longer triggers notifications here.
                if (value != null && value.Count == 1)
                {
                    _content.DeviceReference.DeviceDetailsChanged -= DeviceReference_DeviceDetailsChanged;
                    _content.DeviceUserControl.DeviceViewModel.SettingsUpdated -= DeviceHolderViewModel_SettingsUpdated;
                    _content = value.First();
                    _content.DeviceUserControl.DeviceViewModel.SettingsUpdated += DeviceHolderViewModel_SettingsUpdated;
                    _content.DeviceReference.DeviceDetailsChanged += DeviceReference_DeviceDetailsChanged;
                }
            }
        }
        public DeviceReference DeviceViewModel { get { return _content.Device; } }
        public DeviceUserControl DeviceUserControl { get { return _content.DeviceUserControl; } }
        public string SerialNo { get { return _content.Device.SerialNo; } }
        public bool IsCollection { get { return false; } }
        /// <summary>
        /// Set once from the control's DeviceTitle in the constructor and not changed when Devices
        /// swaps the item.
        /// </summary>
        public string Title { get; }
        public string DisplayName { get { return _content.DeviceReference.DisplayName; } }
        public string Name { get { return _content.DeviceReference.ToString(); } }

        /// <summary>
        /// Populates the device's own HID inputs. When an owner exists, it also registers a "Set
        /// Controller Target" action labelled with the device's display name. The lambda reads
        /// _content when it fires, so after a swap it selects the current item's view model, and it
        /// always reports true.
        /// </summary>
        public void PopulateHidInputs()
        {
            _content.DeviceUserControl.DeviceViewModel.PopulateHidInputs();

            if (_owner != null)
            {
                Joystick.Model.ActionManager.HidActionManager.Instance().AddAction(
                    new Joystick.Model.ActionManager.FireAction(_content.DeviceUserControl.DeviceViewModel.DeviceReference.DisplayName, "Set Controller Target",
                        () =>
                        {
                            _owner.SelectDevice(_content.DeviceUserControl.DeviceViewModel);
                            return true;
                        }), null);
            }
        }
    }
}

/*
 * Keeps one shared view model per device, cached by the reference's Fullname, and it supplies that
 * device's display text, alias and image to the UI. Callers get instances only through the two
 * static GetDeviceReferenceViewModel overloads. These create an entry on the first request and
 * return the shared one after that, so an alias or description change made through any holder is
 * seen by all. The description comes from the device factory when the device is loaded, from a
 * default name for its type when it is not, or from a string the caller supplies.
 */
namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using DeviceManagerCLI;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Thorlabs.MotionControl.Tools.WPF;

    public class DeviceReferenceViewModel : DeviceReferenceBaseViewModel
    {
        private readonly DeviceReference _deviceReference;
        private string _extendedDescription;
        private string _aliasName;
        private bool _hasAlias;
        private bool _loaded;

        /// <summary>
        /// Static and shared by all callers, and every access below takes a lock on this
        /// dictionary. No shown code removes entries.
        /// </summary>
        private static Dictionary<string, DeviceReferenceViewModel> _deviceReferenceCache = new Dictionary<string, DeviceReferenceViewModel>();

        public static DeviceReferenceViewModel GetDeviceReferenceViewModel(DeviceReference deviceReference, bool loaded = true)
        {
            lock (_deviceReferenceCache)
            {
                if (!_deviceReferenceCache.ContainsKey(deviceReference.Fullname))
                {
                    _deviceReferenceCache.Add(deviceReference.Fullname,
                        new DeviceReferenceViewModel(deviceReference, loaded));
                }

                DeviceReferenceViewModel model = _deviceReferenceCache[deviceReference.Fullname];
                // A cached entry that is not loaded is upgraded the first time a loaded request
                // arrives, and its default description is replaced by the factory name. Every
                // other case, including an entry just created here, only fetches the image again.
                // Example: an entry created with loaded false and then requested with loaded true
                // runs SetLoaded once, and later loaded requests take the else branch.
                if (!model.Loaded & loaded)
                {
                    model.SetLoaded();
                }
                else
                {
                    model.ReloadImage();
                }

                return model;
            }
        }

        public static DeviceReferenceViewModel GetDeviceReferenceViewModel(DeviceReference deviceReference, string description)
        {
            lock (_deviceReferenceCache)
            {
                // An existing entry is returned unchanged, so description is used only when the
                // entry is first created by this overload.
                if (!_deviceReferenceCache.ContainsKey(deviceReference.Fullname))
                {
                    _deviceReferenceCache.Add(deviceReference.Fullname,
                        new DeviceReferenceViewModel(deviceReference, description));
                }

                return _deviceReferenceCache[deviceReference.Fullname];
            }
        }

        private DeviceReferenceViewModel(DeviceReference deviceReference, bool loaded = true)
        {
            
            //if the device is loaded then it may use a different name.
            //else use the default
            _loaded = loaded;
            _deviceReference = deviceReference;
            // Loaded devices look up their name by serial number, and unloaded ones get a default
            // keyed by the integer value of the device type.
            Description = loaded ? DeviceFactory.GetDeviceInfo(deviceReference.SerialNo).GetStdDeviceName() 
            : StaticDeviceInfo.GetStandardDefaultName((int)_deviceReference.DeviceType);

            Image = DeviceManager.GetImage(deviceReference.SerialNo);
            UpdateAlias(false);
        }

        private DeviceReferenceViewModel(DeviceReference deviceReference, string description)
        {
            _loaded = false;
            _deviceReference = deviceReference;
            // Marked as not loaded, so a later loaded request through the first overload replaces
            // this trimmed description with the factory name.
            Description = description.Trim();

            Image = DeviceManager.GetImage(deviceReference.SerialNo);
            UpdateAlias(false);
        }

        private void SetLoaded()
        {
            _loaded = true;
            Description = DeviceFactory.GetDeviceInfo(_deviceReference.SerialNo).GetStdDeviceName();

            Image = DeviceManager.GetImage(_deviceReference.SerialNo);
            UpdateAlias(false);
        }

        	private void ReloadImage()
		{
			Image = DeviceManager.GetImage(_deviceReference.SerialNo);
		}

        public void UpdateAlias(bool reload)
        {
            // The reload flag is passed through to the configuration manager, and the constructors
            // and SetLoaded pass false. A null or empty alias counts as no alias, and DisplayName
            // then falls back to Description.
            _aliasName = DeviceConfigurationManager.Instance.GetDeviceAlias(_deviceReference.Fullname, reload);
            _hasAlias = !string.IsNullOrEmpty(_aliasName);
            RaisePropertyChanged(() => HasAlias);
            RaisePropertyChanged(() => AliasName);
            RaisePropertyChanged(() => DisplayName);

			FireDeviceDetailsChanged();
        }

        /// <summary>
        /// Sets the alias directly without asking the configuration manager, and raises the same
        /// notifications as the other overload.
        /// </summary>
        public void UpdateAlias(string alias)
        {
            _aliasName = alias;
            _hasAlias = !string.IsNullOrEmpty(_aliasName);
            RaisePropertyChanged(() => HasAlias);
            RaisePropertyChanged(() => AliasName);
            RaisePropertyChanged(() => DisplayName);

			FireDeviceDetailsChanged();
        }

        public DeviceReference Device => _deviceReference;

        public bool HasAlias => _hasAlias;

        public string AliasName => _aliasName;

        public override bool ShowExtendedDescription => !string.IsNullOrEmpty(_extendedDescription);

        public string ExtendedDescription
        {
            get => _extendedDescription;
            set
            {
                _extendedDescription = value;
                RaisePropertyChanged(() => ExtendedDescription);
                // ShowExtendedDescription is derived from this value, so its change is raised here
                // as well.
                RaisePropertyChanged(() => ShowExtendedDescription);

                FireDeviceDetailsChanged();
            }
        }

        public override string DisplayName
        {
            get { return this._hasAlias ? this._aliasName : this.Description; }
        }

        public override string SerialNo { get { return this._deviceReference.SerialNo; } }

        public override string FullDescription
        {
            // The Fullname and Description are joined by a single space.
            get { return this._deviceReference.Fullname + " " + this.Description; }
        }

        public bool Loaded => _loaded;

        public override string ToString()
        {
            // Returns the same Fullname that keys the cache.
            return _deviceReference.Fullname;
        }
    }
}

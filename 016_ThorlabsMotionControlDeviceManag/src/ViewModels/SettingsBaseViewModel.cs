/*
 * Supplies the shared state of device settings panels: validity, which settings source is shown,
 * editability, and the owner that must be told of edits. The non-generic class keeps flags that
 * views bind to. The generic class adds the device settings type: it reads flags in GetSettings
 * and leaves PutSettings to each subclass. Edits reach the owner through MarkAsModified, which
 * derived classes can silence by clearing _updateOwner.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public abstract class SettingsBaseViewModel : ObservableObject
    {
        protected SettingsBaseViewModel()
        {

        }
        private bool _isValid = false;
        public bool ActiveSettings
        {
            get { return _activeSettings; }
            set
            {
                _activeSettings = value;
                RaisePropertyChanged(() => ActiveSettings);
            }
        }
        private bool _activeSettings;

        private bool _isValidOverride = true;
        /// <summary>
        /// Starts true, so IsValid follows the stored flag alone until this is cleared; a change
        /// raises the notification for IsValid rather than for this property.
        /// </summary>
        public virtual bool IsValidOverride
        {
            get { return _isValidOverride; }
            set
            {
                if (_isValidOverride != value)
                {
                    _isValidOverride = value;
                    RaisePropertyChanged(() => IsValid);
                }
            }
        }

        /// <summary>
        /// True only when both the stored flag and the override are true; for example, stored true
        /// with override false reads false.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _isValid && IsValidOverride;
            }
            set { _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        private bool _uploadedSettings;
        public bool UploadedSettings
        {
            get { return _uploadedSettings; }
            set
            {
                _uploadedSettings = value;
                RaisePropertyChanged(() => UploadedSettings);
            }
        }

        private bool _currentSettings;
        public bool CurrentSettings
        {
            get { return _currentSettings; }
            set
            {
                _currentSettings = value;
                RaisePropertyChanged(() => CurrentSettings);
                // StartupSettings is computed from CurrentSettings, so its notification must be
                // raised here too.
                RaisePropertyChanged(() => StartupSettings);
            }
        }

        public bool StartupSettings
        {
            get { return !CurrentSettings; }
        }

        private bool _customSettings;
        public bool CustomSettings
        {
            get { return _customSettings; }
            set
            {
                _customSettings = value;
                RaisePropertyChanged(() => CustomSettings);
            }
        }

        public virtual bool DisplaySetting
        {
            get
            {
                return true;
            }
        }

        public virtual void Reset()
        {

        }
    }

    public abstract class SettingsBaseViewModel<U> : SettingsBaseViewModel
        where U : IDeviceSettingsBase
    {
        protected readonly IEditableSource _owner;
        protected bool _updateOwner;

        /// <summary>
        /// Both constructors start with IsValid true and CanEdit false; the constructor without a
        /// column argument places the panel in column 1.
        /// </summary>
        protected SettingsBaseViewModel(IEditableSource owner, int column, bool advancedSettings)
            : base()
        {
            _owner = owner;
            _updateOwner = true;
            Column = column;
            IsValid = true;
            _advancedSettings = advancedSettings;
            CanEdit = false;
        }

        protected SettingsBaseViewModel(IEditableSource owner, bool advancedSettings)
            : base()
        {
            _owner = owner;
            _updateOwner = true;
            Column = 1;
            IsValid = true;
            _advancedSettings = advancedSettings;
            CanEdit = false;
        }

        /// <summary>
        /// Non-advanced panels become editable whatever the argument, while advanced ones follow
        /// it: advanced with false gives CanEdit false, and non-advanced with false gives true.
        /// </summary>
        public virtual void SetEditable(bool canEdit)
        {
            CanEdit = canEdit || !_advancedSettings;
        }

        private bool _canEdit;
        public bool CanEdit
        {
            get { return _canEdit; }
            set
            {
                _canEdit = value;
                RaisePropertyChanged(()=>CanEdit);
            }
        }

        public int Column { get; }

        private readonly bool _advancedSettings;
        public bool AdvancedSettings
        {
            get { return _advancedSettings; }
        }


        /// <summary>
        /// Copies only the custom and uploaded flags from the device settings; overrides can read
        /// the rest.
        /// </summary>
        public virtual void GetSettings(U deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            CustomSettings = deviceSettings.IsCustomSettings;
            UploadedSettings = deviceSettings.IsUploadedSettings;
        }

        public abstract void PutSettings(U deviceSettings);

        /// <summary>
        /// Notifies the owner only when updates are enabled and an owner was supplied; a null owner
        /// is skipped.
        /// </summary>
        protected void MarkAsModified()
        {
            if (_updateOwner)
            {
                if (_owner != null)
                {
                    _owner.MarkAsModified();
                }
            }
        }


    }
}

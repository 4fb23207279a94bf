/*
 * Settings page with a single action: after a Yes/No confirmation it asks an
 * IResetParametersToDefaults handler to restore the device's factory parameters. Loading marks the
 * page valid and active, and saving writes nothing back. ResetParametersToDefaultsActive mirrors
 * the handler's flag, read at construction and again after each confirmed reset, with a missing
 * handler treated as inactive.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels
{
    public class ResetParametersToDefaultViewModel : PiezoSettingsBaseViewModel<IPiezoDeviceSettings>
     {
        #region Construction

        public ResetParametersToDefaultViewModel(IEditableSource owner, IResetParametersToDefaults resetParametersToDefaultsHandler, int column = 1)
            : base(owner, false)
        {
            _resetParametersToDefaultsHandler = resetParametersToDefaultsHandler;
            // A null handler leaves the flag false without touching the handler.
            ResetParametersToDefaultsActive = (_resetParametersToDefaultsHandler != null) && _resetParametersToDefaultsHandler.ResetParametersToDefaultsActive;
        }

        #endregion

        #region POD me

        public override bool DisplaySetting { get { return CurrentSettings; } }

        #endregion

        #region Load/Save Settings

        public override void GetSettings(IPiezoDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadType)
        {
            base.GetSettings(deviceSettings, settingsLoadType);
            // Set unconditionally after the base load; no field of deviceSettings is inspected
            // here.
            IsValid = true;
            ActiveSettings = true;
        }
        public override void PutSettings(IPiezoDeviceSettings deviceSettings)
        {
        }

        #endregion

        #region Reset Stage Parameters to Factory Defaults

        public ICommand ClickResetParametersToDefaultsCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                if (_resetParametersToDefaultsCommand == null)
                    _resetParametersToDefaultsCommand = new RelayCommand(ResetParametersToDefaults);
                return _resetParametersToDefaultsCommand;
            }
        }

        private void ResetParametersToDefaults()
        {
            // The handler is checked first, so with no handler the confirmation box is never
            // shown; only a Yes answer proceeds.
            if ((_resetParametersToDefaultsHandler != null) && MessageBox.Show("This command will reset the device's Parameters to their factory defaults" + Environment.NewLine + "Do you wish to continue." , "Factory Reset", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                _resetParametersToDefaultsHandler.ResetParameters();
                // The flag is read again after the reset so the view shows any change the handler
                // made.
                ResetParametersToDefaultsActive = _resetParametersToDefaultsHandler.ResetParametersToDefaultsActive;
            }
        }

        public bool ResetParametersToDefaultsActive
        {
            get {  return _resetParametersToDefaultsActive; }
            set
            {
            	// There is no equality check, so every assignment raises a change notification.
            	_resetParametersToDefaultsActive = value;
                RaisePropertyChanged(() => ResetParametersToDefaultsActive);
            }
        }

        private readonly IResetParametersToDefaults _resetParametersToDefaultsHandler;
        private ICommand _resetParametersToDefaultsCommand;
        private bool _resetParametersToDefaultsActive;

        #endregion

    }
}

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    /// <summary>
    /// ViewModel for the Control settings.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels.LaserSettingsViewModel" />
    public class ControlSettingsViewModel : LaserSettingsViewModel
    {
        /// <summary>
        /// The milliamp step size value
        /// </summary>
        private DecimalUpDownViewModel _mAmpStepViewModel;
        /// <summary>
        /// The milliwatt step size value
        /// </summary>
        private DecimalUpDownViewModel _mWattStepViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlSettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner">The settings owner.</param>
        public ControlSettingsViewModel(IEditableSource owner)
            : base(owner,false)
        {
            
        }
        #region Methods
        /// <summary>
        /// Gets the display units for the given mode.
        /// </summary>
        /// <param name="mode">bit mask indicating the mode for which display units are required</param>
        /// <returns></returns>
        protected string DisplayUnits(int mode)
        {
            return "";
        }

        /// <summary>
        /// Retrieves the control settings.
        /// </summary>
        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            // IsValid is cleared first, so a missing Control section leaves this item invalid and
            // the owner skips it on put and reset.
            IsValid = false;

            base.GetSettings(deviceSettings, settingsLoadOption);
            if (deviceSettings.Control != null)
            {
                var settings = deviceSettings.Control;
                // Owner updates are suppressed while the view models are replaced, so loading
                // values does not count as a user edit.
                _updateOwner = false;
                // Current step ranges from 0.01 to 1.00 mA in steps of 0.01. Power uses 0.0001 to
                // 1.00 mW in steps of 0.001, which matches the jog popup limits.
                MAmpStepViewModel = new DecimalUpDownViewModel(_owner, settings.MAmpStepSize, 0.01M, 1.00M, 0.01M, "mA", "");
                MWattStepViewModel = new DecimalUpDownViewModel(_owner, settings.MWattStepSize, 0.0001M, 1.00M, 0.001M, "mW", "");
                _updateOwner = true;
                ActiveSettings = settings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            var settings = deviceSettings.Control;
            if(settings != null)
            {
                // The step view models only exist after a successful GetSettings; the owner only
                // calls this for valid items, which ensures they exist.
                settings.MAmpStepSize = this._mAmpStepViewModel.Value;
                settings.MWattStepSize = this._mWattStepViewModel.Value;
            }
        }

		#endregion Methods

		#region Properties

		/// <summary>
		/// Gets or sets the milliamp step size view model.
		/// </summary>
		/// <value>
		/// The milliamp step size view model.
		/// </value>
		public DecimalUpDownViewModel MAmpStepViewModel
		{
			get { return _mAmpStepViewModel; }
			set
			{
				_mAmpStepViewModel = value;
				RaisePropertyChanged(() => MAmpStepViewModel);
			}
		}

		/// <summary>
		/// Gets or sets the milliwatt step size view model.
		/// </summary>
		/// <value>
		/// The milliwatt step size view model.
		/// </value>
		public DecimalUpDownViewModel MWattStepViewModel
		{
			get { return _mWattStepViewModel; }
			set
			{
				_mWattStepViewModel = value;
				RaisePropertyChanged(() => MWattStepViewModel);
			}
		}

		#endregion Properties
	}
}

/*
 * Presents the laser polarity as a choice from described enum values. The constructor fills
 * PolarityModes with a description for each PolarityModes value, for a selector to bind to.
 * GetSettings loads the device polarity into PolarityMode with owner updates off. ValidateValue is
 * given POLARITY_POSITIVE as its fallback. PutSettings copies PolarityMode back.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;
    
    /// <summary>
    /// Encapsulates the LaserPolaritySettings object.
    /// </summary>
    public class LaserPolaritySettingsViewModel : LaserSettingsViewModel
    {
        /// <summary>
        /// Current selection; written by GetSettings and the UI, read by PutSettings.
        /// </summary>
        LaserDiodeStatus.PolarityModes _polarityMode;
        /// <summary>
        /// Enum value to display text, used as the selector's item source.
        /// </summary>
        private Dictionary<LaserDiodeStatus.PolarityModes, string> _polarityModes;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LaserPolaritySettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public LaserPolaritySettingsViewModel(IEditableSource owner) : 
            base(owner, false)
        {
            PolarityModes = EnumAttribute.EnumDescriptions<LaserDiodeStatus.PolarityModes>();
        }

        public override void GetSettings(ILaserDiodeDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            LaserPolaritySettings laserSettings = deviceSettings.Polarity;
            if (laserSettings != null)
            {
                _updateOwner = false;  //ensure "modified" is not set
                // Going through the property raises the change notification. With _updateOwner
                // false, its MarkAsModified call doesn't flag the page.
                PolarityMode = laserSettings.LaserPolarity.ValidateValue(LaserDiodeStatus.PolarityModes.POLARITY_POSITIVE);
                _updateOwner = true;

                // Page is active only when this section applies to the requested load option.
                ActiveSettings = (laserSettings as DeviceSettingsSectionBase).IsActiveSettings(settingsLoadOption);

                IsValid = true;
            }
        }
            

        public override void PutSettings(ILaserDiodeDeviceSettings deviceSettings)
        {
            LaserPolaritySettings laserSettings = deviceSettings.Polarity;
            if (laserSettings != null)
            {
                // A null Polarity section is skipped, so the selection is then not saved.
                laserSettings.LaserPolarity = PolarityMode;
            }
        }

        
        public Dictionary<LaserDiodeStatus.PolarityModes, string> PolarityModes  
        {
            get { return _polarityModes;} 
            set { _polarityModes = value; RaisePropertyChanged(() => PolarityModes);}
        }
        
        public LaserDiodeStatus.PolarityModes PolarityMode
        {
            get { return _polarityMode; }
            // MarkAsModified runs on every assignment, even of the same value.
            set { _polarityMode = value; RaisePropertyChanged(() => PolarityMode);  MarkAsModified();}
        }

    }
}

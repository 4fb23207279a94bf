/*
 * Edits two enumerated options of the position demanding section: where the low-voltage output is
 * routed and the open-loop hold mode. The constructor builds the description dictionaries that
 * serve as the choice lists. GetSettings passes each stored value through
 * EnumAttribute.ValidateValue with a fallback (CentreUm and Hold) and loads it while _updateOwner
 * is held false. PutSettings copies the two selections back. If the section is null, GetSettings
 * leaves IsValid false and PutSettings writes nothing.
 */
namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    using DeviceManagerCLI;

    using DeviceManagerUI.ViewModels;

    using Tools.Common;

    using PositionAlignerCLI;

    using System.Collections.Generic;

    using static PositionAlignerCLI.PositionAlignerPosDemandParameters;

    public class PosDemandSettings3ViewModel : PositionAlignerSettingsViewModel
    {
        #region Public Constructors

        public PosDemandSettings3ViewModel(IEditableSource owner) : base(owner, false)
        {
            // Both lists come from the enum descriptions and are built once here, so GetSettings
            // only has to pick values from them.
            LVRoutes = EnumAttribute.EnumDescriptions<PositionAlignerLVRoutes>();
            OpenLoopHoldModes = EnumAttribute.EnumDescriptions<PositionAlignerOpenLoopHoldValues>();
        }

        #endregion Public Constructors

        #region Public Methods

        public override void GetSettings(IPositionAlignerDeviceSettings deviceSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IsValid = false;
            base.GetSettings(deviceSettings, settingsLoadOption);

            PositionDemandingSettings positionDemandingSettings = deviceSettings.PositionDemanding;
            if (positionDemandingSettings != null)
            {
                _updateOwner = false;
                // CentreUm is the fallback given to ValidateValue for the stored route. The
                // open-loop option on the next line uses Hold in the same way.
                LVRoute = EnumAttribute.ValidateValue(positionDemandingSettings.LowVoltageOutputRoute, PositionAlignerLVRoutes.CentreUm);
                OpenLoopHoldMode = EnumAttribute.ValidateValue(positionDemandingSettings.OpenLoopOption, PositionAlignerOpenLoopHoldValues.Hold);
                _updateOwner = true;
                ActiveSettings = positionDemandingSettings.IsActiveSettings(settingsLoadOption);
                IsValid = true;
            }
        }

        public override void PutSettings(IPositionAlignerDeviceSettings deviceSettings)
        {
            PositionDemandingSettings positionDemandingSettings = deviceSettings.PositionDemanding;
            if (positionDemandingSettings != null)
            {
                // Written through the properties, which return the backing fields, so the section
                // receives exactly what is selected in the view.
                positionDemandingSettings.LowVoltageOutputRoute = LVRoute;
                positionDemandingSettings.OpenLoopOption = OpenLoopHoldMode;
            }
        }

        #endregion Public Methods

        #region Private Fields

        private PositionAlignerLVRoutes _lvRoute;

        private Dictionary<PositionAlignerLVRoutes, string> _lvRoutes;

        private PositionAlignerOpenLoopHoldValues _openLoopHoldMode;

        private Dictionary<PositionAlignerOpenLoopHoldValues, string> _openLoopHoldModes;

        #endregion Private Fields

        #region Public Properties

        public PositionAlignerLVRoutes LVRoute
        {
            get
            {
                return _lvRoute;
            }
            set
            {
                _lvRoute = value;
                RaisePropertyChanged(() => LVRoute);
                // Selecting a route or hold mode calls MarkAsModified, whereas the two dictionary
                // setters only raise change notifications.
                MarkAsModified();
            }
        }

        public Dictionary<PositionAlignerLVRoutes, string> LVRoutes
        {
            get
            {
                return _lvRoutes;
            }
            set
            {
                _lvRoutes = value;
                RaisePropertyChanged(() => LVRoutes);
            }
        }

        public PositionAlignerOpenLoopHoldValues OpenLoopHoldMode
        {
            get
            {
                return _openLoopHoldMode;
            }
            set
            {
                _openLoopHoldMode = value;
                RaisePropertyChanged(() => OpenLoopHoldMode);
                MarkAsModified();
            }
        }

        public Dictionary<PositionAlignerOpenLoopHoldValues, string> OpenLoopHoldModes
        {
            get
            {
                return _openLoopHoldModes;
            }
            set
            {
                _openLoopHoldModes = value;
                RaisePropertyChanged(() => OpenLoopHoldModes);
            }
        }

        #endregion Public Properties
    }
}

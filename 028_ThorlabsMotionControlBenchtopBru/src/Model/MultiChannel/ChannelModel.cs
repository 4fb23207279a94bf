/*
 * Pairs one channel's settings view model with the view model that displays that channel. The pair
 * is set at construction and exposed only within the assembly.
 */
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model.MultiChannel
{
    public class ChannelModel
    {
        #region Fields

        private SettingsViewModel _settings;
        private BenchtopBrushlessBaseViewModel _display;

        #endregion Fields

        #region Constructors

        public ChannelModel(SettingsViewModel settings, BenchtopBrushlessBaseViewModel display)
        {
            // Both arguments are stored as given, with no null check, and nothing in the class
            // reassigns them.
            _settings = settings;
            _display = display;
        }

        #endregion Constructors

        #region Properties

        internal SettingsViewModel SettingsViewModel
        {
            get { return _settings; }
        }

        internal BenchtopBrushlessBaseViewModel DisplayViewModel
        {
            get { return _display; }
        }

        #endregion Properties
    }
}

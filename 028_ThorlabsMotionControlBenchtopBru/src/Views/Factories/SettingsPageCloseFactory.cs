using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.MultiChannel;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Views.Factories
{
    /// <summary>
    /// Closes a page of the multi-channel settings dialog through the dialog: a page's own OK or
    /// Cancel acts as the dialog's, and while the dialog is busy running every page's OK or Cancel
    /// it does nothing, so the dialog closes once.
    /// </summary>
    internal class SettingsPageCloseFactory : IDialogCloseFactory
    {
        private readonly MultiSettingsViewModel _dialog;

        public SettingsPageCloseFactory(MultiSettingsViewModel dialog)
        {
            _dialog = dialog;
        }

        public void CloseDialog()
        {
            if (!_dialog.IsBusy)
            {
                _dialog.ClickOKCommand.Execute(null);
            }
        }

        public void CancelDialog()
        {
            if (!_dialog.IsBusy)
            {
                _dialog.ClickCancelCommand.Execute(null);
            }
        }
    }
}

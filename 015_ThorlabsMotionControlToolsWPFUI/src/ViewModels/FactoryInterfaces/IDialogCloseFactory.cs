/*
 * Contract offering two ways to end a dialog: close or cancel.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces
{
    public interface IDialogCloseFactory
    {
        void CloseDialog();
        void CancelDialog();
    }
}

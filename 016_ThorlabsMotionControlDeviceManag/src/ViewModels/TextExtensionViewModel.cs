/*
 * Pairs a MoreBar owner with text extension content by passing both to the base constructor.
 */
namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class TextExtensionViewModel : ExtMoreItemBase
    {
        public TextExtensionViewModel(MoreBarViewModel owner, TextExtensionContentViewModel content) : base(owner, content)
        {
        }
    }
}

using System.Windows;

namespace Thorlabs.MotionControl.GenericMotorUI.Views.Factories
{
    /// <summary>
    /// Gives the position loop section the window that owns the tuner dialogs.
    /// </summary>
    public class TunerFactory
    {
        public TunerFactory(Window parent)
        {
            Parent = parent;
        }

        public Window Parent { get; }
    }
}

using System.Windows;

namespace Thorlabs.MotionControl.GenericPiezoUI.Views
{
    /// <summary>
    /// Jog step entry of a piezo panel.
    /// </summary>
    public partial class ExtJogParamsView
    {
        public ExtJogParamsView()
        {
            InitializeComponent();
        }

        public IInputElement FocusElement()
        {
            return uiStepSize;
        }
    }

    /// <summary>
    /// Target entry of a piezo panel.
    /// </summary>
    public partial class TargetControlView
    {
        public TargetControlView()
        {
            InitializeComponent();
        }

        public IInputElement FocusElement()
        {
            return uiTarget;
        }
    }
}

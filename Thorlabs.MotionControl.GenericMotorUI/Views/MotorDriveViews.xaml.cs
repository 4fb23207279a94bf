/*
 * Code-behind for four WPF views built from XAML, each of which loads its markup in its
 * constructor through InitializeComponent. The drive view and the jog parameters view also name
 * the control to focus first: the target entry and the step size box.
 */
using System.Windows;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.GenericMotorUI.Views
{
    /// <summary>
    /// Target entry with move, home and stop.
    /// </summary>
    public partial class MotorDriveView
    {
        public MotorDriveView()
        {
            InitializeComponent();
        }

        public MotorDriveViewModel ViewModel { get; set; }

        public IInputElement FocusElement()
        {
            // uiTarget and uiStepSize are elements named in each view's XAML.
            return uiTarget;
        }
    }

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

    public partial class ExtDriveArrayParamsView
    {
        public ExtDriveArrayParamsView()
        {
            InitializeComponent();
        }
    }

    public partial class ButtonArrayVelocityControllerView
    {
        public ButtonArrayVelocityControllerView()
        {
            InitializeComponent();
        }

        public ButtonArrayVelocityControllerViewModel ViewModel { get; set; }
    }
}

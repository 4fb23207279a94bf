using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.Views
{
    /// <summary>
    /// Jog step editor; the display panel focuses its step box when the drop-down opens.
    /// </summary>
    public partial class ExtJogParamsView : UserControl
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
}

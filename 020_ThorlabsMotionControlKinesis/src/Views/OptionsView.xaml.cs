/*
 * Code-behind for the options dialog. At run time it restores and saves its position under its
 * type name, is owned by the given parent, limits its height to the primary screen and gives its
 * view model a DialogCloseFactory built on this window. It also watches key presses for a
 * three-step Left Ctrl sequence that sets two feature flags on the view model.
 */
#region Using directives
using System.Windows;
using System.Windows.Input;

using Thorlabs.MotionControl.Kinesis.ViewModels;

using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories;
using Thorlabs.MotionControl.Tools.Common;

#endregion // Using directives

namespace Thorlabs.MotionControl.Kinesis.Views
{
    /// <summary>
    /// Interaction logic for OptionsView.xaml
    /// </summary>
    public partial class OptionsView 
    {
        #region Fields

        private readonly OptionsViewModel _viewModel;
        /// <summary>
        /// Progress through the Ctrl+A, Ctrl+P, Ctrl+T sequence: 0 means none, 1 means after A and
        /// 2 means after P.
        /// </summary>
        private int _easterEgg = 0; 
        #endregion // Fields

        #region Constructor

        public OptionsView(Window parent, OptionsViewModel viewModel)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
            }
            else
            {
                InitializeComponent();

                Loaded += (sender, args) => this.LoadPosition(GetType().Name);
                Closing += (sender, args) => this.SavePosition(GetType().Name);

                Owner = parent;

                DataContext = viewModel;
                viewModel.DialogCloseFactory = new DialogCloseFactory(this);

                _viewModel = viewModel;

                MaxHeight = System.Windows.SystemParameters.PrimaryScreenHeight;
            }
        } 
        #endregion // Constructor

        #region Methods

        /// <summary>
        /// Any key other than Left Ctrl resets progress, so Ctrl+A, then Ctrl+X, then Ctrl+P leaves
        /// it at 0. Left Ctrl key events themselves are ignored, so holding Ctrl between letters
        /// keeps the progress. Only Left Ctrl counts, and Right Ctrl never advances the sequence.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.A && Keyboard.IsKeyDown(Key.LeftCtrl))
                _easterEgg = 1;
            else if (e.Key == Key.P && Keyboard.IsKeyDown(Key.LeftCtrl) && _easterEgg == 1)
                _easterEgg = 2;
            else if (e.Key == Key.T && Keyboard.IsKeyDown(Key.LeftCtrl) && _easterEgg == 2)
            {
                _viewModel.FeatureEnable = false;
                _viewModel.ShowFeatureEnable = !AccessLevels.EnableAllCommsLoggingLevels;
            }
            else if(e.Key != Key.LeftCtrl)
                _easterEgg = 0;
        }

        #endregion // Methods

    }
}

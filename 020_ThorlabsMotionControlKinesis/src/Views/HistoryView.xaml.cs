/*
 * Builds the history dialog. In the designer only the XAML is loaded. At run time the window also
 * restores and saves its position, takes the history view model as its data context and is owned
 * by the given parent.
 */
#region Using directives
using System;
using System.Windows;

using Thorlabs.MotionControl.Kinesis.ViewModels;

using Thorlabs.MotionControl.Tools.WPF;

#endregion // Using directives

namespace Thorlabs.MotionControl.Kinesis.Views
{
    /// <summary>
    /// Interaction logic for HistoryView.xaml
    /// </summary>
    public partial class HistoryView
    {
        #region Constructor

        public HistoryView(Window parent, HistoryViewModel historyViewModel)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
            }
            else
            {
                try
                {
                    InitializeComponent();
                }
                catch (Exception)
                {
                    //Carry On
                }

                // GetType().Name is the key for both loading and saving, so every instance of this
                // type shares one stored position.
                Loaded += (sender, args) => this.LoadPosition(GetType().Name);
                Closing += (sender, args) => this.SavePosition(GetType().Name);

                DataContext = historyViewModel;
                this.Owner = parent; 
            }
        }

        #endregion // Constructor
    }
}

/*
 * User control that exposes a ParameterCollection dependency property, a list of element item view
 * models that a parent can bind or set; its constructor only loads the XAML content.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for InputParametersCollection.xaml
    /// </summary>
    public partial class InputParametersCollection : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// The default is null, so the control starts with no list. Only assigning a different list
        /// instance raises a property change; adding items to the same List does not notify.
        /// </summary>
        public static readonly DependencyProperty ParameterCollectionProperty =
            DependencyProperty.Register("ParameterCollection", typeof(List<ViewModels.DeviceFunctions.ElementItemViewModel>), typeof(InputParametersCollection), new PropertyMetadata(null));


        public List<ViewModels.DeviceFunctions.ElementItemViewModel> ParameterCollection
        {
            get { return (List<ViewModels.DeviceFunctions.ElementItemViewModel>)GetValue(ParameterCollectionProperty); }
            set { SetValue(ParameterCollectionProperty, value); }
        }

        #endregion
        public InputParametersCollection()
        {
            InitializeComponent();
        }
    }
}

namespace Thorlabs.MotionControl.KinesisSimulator.Views
{
	using System.Windows;

	/// <summary>
	/// Interaction logic for InertialMotorView.xaml
	/// </summary>
	public partial class InertialMotorView
	{
		/// <summary>
		/// Code-behind only loads the XAML, which declares a single channel selector.
		/// </summary>
		public InertialMotorView()
		{
			this.InitializeComponent();
		}
	}
}

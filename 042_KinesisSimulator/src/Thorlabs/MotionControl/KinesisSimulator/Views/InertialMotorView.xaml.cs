namespace Thorlabs.MotionControl.KinesisSimulator.Views
{
	using System.Windows;

	/// <summary>
	/// Interaction logic for InertialMotorView.xaml
	/// </summary>
	public partial class InertialMotorView
	{
		/// <summary>
		/// Code-behind only loads the XAML, which binds the channel, positions and target and the zero, jog, move and stop commands.
		/// </summary>
		public InertialMotorView()
		{
			this.InitializeComponent();
		}
	}
}

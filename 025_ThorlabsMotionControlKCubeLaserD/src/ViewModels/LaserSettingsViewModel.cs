using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
	/// <summary>
	/// Base ViewModel for Laser diode settings.
	/// </summary>
	/// <seealso cref="Thorlabs.MotionControl.DeviceManagerUI.ViewModels.SettingsBaseViewModel{Thorlabs.MotionControl.KCube.LaserDiodeCLI.ILaserDiodeDeviceSettings}" />
	public abstract class LaserSettingsViewModel : SettingsBaseViewModel<ILaserDiodeDeviceSettings>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LaserSettingsViewModel" /> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="advancedSettings">if set to <c>true</c> [advanced settings].</param>
		protected LaserSettingsViewModel(IEditableSource owner, bool advancedSettings)
			: base(owner, advancedSettings)
		{

		}
		#endregion
	}
}

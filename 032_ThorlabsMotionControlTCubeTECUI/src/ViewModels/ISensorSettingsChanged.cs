/*
 * Declares an event carrying arguments for updated sensor settings.
 */
namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
   public interface ISensorSettingsChanged
   {
      event System.EventHandler<SensorSettingsViewModel.SensorSettingsChangedArgs> SensorSettingsUpdated;
   }
}

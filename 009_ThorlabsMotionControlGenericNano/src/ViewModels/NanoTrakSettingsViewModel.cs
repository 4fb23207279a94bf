/*
 * Binds the shared settings-page base types to INanoTrakDeviceSettings. NanoTrakSettingsViewModel
 * is the abstract base for one NanoTrak settings page. NanoTrakSettingsPages is a named collection
 * of those pages and passes the name and an optional list on to SettingsPages.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
   public abstract class NanoTrakSettingsViewModel : SettingsBaseViewModel<INanoTrakDeviceSettings>
   {
      protected NanoTrakSettingsViewModel(IEditableSource owner, bool advancedSettings)
         : base(owner, advancedSettings)
      {
      }
   }


   public class NanoTrakSettingsPages : SettingsPages<INanoTrakDeviceSettings>
   {
      public NanoTrakSettingsPages(string name)
         : base(name)
      {
      }

      public NanoTrakSettingsPages(string name, System.Collections.Generic.List<SettingsBaseViewModel<INanoTrakDeviceSettings>> list)
         : base(name, list)
      {

      }
   }
}

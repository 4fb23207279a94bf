/*
 * Extends the generic piezo status view model with flags that only a BenchtopPiezoStatus carries.
 * After the base class accepts a status update, change notifications are raised for these
 * properties so that bound controls read them again.
 */
using System.Linq.Expressions;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.Models;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels
{
   public class BenchtopPiezoStatusViewModel: PiezoStatusViewModel
   {
      public BenchtopPiezoStatusViewModel(GenericPiezoModel owner) : base(owner)
      {
      }

      public override bool UpdateStatus(IPiezoStatus status)
      {
         var result = base.UpdateStatus(status);
         // Notifications are raised only when the base update succeeded and the status is a
         // benchtop one; any other status type leaves the benchtop flags unannounced.
         if (result && status is BenchtopPiezoStatus)
         {
            RaisePropertyChanged(() => IsActive);
            RaisePropertyChanged(() => IsEnabled);
            RaisePropertyChanged(() => Is100VoltMax);
            RaisePropertyChanged(() => Is150VoltMax);
            RaisePropertyChanged(() => Is75VoltMax);
            result = true;
         }
         return result;
      }

      public override bool IsActive
      {
         // When Status is not a BenchtopPiezoStatus, IsActive, IsEnabled, Is75VoltMax and
         // Is150VoltMax return true, while Is100VoltMax returns false.
         get => (Status as BenchtopPiezoStatus)?.IsActive ?? true;
      }

      public override bool IsEnabled
      {
         get => (Status as BenchtopPiezoStatus)?.IsEnabled ?? true;
      }

      public bool Is75VoltMax
      {
         get => (Status as BenchtopPiezoStatus)?.Is75VoltMax ?? true;
      }

      public bool Is100VoltMax
      {
         get => (Status as BenchtopPiezoStatus)?.Is100VoltMax ?? false;
      }

      public bool Is150VoltMax
      {
         get => (Status as BenchtopPiezoStatus)?.Is150VoltMax ?? true;
      }
   }
}

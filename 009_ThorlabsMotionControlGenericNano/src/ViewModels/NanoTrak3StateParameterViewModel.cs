/*
 * Lets one NanoTrak parameter be edited through an up-down control while the value itself stays in
 * NanoTrak units. The constructor builds the DecimalUpDownViewModel with the value, limits and
 * step converted to the current display units. Each edit of its Value is converted back by the
 * change handler into _ntuValue, which the Value property exposes. Update rescales the limits,
 * step and value when the units or the micron factor change.
 */
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;


namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
   public class NanoTrak3StateParameterViewModel : ObservableObject
   {
      private GUISettings.DisplayUnits _units;
      /// <summary>
      /// Display units per NanoTrak unit, used only in Microns mode.
      /// </summary>
      private decimal _umNTUFactor;
      private decimal _ntuValue;
      /// <summary>
      /// Limits and step stay in NanoTrak units so Update can convert them again for whatever units
      /// come later.
      /// </summary>
      private readonly decimal _minValue;
      private readonly decimal _maxValue;
      private readonly decimal _stepSize;
      private DecimalUpDownViewModel _parameter;
      private IEditableSource _owner;

      public NanoTrak3StateParameterViewModel(IEditableSource owner, GUISettings.DisplayUnits units, decimal umFactor, decimal ntuValue, decimal minValue, decimal maxValue, decimal stepSize, string title = null)
      {
         _owner = owner;
         _units = units;
         _umNTUFactor = umFactor;
         _ntuValue = ntuValue;
         _minValue = minValue;
         _maxValue = maxValue;
         _stepSize = stepSize;
         Parameter = new DecimalUpDownViewModel(_owner, ToUnitValue(ntuValue), ToUnitValue(minValue), ToUnitValue(maxValue), ToUnitValue(stepSize), GUISettings.GetDisplayUnits(_units, false), title);
         Parameter.MaxDP = 2;
         Parameter.MaxLength = 6;
         // The handler is subscribed after the initial value is set, so construction does not run
         // it; _ntuValue comes straight from the argument.
         Parameter.PropertyChanged += Parameter_PropertyChanged;
      }

      private void Parameter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         if (e.PropertyName == "Value")
         {
            // Example in Volt mode: typing 32 stores 3.2 NanoTrak units.
            _ntuValue = GetNTUValue();
         }
      }

      public void Update(GUISettings.DisplayUnits units, decimal umFactor)
      {
         if (units != _units || umFactor != _umNTUFactor)
         {
            _umNTUFactor = umFactor;
            _units = units;
            Parameter.MinValue = ToUnitValue(_minValue);
            Parameter.MaxValue = ToUnitValue(_maxValue);
            Parameter.StepSize = ToUnitValue(_stepSize);
            ((BaseUpDownViewModel)Parameter).Units = GUISettings.GetDisplayUnits(_units, false);
            Parameter.Value = ToUnitValue(_ntuValue);
            Parameter.MaxLength = 6;
            Parameter.MaxDP = 2;
         }
      }

      public DecimalUpDownViewModel Parameter 
      {
         get { return _parameter; }
         set 
         { 
            _parameter = value;
            RaisePropertyChanged(() => Parameter);
         }
      }


      public decimal Value { get { return _ntuValue; } }


      private decimal GetNTUValue()
      {
         switch (_units)
         {
            case GUISettings.DisplayUnits.NTUnits:
               return Parameter.Value.Normalize();
            case GUISettings.DisplayUnits.Volt:
               return (Parameter.Value / 10).Normalize();
            case GUISettings.DisplayUnits.Microns:
               // A zero factor makes this decimal division throw DivideByZeroException.
               return (Parameter.Value / _umNTUFactor).Normalize();
         }

         return decimal.Zero;
      }

      /// <summary>
      /// This is the inverse of GetNTUValue. For example, 3 units with a factor of 2 show as 6 in
      /// Microns mode, and any unit not listed gives zero.
      /// </summary>
      private decimal ToUnitValue(decimal value)
      {
         switch (_units)
         {
            case GUISettings.DisplayUnits.NTUnits:
               return value.Normalize();
            case GUISettings.DisplayUnits.Volt:
               return (value * 10).Normalize();
            case GUISettings.DisplayUnits.Microns:
               return (value * _umNTUFactor).Normalize();
         }

         return decimal.Zero;
      }

   }
}

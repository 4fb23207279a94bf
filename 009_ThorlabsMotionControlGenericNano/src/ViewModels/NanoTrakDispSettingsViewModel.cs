/*
 * Holds the tracking settings shown on a NanoTrak display panel, each as a raw value plus a
 * formatted string. UpdateValues copies one TrackingSettings snapshot in and sends the circle
 * diameter through UpdateCircleDiameter, which scales it to the display units chosen in
 * GUISettings. Every diameter update ends by calling the abstract UpdateDisplayTooltip, through
 * which a derived class fills DisplayTooltip. Setters raise PropertyChanged so that bound views
 * refresh.
 */
using System;
using System.Linq.Expressions;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using TrackingSettingsBase = Thorlabs.MotionControl.GenericNanoTrakCLI.TrackingSettings;
using static Thorlabs.MotionControl.Tools.Common.EnumAttribute;


namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
   public abstract class NanoTrakDispSettingsViewModel : ObservableObject
   {
      /// <summary>
      /// Kept so the one-argument UpdateCircleDiameter can reuse the last factor.
      /// </summary>
      private double _unitFactor;
      private GUISettings.DisplayUnits _units;
      private string _unitsStr;
      private double _circleDiameter;
      private int _gain;
      private double _frequency;
      private double _xPhaseCompensation;
      private double _yPhaseCompensation;
      private CircleParameters.CircleDiameterModes _circleDiameterMode;
      private string _displayTooltips;

      private string _circleDiameterStr;
      private string _gainStr;
      private string _frequencyStr;
      private string _PhaseCompensationStr;
      private string _cicleDiameterModeStr;

      /// <summary>
      /// Called after each diameter update, once CircleDiameterStr and DisplayUnits hold the new
      /// text. Implementations set DisplayTooltip.
      /// </summary>
      protected abstract void UpdateDisplayTooltip();

      public void UpdateValues(TrackingSettingsBase tracking, GUISettings gui)
      {
         UpdateCircleDiameter(tracking.UserDiameter, gui.RelativeCircleDisplayUnits, gui.RelativeCircleCalibration);
         Gain = tracking.LoopGain;
         GainStr = String.Format("{0}", Gain);
         Frequency = tracking.CircleOscFrequency;
         // For example, 12.5 formats as "12.5 Hz" and 10 formats as "10 Hz".
         FrequencyStr = String.Format("{0:0.##} Hz", Frequency);
         XPhaseCompensation = tracking.HorizontalPhaseCompensation;
         YPhaseCompensation = tracking.VerticalPhaseCompensation;
         // Item 0 is the horizontal value, item 1 the vertical value and item 2 the degree sign.
         // For example, 12.34 and 5 give "12.3°/5°"; with "#.#" a zero prints no digits.
         PhaseCompensationStr = String.Format("{0:#.#}{2}/{1:#.#}{2}", XPhaseCompensation, YPhaseCompensation, "°");
         CircleDiameterMode = tracking.DiameterMode;
         // The text comes from the enum member's string attribute.
         CircleDiameterModeStr = _circleDiameterMode.GetStringValue();
      }

      public double CircleDiameter
      {
         get { return _circleDiameter; }
         private set { _circleDiameter = value; RaisePropertyChanged(() => CircleDiameter); }
      }

      public string CircleDiameterStr
      {
         get { return _circleDiameterStr; }
         private set 
         {
            _circleDiameterStr = value;
            RaisePropertyChanged(() => CircleDiameterStr);
         }
      }

      /// <summary>
      /// Units and factor are stored and DisplayUnits is set before formatting, because the
      /// formatted string reads _unitsStr and _unitFactor.
      /// </summary>
      public void UpdateCircleDiameter(double circleDiameter, GUISettings.DisplayUnits units, double factor)
      {
         _unitFactor = factor;
         _units = units;
         DisplayUnits = GUISettings.GetDisplayUnits(_units, true);
         UpdateCircleDiameter(circleDiameter);
      }

      public string DisplayUnits
      {
         get { return _unitsStr; }
         set 
         { 
            _unitsStr = value;
            RaisePropertyChanged(() => DisplayUnits);
         }
      }

      /// <summary>
      /// Reuses the last stored units and factor. For example, a diameter of 0.35 shows as 3.5 in
      /// Volt mode and as 0.7 in Microns mode with a factor of 2. For any unit not listed,
      /// CircleDiameterStr keeps its old text, but the tooltip still updates.
      /// </summary>
      public void UpdateCircleDiameter(double circleDiameter)
      {
         CircleDiameter = circleDiameter;
         switch (_units)
         {
            case GUISettings.DisplayUnits.NTUnits:
               CircleDiameterStr = String.Format("{0:0.##} {1}", _circleDiameter, _unitsStr);
               break;
            case GUISettings.DisplayUnits.Volt:
               // Volt mode scales by 10 and keeps one decimal.
               CircleDiameterStr = String.Format("{0:0.#} {1}", _circleDiameter * 10, _unitsStr);
               break;
            case GUISettings.DisplayUnits.Microns:
               CircleDiameterStr = String.Format("{0:0.##} {1}", _circleDiameter * _unitFactor, _unitsStr);
               break;
         }

         UpdateDisplayTooltip();
      }




      public int Gain
      {
         get { return _gain; }
         private set 
         {
            _gain = value;
            RaisePropertyChanged(() => Gain);
         }
      }

      public string GainStr
      {
         get { return _gainStr; }
         private set
         {
            _gainStr = value;
            RaisePropertyChanged(() => GainStr);
         }
      }


      public double Frequency
      {
         get { return _frequency; }
         private set { _frequency = value; RaisePropertyChanged(() => Frequency); }
      }

      public string FrequencyStr
      {
         get { return _frequencyStr; }
         private set 
         {
            _frequencyStr = value;
            RaisePropertyChanged(() => FrequencyStr);
         }
      }

      public double XPhaseCompensation
      {
         get { return _xPhaseCompensation; }
         private set { _xPhaseCompensation = value; RaisePropertyChanged(() => XPhaseCompensation); }
      }

      public double YPhaseCompensation
      {
         get { return _yPhaseCompensation; }
         private set { _yPhaseCompensation = value; RaisePropertyChanged(() => YPhaseCompensation); }
      }

      public string PhaseCompensationStr
      {
         get { return _PhaseCompensationStr; }
         private set
         {
            _PhaseCompensationStr = value;
            RaisePropertyChanged(() => PhaseCompensationStr);
         }
      }

      public CircleParameters.CircleDiameterModes CircleDiameterMode
      {
         get { return _circleDiameterMode; }
         private set 
         { 
            _circleDiameterMode = value;
            RaisePropertyChanged(() => CircleDiameterMode);
            // UserAdjustCircleDiameter is computed from this field, so its change is announced
            // here as well.
            RaisePropertyChanged(() => UserAdjustCircleDiameter);
         }
      }

      public bool UserAdjustCircleDiameter
      {
         get { return _circleDiameterMode == CircleParameters.CircleDiameterModes.UserAdjustable; }
      }

      public string CircleDiameterModeStr
      {
         get { return _cicleDiameterModeStr; }
         private set
         {
            _cicleDiameterModeStr = value;
            RaisePropertyChanged(() => CircleDiameterModeStr);
         }
      }


      public string DisplayTooltip 
      {
         get { return _displayTooltips; }
         // Protected so that only derived tooltip logic writes it.
         protected set 
         { 
            _displayTooltips = value;
            RaisePropertyChanged(() => DisplayTooltip);
         }
      }
   }
}

/*
 * Holds one editable diameter row of a lookup table, keyed by a KTIARange value. The string form
 * of that value, from EnumAttribute.GetStringValue, becomes the row title. The constructor builds
 * the diameter editor once. Index cannot change after construction, while Text, Diameter and
 * IsValid can; all of these except Text raise change notification.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using static Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.KTIARangeParameters;
using static Thorlabs.MotionControl.GenericNanoTrakCLI.TIARangeParameters;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;


namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    public class KLUTDiameterViewModel : ObservableObject
    {
        private readonly IEditableSource _owner;
        private DoubleUpDownViewModel _diameter;
        private bool _isValid;

        public KLUTDiameterViewModel(IEditableSource owner, KTIARange index, double initialVaue)
        {
            _owner = owner;
            Index = index;
            Text = EnumAttribute.GetStringValue(index);
            // The initial value is rounded to four decimals, with midpoints rounded away from
            // zero, so 1.234567 becomes 1.2346. The editor uses bounds 0.001 and 5.0 with step
            // 0.001, and every row uses the same three group names.
            Diameter = new DoubleUpDownViewModel(_owner, Math.Round(initialVaue, 4, MidpointRounding.AwayFromZero), 0.001, 5.0, 0.001, "", Text)
            {
                TitleGroupName = "LUTTitleGroup",
                UnitsGroupName = "LUTUnitsGroup",
                ValueGroupName = "LUTValueGroup"
            };

        }

        public KTIARange Index { get; private set; }

        public string Text { get; set; }

        public DoubleUpDownViewModel Diameter
        {
            get { return _diameter; }
            set
            {
                _diameter = value;
                RaisePropertyChanged(() => Diameter);
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }
    }
}

/*
 * Holds three editable values, a string, a bool and an int, as extension content. Each setter
 * stores the value and raises a change notification without comparing, so bound controls refresh
 * even when the value is unchanged.
 */
using System.Linq.Expressions;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class TextExtensionContentViewModel : ExtMoreItemContentBase
    {
        private string _testString;
        public string TestString
        {
            get { return _testString; }
            set
            {
                _testString = value;
                RaisePropertyChanged(() => TestString);
            }
        }

        private bool _testBool;
        public bool TestBool
        {
            get { return _testBool; }
            set
            {
                _testBool = value;
                RaisePropertyChanged(() => TestBool);
            }
        }

        private int _testInt;
        public int TestInt
        {
            get { return _testInt; }
            set
            {
                _testInt = value;
                RaisePropertyChanged(() => TestInt);
            }
        }

        /// <summary>
        /// Leaves all three values at their defaults: null, false and zero.
        /// </summary>
        public TextExtensionContentViewModel()
        {
        }
    }
}

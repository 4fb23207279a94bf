using System;
using System.Windows;
using Xceed.Wpf.Toolkit;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.Toolkit_Ext
{
    /// <summary>
    /// Base of the typed up/downs: adds MaxLength, the longest text that typing may produce
    /// (0 for no limit).
    /// </summary>
    public abstract class CommonNumericUpDownExt<T> : CommonNumericUpDown<T> where T : struct, IFormattable, IComparable<T>
    {
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(nameof(MaxLength), typeof(int), typeof(CommonNumericUpDownExt<T>), new PropertyMetadata(0));

        protected CommonNumericUpDownExt(FromText fromText, FromDecimal fromDecimal, Func<T, T, bool> lessThan, Func<T, T, bool> greaterThan)
            : base(fromText, fromDecimal, lessThan, greaterThan)
        {
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
    }
}

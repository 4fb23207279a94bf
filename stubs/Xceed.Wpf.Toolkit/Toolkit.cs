// Stand-in for the Xceed Extended WPF Toolkit (Xceed.Wpf.Toolkit.dll), which is not served on NuGet.
// It holds only the types and members the parts use: DropDownButton, ButtonSpinner with its Spin
// event, and the CommonNumericUpDown<T> base of the Tools.WPF.UI numeric up/downs.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public enum SpinDirection
    {
        Increase,
        Decrease
    }

    public class SpinEventArgs : RoutedEventArgs
    {
        public SpinEventArgs(SpinDirection direction)
        {
            Direction = direction;
        }

        public SpinDirection Direction { get; }
    }

    /// <summary>Shows its content and raises Spin for the up and down keys and the mouse wheel.</summary>
    public class ButtonSpinner : ContentControl
    {
        /// <summary>
        /// Spin is raised only by the Up and Down keys and the mouse wheel here, because this stub
        /// has no spinner buttons; the toolkit's ButtonSpinner also shows increase and decrease
        /// buttons that raise it.
        /// </summary>
        public event EventHandler<SpinEventArgs> Spin;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                OnSpin(new SpinEventArgs(e.Key == Key.Up ? SpinDirection.Increase : SpinDirection.Decrease));
                e.Handled = true;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            OnSpin(new SpinEventArgs(e.Delta > 0 ? SpinDirection.Increase : SpinDirection.Decrease));
            e.Handled = true;
        }

        protected virtual void OnSpin(SpinEventArgs e)
        {
            Spin?.Invoke(this, e);
        }
    }

    /// <summary>A button that opens its DropDownContent in a popup below it.</summary>
    public class DropDownButton : ContentControl
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(nameof(DropDownContent), typeof(object), typeof(DropDownButton), new PropertyMetadata(null, (d, e) => ((DropDownButton)d)._popup.Child = e.NewValue as UIElement));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DropDownButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DropDownButton)d).OnIsOpenChanged((bool)e.NewValue)));
        public static readonly RoutedEvent OpenedEvent = EventManager.RegisterRoutedEvent(nameof(Opened), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));
        public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent(nameof(Closed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));

        private readonly Popup _popup;

        public DropDownButton()
        {
            _popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            // The popup is no child of the button, so its content takes the button's DataContext through it.
            _popup.SetBinding(DataContextProperty, new Binding(nameof(DataContext)) { Source = this });
            _popup.Closed += (s, e) => IsOpen = false;
        }

        public event RoutedEventHandler Opened
        {
            add { AddHandler(OpenedEvent, value); }
            remove { RemoveHandler(OpenedEvent, value); }
        }

        public event RoutedEventHandler Closed
        {
            add { AddHandler(ClosedEvent, value); }
            remove { RemoveHandler(ClosedEvent, value); }
        }

        /// <summary>
        /// This stub never sets Button, so it stays null; in the toolkit it holds the drop-down's
        /// button taken from the control template.
        /// </summary>
        protected ButtonBase Button { get; set; }

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            IsOpen = !IsOpen;
        }

        private void OnIsOpenChanged(bool isOpen)
        {
            _popup.IsOpen = isOpen;
            RaiseEvent(new RoutedEventArgs(isOpen ? OpenedEvent : ClosedEvent, this));
        }
    }

    /// <summary>
    /// A text box for a nullable number: the up and down keys step the value, typed text is parsed
    /// when focus leaves, and the value is held between Minimum and Maximum.
    /// </summary>
    public abstract class CommonNumericUpDown<T> : ContentControl where T : struct, IFormattable, IComparable<T>
    {
        protected delegate bool FromText(string s, NumberStyles style, IFormatProvider provider, out T result);
        protected delegate T FromDecimal(decimal d);

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(T?), typeof(CommonNumericUpDown<T>), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((CommonNumericUpDown<T>)d).ShowValue()));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(nameof(Increment), typeof(T?), typeof(CommonNumericUpDown<T>), new PropertyMetadata(null));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(T?), typeof(CommonNumericUpDown<T>), new PropertyMetadata(null));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(T?), typeof(CommonNumericUpDown<T>), new PropertyMetadata(null));
        public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register(nameof(DefaultValue), typeof(T?), typeof(CommonNumericUpDown<T>), new PropertyMetadata(null));
        public static readonly DependencyProperty ParsingNumberStyleProperty = DependencyProperty.Register(nameof(ParsingNumberStyle), typeof(NumberStyles), typeof(CommonNumericUpDown<T>), new PropertyMetadata(NumberStyles.Any));

        private readonly FromText _fromText;
        private readonly Func<T, T, bool> _lessThan;
        private readonly Func<T, T, bool> _greaterThan;

        protected CommonNumericUpDown(FromText fromText, FromDecimal fromDecimal, Func<T, T, bool> lessThan, Func<T, T, bool> greaterThan)
        {
            _fromText = fromText;
            _lessThan = lessThan;
            _greaterThan = greaterThan;
            // The content is a bare TextBox, so the stub has no spinner buttons, no mouse-wheel
            // stepping and no FormatString, which the toolkit's numeric up/downs all have; here
            // only the Up, Down and Enter keys and the loss of focus act on the text.
            TextBox = new TextBox();
            TextBox.PreviewKeyDown += TextBoxPreviewKeyDown;
            TextBox.LostKeyboardFocus += (s, e) => CommitText();
            Content = TextBox;
        }

        protected static void UpdateMetadata(Type type, T? increment, T? minValue, T? maxValue)
        {
            IncrementProperty.OverrideMetadata(type, new PropertyMetadata(increment));
            MinimumProperty.OverrideMetadata(type, new PropertyMetadata(minValue));
            MaximumProperty.OverrideMetadata(type, new PropertyMetadata(maxValue));
        }

        protected TextBox TextBox { get; }

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, Clamp(value)); }
        }

        public T? Increment
        {
            get { return (T?)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public T? Minimum
        {
            get { return (T?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public T? Maximum
        {
            get { return (T?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public T? DefaultValue
        {
            get { return (T?)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        public NumberStyles ParsingNumberStyle
        {
            get { return (NumberStyles)GetValue(ParsingNumberStyleProperty); }
            set { SetValue(ParsingNumberStyleProperty, value); }
        }

        protected virtual void OnIncrement()
        {
            Value = Value.HasValue ? IncrementValue(Value.Value, Increment ?? default(T)) : DefaultValue;
        }

        protected virtual void OnDecrement()
        {
            Value = Value.HasValue ? DecrementValue(Value.Value, Increment ?? default(T)) : DefaultValue;
        }

        protected abstract T IncrementValue(T value, T increment);

        protected abstract T DecrementValue(T value, T increment);

        private T? Clamp(T? value)
        {
            if (!value.HasValue) return null;
            if (Minimum.HasValue && _lessThan(value.Value, Minimum.Value)) return Minimum;
            if (Maximum.HasValue && _greaterThan(value.Value, Maximum.Value)) return Maximum;
            return value;
        }

        private void TextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                CommitText();
                if (e.Key == Key.Up) OnIncrement(); else OnDecrement();
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                CommitText();
            }
        }

        private void CommitText()
        {
            T parsed;
            if (string.IsNullOrWhiteSpace(TextBox.Text))
            {
                Value = null;
            }
            else if (_fromText(TextBox.Text, ParsingNumberStyle, CultureInfo.CurrentCulture, out parsed))
            {
                Value = parsed;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            TextBox.Text = Value.HasValue ? Value.Value.ToString(null, CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>Holds the namespace that a part imports; it calls nothing in it.</summary>
    public static class NamespaceInfo
    {
    }
}

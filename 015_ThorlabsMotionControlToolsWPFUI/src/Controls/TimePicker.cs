/*
 * Edits a time of day in four text boxes for hours, minutes, seconds and milliseconds. The value
 * is exposed both as SelectedTime and as four integer component properties that are kept in step
 * with it. Changing a component clamps it to its ElementData range and rebuilds SelectedTime
 * through SetNewTime. Changing SelectedTime is coerced into MinTime..MaxTime, copied back into the
 * components while isUpdatingTime is set so they do not rebuild it again, and then announced
 * through the bubbling SelectedTimeChanged routed event. Typed characters never reach the boxes
 * directly: PreviewTextInput builds an overwrite-style candidate, clamps it and checks it against
 * the time limits before applying it, while arrow keys and the spinner step the value or move
 * focus. The box-to-ElementData map, its delegates and all input hooks exist only between Loaded
 * and Unloaded.
 */
namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// Interaction logic for TimePicker.xaml
    /// </summary>
    public partial class TimePicker : UserControl
    {
        /// <summary>
        /// Per-box editing rules: an inclusive value range, the step used by arrow keys and the
        /// spinner, the maximum digit count, the boxes to focus on Left/Right or auto-advance, and
        /// two delegates that are filled in Loaded.
        /// </summary>
        private class ElementData
        {
            public int Minimum { get; set; }
            public int Maximum { get; set; }
            public int Increment { get; set; }
            public int TextLength { get; set; }
            public TextBox Previous { get; set; }
            public TextBox Next { get; set; }
            /// <summary>
            /// Writes an accepted value to this box's component property (SelectedHour,
            /// SelectedMinute and so on).
            /// </summary>
            public Action<int> ApplyElement { get; set; }
            /// <summary>
            /// Takes the picker and a candidate for this box, and reports whether the time built
            /// from it and the other three current components lies within _minTime.._maxTime.
            /// </summary>
            public Func<TimePicker, int, bool> VerifyTime { get; set; }
        }

        /// <summary>
        /// Routed event data for SelectedTimeChanged, carrying the coerced new value and the
        /// previous one.
        /// </summary>
        public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
        {
            public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent, TimeSpan newTime, TimeSpan oldTime) :
                base(routedEvent)
            {
                NewTime = newTime;
                OldTime = oldTime;
            }

            public TimeSpan NewTime { get; private set; }
            public TimeSpan OldTime { get; private set; }
        }

        public delegate void TimeSelectedChangedEventHandler(object sender, TimeSelectedChangedRoutedEventArgs e);

        /// <summary>
        /// Chooses whether ValidateElement checks the box's value as it is or first steps it by the
        /// box's Increment.
        /// </summary>
        private enum ValidateOperation
        {
            None,
            Increment,
            Decrement
        }

        /// <summary>
        /// Maps each of the four boxes to its rules; filled in Loaded and emptied in Unloaded, and
        /// the input handlers ignore any box not found here.
        /// </summary>
        private readonly Dictionary<TextBox, ElementData> _elementData = new Dictionary<TextBox, ElementData>();

        private readonly ElementData _hoursElementData = new ElementData
        {
            Minimum = 0,
            Maximum = 23,
            Increment = 1,
            TextLength = 2
        };

        private readonly ElementData _minutesElementData = new ElementData
        {
            Minimum = 0,
            Maximum = 59,
            Increment = 1,
            TextLength = 2
        };

        private readonly ElementData _secondsElementData = new ElementData
        {
            Minimum = 0,
            Maximum = 59,
            Increment = 1,
            TextLength = 2
        };

        /// <summary>
        /// Milliseconds step by 10 and take up to three digits, while the other boxes take two
        /// digits and step by 1.
        /// </summary>
        private readonly ElementData _millisecondsElementData = new ElementData
        {
            Minimum = 0,
            Maximum = 999,
            Increment = 10,
            TextLength = 3
        };

        /// <summary>
        /// The box that last got focus and its rules; the spinner acts on this box, and
        /// IncrementElement/DecrementElement take their limits from _currentElementData.
        /// </summary>
        private TextBox _currentTextBox;
        private ElementData _currentElementData;
        /// <summary>
        /// Copies of MinTime/MaxTime that VerifyTime uses. They start at zero and 23:59:59.999 and
        /// follow the dependency properties only once those change, whereas coercion of
        /// SelectedTime reads the dependency properties directly.
        /// </summary>
        private TimeSpan _minTime;
        private TimeSpan _maxTime = new TimeSpan(0, 23, 59, 59, 999);
        /// <summary>
        /// Set while SelectedTime is being split into the four components, so the component
        /// callbacks skip SetNewTime instead of rebuilding SelectedTime from a half-updated set.
        /// </summary>
        private bool isUpdatingTime;
        /// <summary>
        /// Mirrors MillisecondsVisibility == Visible and decides whether navigation passes through
        /// the milliseconds box; it starts true to match the Visible default.
        /// </summary>
        private bool _useMilliseconds = true;
        
        // properties
        public Visibility MillisecondsVisibility
        {
            get { return (Visibility) GetValue(MillisecondsVisibilityProperty); }
            set { SetValue(MillisecondsVisibilityProperty, value); }
        }

        public TimeSpan MinTime
        {
            get { return (TimeSpan) GetValue(MinTimeProperty); }
            set { SetValue(MinTimeProperty, value);}
        }

        public TimeSpan MaxTime
        {
            get { return (TimeSpan) GetValue(MaxTimeProperty);}
            set { SetValue(MaxTimeProperty, value);}
        }

        public TimeSpan SelectedTime
        {
            get { return (TimeSpan) GetValue(SelectedTimeProperty);}
            set { SetValue(SelectedTimeProperty, value);}
        }

        /// <summary>
        /// Coercion for SelectedTime clamps into MinTime..MaxTime. MinTime is tested first, so if
        /// MinTime exceeds MaxTime the result is MinTime. Example: MinTime 01:00 and value 00:30
        /// gives 01:00.
        /// </summary>
        private static object ForceValidSelectedTime(DependencyObject sender, object value)
        {
            var timePicker = sender as TimePicker;
            if (timePicker != null)
            {
                var selectedTime = (TimeSpan) value;
                if (selectedTime < timePicker.MinTime)
                {
                    return timePicker.MinTime;
                }

                if (selectedTime > timePicker.MaxTime)
                {
                    return timePicker.MaxTime;
                }
                return selectedTime;
            }
            return default(TimeSpan);
        }

        /// <summary>
        /// Runs after SelectedTime has changed to its coerced value. It splits that value into
        /// Hours, Minutes, Seconds and Milliseconds, so any whole days in it are not carried into
        /// the components.
        /// </summary>
        private static void SelectedTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timePicker = sender as TimePicker;
            var newTime = (TimeSpan) e.NewValue;
            var oldTime = (TimeSpan)e.OldValue;
            if (timePicker != null && !timePicker.isUpdatingTime)
            {
                // With the flag set, the four assignments below do not each call SetNewTime, so
                // SelectedTime is not rebuilt from a mix of new and old components.
                timePicker.BeginUpdateSelectedTime();
                timePicker.SelectedHour = newTime.Hours;
                timePicker.SelectedMinute = newTime.Minutes;
                timePicker.SelectedSecond = newTime.Seconds;
                timePicker.SelectedMillisecond = newTime.Milliseconds;
                timePicker.EndUpdateSelectedTime();
                // Raised after the flag is cleared, with the current coerced value as the new
                // time.
                timePicker.OnTimeSelectedChanged(timePicker.SelectedTime, oldTime);
            }
        }

        /// <summary>
        /// Each component's change callback clamps it to its box's range and then rebuilds
        /// SelectedTime.
        /// </summary>
        public int SelectedHour
        {
            get { return (int)GetValue(SelectedHourProperty); }
            set { SetValue(SelectedHourProperty, value); }
        }

        public int SelectedMinute
        {
            get { return (int) GetValue(SelectedMinuteProperty); }
            set { SetValue(SelectedMinuteProperty, value); }
        }

        public int SelectedSecond
        {
            get { return (int) GetValue(SelectedSecondProperty); }
            set { SetValue(SelectedSecondProperty, value); }
        }

        public int SelectedMillisecond
        {
            get { return (int) GetValue(SelectedMillisecondProperty); }
            set { SetValue(SelectedMillisecondProperty, value); }
        }

        // events
        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add { AddHandler(SelectedTimeChangedEvent, value);} 
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }

        // dependency properties
        public static readonly DependencyProperty MillisecondsVisibilityProperty =
        DependencyProperty.Register("MillisecondsVisibility", typeof(Visibility), typeof(TimePicker),
            new UIPropertyMetadata(Visibility.Visible, (sender, _) =>
            {
                var timePicker = sender as TimePicker;
                if (timePicker != null)
                {
                    // Rebuilds the navigation links so hidden milliseconds are skipped when moving
                    // between boxes.
                    timePicker._useMilliseconds = timePicker.MillisecondsVisibility == Visibility.Visible;
                    timePicker.UpdatePrevNext();
                }
            }));

        /// <summary>
        /// Defaults to TimeSpan.MinValue. A change refreshes _minTime and re-coerces SelectedTime
        /// so that it moves inside the new lower bound.
        /// </summary>
        public static readonly DependencyProperty MinTimeProperty = DependencyProperty.Register("MinTime",
            typeof(TimeSpan), typeof(TimePicker),new UIPropertyMetadata(TimeSpan.MinValue, (sender, _) =>
                {
                    var timePicker = sender as TimePicker;
                    if (timePicker != null)
                    {
                        timePicker._minTime = timePicker.MinTime;
                        timePicker.CoerceValue(SelectedTimeProperty);
                    }
                }));

        /// <summary>
        /// Defaults to TimeSpan.MaxValue. A change refreshes _maxTime and re-coerces SelectedTime
        /// against the new upper bound.
        /// </summary>
        public static readonly DependencyProperty MaxTimeProperty = DependencyProperty.Register("MaxTime", 
            typeof(TimeSpan), typeof(TimePicker), new UIPropertyMetadata(TimeSpan.MaxValue, (sender, _) =>
                {
                    var timePicker = sender as TimePicker;
                    if (timePicker != null)
                    {
                        timePicker._maxTime = timePicker.MaxTime;
                        timePicker.CoerceValue(SelectedTimeProperty);
                    }
                }));

        /// <summary>
        /// Defaults to zero. ForceValidSelectedTime coerces it, and SelectedTimePropertyChanged
        /// pushes each accepted value into the components.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register("SelectedTime", 
            typeof(TimeSpan), typeof(TimePicker),new UIPropertyMetadata(new TimeSpan(0,0,0), SelectedTimePropertyChanged, ForceValidSelectedTime));

        /// <summary>
        /// An out-of-range hour is clamped by setting SelectedHour again, which re-enters this
        /// callback with the clamped value; for example, 30 becomes 23. SetNewTime then runs in
        /// both the nested and the outer call, and the second finds SelectedTime already current.
        /// </summary>
        public static readonly DependencyProperty SelectedHourProperty = DependencyProperty.Register("SelectedHour",
            typeof(int), typeof(TimePicker),new UIPropertyMetadata(0, (sender, _) =>
                {
                    var timePicker = sender as TimePicker;
                    if (timePicker != null)
                    {
                        var currentValue = timePicker.VerifyElement(timePicker.SelectedHour, timePicker._hoursElementData);
                        if (timePicker.SelectedHour != currentValue)
                        {
                            timePicker.SelectedHour = currentValue;
                        }
                        // If the rebuilt time lies outside MinTime..MaxTime, coercion clamps it,
                        // and when that changes SelectedTime its change callback writes the
                        // clamped components back.
                        SetNewTime(timePicker);
                    }
                })
            );

        /// <summary>
        /// Same clamp-and-rebuild pattern as SelectedHour, with range 0..59.
        /// </summary>
        public static readonly DependencyProperty SelectedMinuteProperty = DependencyProperty.Register("SelectedMinute", 
            typeof(int), typeof(TimePicker), new UIPropertyMetadata(0, (sender, _) =>
                {
                    var timePicker = sender as TimePicker;
                    if (timePicker != null)
                    {
                        var currentValue = timePicker.VerifyElement(timePicker.SelectedMinute, timePicker._minutesElementData);
                        if (timePicker.SelectedMinute != currentValue)
                        {
                            timePicker.SelectedMinute = currentValue;
                        }
                        SetNewTime(timePicker);
                    }
                }));

        /// <summary>
        /// Same clamp-and-rebuild pattern as SelectedHour, with range 0..59.
        /// </summary>
        public static readonly DependencyProperty SelectedSecondProperty = DependencyProperty.Register("SelectedSecond", 
            typeof(int), typeof(TimePicker),new UIPropertyMetadata(0, (sender, _) =>
                {
                    var timePicker = sender as TimePicker;
                    if (timePicker != null)
                    {
                        var currentValue = timePicker.VerifyElement(timePicker.SelectedSecond, timePicker._secondsElementData);
                        if (timePicker.SelectedSecond != currentValue)
                        {
                            timePicker.SelectedSecond = currentValue;
                        }
                        SetNewTime(timePicker);
                    }
                }));

        /// <summary>
        /// Same clamp-and-rebuild pattern as SelectedHour, with range 0..999.
        /// </summary>
        public static readonly DependencyProperty SelectedMillisecondProperty = DependencyProperty.Register("SelectedMillisecond",
            typeof(int), typeof(TimePicker),new UIPropertyMetadata(0, (sender, _) =>
                {
                    var timePicker = sender as TimePicker;
                    if (timePicker != null)
                    {
                        var currentValue = timePicker.VerifyElement(timePicker.SelectedMillisecond, timePicker._millisecondsElementData);
                        if (timePicker.SelectedMillisecond != currentValue)
                        {
                            timePicker.SelectedMillisecond = currentValue;
                        }
                        SetNewTime(timePicker);
                    }
                }));

        //Route Events
        public static readonly RoutedEvent SelectedTimeChangedEvent = EventManager.RegisterRoutedEvent("SelectedTimeChanged",
                RoutingStrategy.Bubble, typeof(TimeSelectedChangedEventHandler), typeof(TimePicker)); 
        

        public TimePicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Detaches exactly the handlers that Loaded attaches and empties the box map, so a later
        /// Loaded can attach them again without doubling them.
        /// </summary>
        private void UserControlUnloaded(object sender, RoutedEventArgs e)
        {
            _hours.GotFocus -= TextGotFocus;
            _hours.GotMouseCapture -= TextGotFocus;
            _hours.PreviewTextInput -= ElementTextChanged;
            _hours.KeyUp -= ElementKeyUp;

            _minutes.GotFocus -= TextGotFocus;
            _minutes.GotMouseCapture -= TextGotFocus;
            _minutes.PreviewTextInput -= ElementTextChanged;
            _minutes.KeyUp -= ElementKeyUp;

            _seconds.GotFocus -= TextGotFocus;
            _seconds.GotMouseCapture -= TextGotFocus;
            _seconds.PreviewTextInput -= ElementTextChanged;
            _seconds.KeyUp -= ElementKeyUp;

            _milliseconds.GotFocus -= TextGotFocus;
            _milliseconds.GotMouseCapture -= TextGotFocus;
            _milliseconds.PreviewTextInput -= ElementTextChanged;
            _milliseconds.KeyUp -= ElementKeyUp;

            DataObject.RemoveCopyingHandler(_hours, NoDragCopy);
            DataObject.RemoveCopyingHandler(_minutes, NoDragCopy);
            DataObject.RemoveCopyingHandler(_seconds, NoDragCopy);
            DataObject.RemoveCopyingHandler(_milliseconds, NoDragCopy);
            _elementData.Clear();
        }

        /// <summary>
        /// Wires the four boxes. Focus and mouse capture make a box current, PreviewTextInput takes
        /// over typing, KeyUp handles the arrow keys, and drag copies are blocked.
        /// </summary>
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            _hours.GotFocus += TextGotFocus;
            _hours.GotMouseCapture += TextGotFocus;
            _hours.PreviewTextInput += ElementTextChanged;
            _hours.KeyUp += ElementKeyUp;
            
            _minutes.GotFocus += TextGotFocus;
            _minutes.GotMouseCapture += TextGotFocus;
            _minutes.PreviewTextInput += ElementTextChanged;
            _minutes.KeyUp += ElementKeyUp;

            _seconds.GotFocus += TextGotFocus;
            _seconds.GotMouseCapture += TextGotFocus;
            _seconds.PreviewTextInput += ElementTextChanged;
            _seconds.KeyUp += ElementKeyUp;

            _milliseconds.GotFocus += TextGotFocus;
            _milliseconds.GotMouseCapture += TextGotFocus;
            _milliseconds.PreviewTextInput += ElementTextChanged;
            _milliseconds.KeyUp += ElementKeyUp;

            DataObject.AddCopyingHandler(_hours, NoDragCopy);
            DataObject.AddCopyingHandler(_minutes, NoDragCopy);
            DataObject.AddCopyingHandler(_seconds, NoDragCopy);
            DataObject.AddCopyingHandler(_milliseconds, NoDragCopy);
            UpdatePrevNext();
            
            // setup element Data
            _hoursElementData.ApplyElement = value => SelectedHour = value;
            // Each VerifyTime delegate puts the candidate in place of its own component and takes
            // the other three from the picker's current properties.
            _hoursElementData.VerifyTime = (picker, element) => VerifyTime(element, picker.SelectedMinute, picker.SelectedSecond, picker.SelectedMillisecond);

            _minutesElementData.ApplyElement = value => SelectedMinute = value;
            _minutesElementData.VerifyTime =
                (picker, element) => VerifyTime(picker.SelectedHour, element, picker.SelectedSecond, picker.SelectedMillisecond);

            _secondsElementData.ApplyElement = value => SelectedSecond = value;
            _secondsElementData.VerifyTime =
                (picker, element) => VerifyTime(picker.SelectedHour, picker.SelectedMinute, element, picker.SelectedMillisecond);

            _millisecondsElementData.ApplyElement = value => SelectedMillisecond = value;
            _millisecondsElementData.VerifyTime =
                (picker, element) => VerifyTime(picker.SelectedHour, picker.SelectedMinute, picker.SelectedSecond, element);

            // Cleared first because Dictionary.Add throws for a key that is already present, for
            // example if Loaded runs again without an Unloaded in between.
            _elementData.Clear();
            _elementData.Add(_hours, _hoursElementData);
            _elementData.Add(_minutes, _minutesElementData);
            _elementData.Add(_seconds, _secondsElementData);
            _elementData.Add(_milliseconds, _millisecondsElementData);

            // Hours starts focused and current, so the spinner has a target before any box is
            // clicked.
            _hours.Focus();
            _currentTextBox = _hours;
            _currentElementData = _elementData[_hours];
        }

        /// <summary>
        /// Selecting all the text means the next typed digit replaces the whole box, because
        /// ElementTextChanged removes the selection before inserting.
        /// </summary>
        private void TextGotFocus(object sender, RoutedEventArgs e)
        {
            var tb = (TextBox) sender;
            _currentTextBox = tb;
            _currentElementData = _currentTextBox == null ? null : _elementData[_currentTextBox];
            tb.SelectAll();
        }

        /// <summary>
        /// Cancels only drag-and-drop copies out of a box; clipboard copies still go through.
        /// </summary>
        private void NoDragCopy(object sender, DataObjectCopyingEventArgs e)
        {
            if (e.IsDragDrop)
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Steps the current box's component by its Increment in the spin direction. Boxes are
        /// matched by Name, so each box needs a distinct name.
        /// </summary>
        private void ButtonSpinnerSpin(object sender, SpinEventArgs e)
        {
            if (_currentTextBox == null)
            {
                return;
            }

            if (_currentTextBox.Name == _hours.Name)
            {
                SelectedHour = e.Direction == SpinDirection.Increase ? IncrementElement(SelectedHour) : DecrementElement(SelectedHour);
            }
            else if ( _currentTextBox.Name == _minutes.Name)
            {
                SelectedMinute = e.Direction == SpinDirection.Increase ? IncrementElement(SelectedMinute) : DecrementElement(SelectedMinute);
            }
            else if ( _currentTextBox.Name == _seconds.Name)
            {
                SelectedSecond = e.Direction == SpinDirection.Increase ? IncrementElement(SelectedSecond) : DecrementElement(SelectedSecond);
            }
            else if ( _currentTextBox.Name == _milliseconds.Name)
            {
                SelectedMillisecond = e.Direction == SpinDirection.Increase ? IncrementElement(SelectedMillisecond) : DecrementElement(SelectedMillisecond);
            }
        }

        private void OnTimeSelectedChanged(TimeSpan newTime, TimeSpan oldTime)
        {
            var args = new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent, newTime, oldTime);
            RaiseEvent(args);
        }

        /// <summary>
        /// Replaces the TextBox's own insertion, since the event is marked handled in every case
        /// and the typed characters are never inserted by the box itself. The candidate value is
        /// built, clamped, checked against the time limits, and then either applied or reverted.
        /// </summary>
        private void ElementTextChanged(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null && _elementData.ContainsKey(textBox))
            {
                var currentElementData = _elementData[textBox];
                if (currentElementData != null)
                {
                    // Kept before the selection is removed, so the exact earlier text can be
                    // restored if the candidate breaks the time limits.
                    var currentText = textBox.Text;
                    TrimSelectedText(textBox);

                    // get text
                    var adjustedText = AdjustText(textBox, e.Text, currentElementData);

                    // parse to int
                    int value;
                    // Non-numeric or empty text becomes 0.
                    if (!int.TryParse(adjustedText, out value))
                    {
                        value = 0;
                    }

                    // Restored after ApplyElement, so the auto-advance below starts from the
                    // insertion point.
                    var caretIndexBackup = textBox.CaretIndex;

                    // verify within limits
                    value = VerifyElement(value, currentElementData);

                    // A rejected value puts the text back as it was before this keystroke and
                    // leaves the component property unchanged.
                    if (!currentElementData.VerifyTime(this, value))
                    {
                        textBox.Text = currentText;
                    }
                    else
                    {
                        // write back to property
                        currentElementData.ApplyElement(value);

                        // reset the caret index 
                        textBox.CaretIndex = caretIndexBackup;

                        // With the caret at 1 in a two-digit box (2 in milliseconds) or beyond,
                        // focus moves to the next box; otherwise the caret advances by one.
                        AdjustCarretIndexOrMoveToNeighbour(textBox, currentElementData.Next, currentElementData);
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Re-reads the box text, optionally steps it by Increment and clamps it to the range
        /// without wrapping, so 59 minutes plus 1 stays 59. It applies the result, or the unstepped
        /// parsed value if the result breaks the time limits.
        /// </summary>
        private void ValidateElement(string text, ElementData elementData, ValidateOperation validateOp = ValidateOperation.None)
        {
            int value;
            if (!int.TryParse(text, out value))
            {
                value = 0;
            }

            var backupValue = value;
            switch (validateOp)
            {
                case ValidateOperation.Increment:
                    value = value + elementData.Increment;
                    break;
                case ValidateOperation.Decrement:
                    value = value - elementData.Increment;
                    break;
            }

            // verify within limits
            value = VerifyElement(value, elementData);

            if (!elementData.VerifyTime(this, value))
            {
                elementData.ApplyElement(backupValue);
            }
            else
            {
                elementData.ApplyElement(value);
            }
        }

        /// <summary>
        /// Up steps the box up and Down steps it down; it returns whether the key was one of these.
        /// </summary>
        private bool IncrementDecrementTime(TextBox textBox, Key selectedKey, ElementData elementData)
        {
            if (selectedKey == Key.Up)
            {
                ValidateElement(textBox.Text, elementData, ValidateOperation.Increment);
                return true;
            }
            else if (selectedKey == Key.Down)
            {
                ValidateElement(textBox.Text, elementData, ValidateOperation.Decrement);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Left/Right at the edge of the text move focus first, and only if focus did not move are
        /// Up/Down treated as steps.
        /// </summary>
        private void ElementKeyUp(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null && _elementData.ContainsKey(textBox))
            {
                var currentElementData = _elementData[textBox];
                if (currentElementData != null && !TryFocusNeighbourControl(textBox, currentElementData.Previous, currentElementData.Next, e.Key))
                {
                    IncrementDecrementTime(textBox, e.Key, currentElementData);
                }
            }
        }

        /// <summary>
        /// Spinner step down for the current box. Unlike ValidateElement, it does not clamp: a step
        /// that leaves the range or breaks the time limits returns the value unchanged. Example:
        /// milliseconds 5 minus 10 is -5, which clamps to 0 and so differs, so 5 is kept.
        /// </summary>
        private int DecrementElement(int element)
        {
            var newElement = element - _currentElementData.Increment;
            if (VerifyElement(newElement, _currentElementData) != newElement)
            {
                // make sure this is within limits
                return element;
            }

            if (!_currentElementData.VerifyTime(this, newElement))
            {
                // make sure this does not violate time limits
                return element;
            }

            // return new element
            return newElement; 
        }

        /// <summary>
        /// Same rule upwards: milliseconds 995 plus 10 is 1005, outside 0..999, so 995 is kept,
        /// whereas the Up key through ValidateElement gives 999.
        /// </summary>
        private int IncrementElement(int element)
        {
            var newElement = element + _currentElementData.Increment;
            if (VerifyElement(newElement, _currentElementData) != newElement)
            {
                // make sure this is within limits
                return element;
            }

            if (!_currentElementData.VerifyTime(this, newElement))
            {
                // make sure this does not violate time limits
                return element;
            }

            // return new element
            return newElement;
        }

        /// <summary>
        /// Clamps into the inclusive Minimum..Maximum; for example, -3 becomes 0 and 75 minutes
        /// becomes 59.
        /// </summary>
        private int VerifyElement(int element, ElementData elementData)
        {
            element = Math.Max( Math.Min(element, elementData.Maximum), elementData.Minimum);
            return element;
        }

        /// <summary>
        /// Builds a TimeSpan from the four components with zero days and assigns it only when it
        /// differs, so repeated component callbacks cause no extra change. It does nothing while
        /// SelectedTime is being split into components.
        /// </summary>
        private static void SetNewTime(TimePicker timePicker)
        {
            if (!timePicker.isUpdatingTime)
            {
                var newTime = new TimeSpan(0, timePicker.SelectedHour, timePicker.SelectedMinute,
                    timePicker.SelectedSecond, timePicker.SelectedMillisecond);

                if (timePicker.SelectedTime != newTime)
                {
                    timePicker.SelectedTime = newTime;
                }
            }
        }

        private void BeginUpdateSelectedTime()
        {
            isUpdatingTime = true;
        }

        private void EndUpdateSelectedTime()
        {
            isUpdatingTime = false;
        }

        /// <summary>
        /// Left moves to the previous box only with the caret at 0, and Right moves to the next box
        /// only with the caret at the end of the text. Returns true when focus was moved.
        /// </summary>
        private static bool TryFocusNeighbourControl(TextBox currentControl, TextBox leftControl, TextBox rightControl, Key keyPressed)
        {
            if (keyPressed == Key.Left && leftControl != null)
            {
                if (currentControl.CaretIndex == 0)
                {
                    leftControl.Focus();
                    return true;
                }
            }
            else if (keyPressed == Key.Right && rightControl != null)
            {
                if (currentControl.CaretIndex == currentControl.Text.Length)
                {
                    rightControl.Focus();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the text that typing newText at the caret would give, in overwrite style: in a
        /// full box the character right of the caret is dropped, and the result is cut to
        /// TextLength. Example: full milliseconds 123 with the caret at 3 and typing 4 gives 1234,
        /// which is cut to 123.
        /// </summary>
        private static string AdjustText(TextBox textBox, string newText, ElementData elementData)
        {
            var leftText = textBox.Text.Substring(0, textBox.CaretIndex);
            var rightText = textBox.Text.Substring(textBox.CaretIndex);

            if (textBox.Text.Length == elementData.TextLength && !string.IsNullOrEmpty(rightText))
            {
                rightText = rightText.Substring(1);
            }

            var normalOrderText = leftText + newText + rightText;

            // trim string if necessary
            if (normalOrderText.Length > elementData.TextLength)
            {
                return normalOrderText.Substring(0, elementData.TextLength);
            }

            return normalOrderText;
        }

        private static void AdjustCarretIndexOrMoveToNeighbour(TextBox current, TextBox neighbour, ElementData elementData)
        {
            if (current.CaretIndex >= (elementData.TextLength - 1) && neighbour != null)
            {
                //select next element because it is at the as in right most location of the current element

                neighbour.Focus();
            }
            else
            {
                current.CaretIndex ++;
            }
        }

        /// <summary>
        /// Deletes the selected range so the typed character replaces the selection rather than
        /// being added to it.
        /// </summary>
        private static void TrimSelectedText(TextBox textBox)
        {
            if (textBox.SelectionLength > 0)
            {
                textBox.Text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength);
            }
        }
        
        /// <summary>
        /// Links the boxes in a ring for navigation and auto-advance: hours, minutes, seconds,
        /// milliseconds and back to hours. Without milliseconds the ring is hours, minutes,
        /// seconds, and the milliseconds box points to itself.
        /// </summary>
        private void UpdatePrevNext()
        {
            if (_useMilliseconds)
            {
                _hoursElementData.Next = _minutes;
                _hoursElementData.Previous = _milliseconds;
                _minutesElementData.Next = _seconds;
                _minutesElementData.Previous = _hours;
                _secondsElementData.Next = _milliseconds;
                _secondsElementData.Previous = _minutes;
                _millisecondsElementData.Next = _hours;
                _millisecondsElementData.Previous = _seconds;
            }
            else
            {
                _hoursElementData.Next = _minutes;
                _hoursElementData.Previous = _seconds;
                _minutesElementData.Next = _seconds;
                _minutesElementData.Previous = _hours;
                _secondsElementData.Next = _hours;
                _secondsElementData.Previous = _minutes;
                _millisecondsElementData.Next = _milliseconds;
                _millisecondsElementData.Previous = _milliseconds;
            }
        }

        /// <summary>
        /// Checks a full candidate against the cached _minTime/_maxTime, both inclusive. Example:
        /// with MaxTime 12:30, hour 13 with minute 0 gives 13:00 and is rejected.
        /// </summary>
        private bool VerifyTime(int hours, int minutes, int seconds, int milliseconds)
        {
            var time = new TimeSpan(0, hours, minutes, seconds, milliseconds);
            return time >= _minTime && time <= _maxTime;
        }
    }
}

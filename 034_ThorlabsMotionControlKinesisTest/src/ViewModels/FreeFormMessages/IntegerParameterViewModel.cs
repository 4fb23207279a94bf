/*
 * Edits one integer message field whose range depends on a descriptor for its width (byte, 16-bit
 * or 32-bit) and its signed or hexadecimal mode. Values written to Parameter are clamped to the
 * descriptor's MinValue..MaxValue. A clamped value goes out through UpdateSourceValue only when it
 * differs from the current one, and owners use that event to write back into their model. When the
 * descriptor's Signed flag flips, it raises SignedChanged, and the view model reinterprets the
 * stored bits for the new mode and feeds the result back through the same clamp-and-notify path.
 */
using System;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    public class IntegerParameterViewModel : Tools.WPF.ObservableObject
    {
        #region Delegates
        public delegate void UpdateSourceValueDelegate(long value);

        #endregion

        #region Fields

        private long _parameter;

        public IntegerParameterViewModel(long initialValue, ParameterDescriptor parameterDescriptor)
        {
            ParameterOptions = parameterDescriptor;
            // The initial value is stored without clamping and without raising UpdateSourceValue,
            // so an out-of-range initial value stays as given until the next write.
            _parameter = initialValue;

            ParameterOptions.SignedChanged += ParameterOptions_SignedChanged;
        }

        private void ParameterOptions_SignedChanged(ParameterDescriptor descriptor, bool signed)
        {
            // This goes through the Parameter setter, so a reinterpreted value also notifies the
            // source. For a byte field, 200 becomes -56 when switching to signed, and -56 becomes
            // 200 when switching back.
            Parameter = ParameterOptions.ChangedSignedValue(Parameter, signed);
        }

        #endregion

        #region Properties

        public long Parameter
        {
            get { return _parameter; }
            set
            {
                _parameter = UpdateParameter(value);
                RaisePropertyChanged(() => Parameter);
            }
        }

        public event UpdateSourceValueDelegate UpdateSourceValue;

        private long UpdateParameter(long longValue)
        {
            // Clamp example for an unsigned byte field: 300 gives Min(255, 300) = 255, then Max(0,
            // 255) = 255, and -5 gives 0.
            longValue = Math.Max(ParameterOptions.MinValue, Math.Min(ParameterOptions.MaxValue, longValue));
            // The comparison uses the old value before the field is assigned. Subscribers
            // therefore see the new value before PropertyChanged fires, and they are not called
            // when a write clamps to the current value.
            if (longValue != _parameter)
            {
                UpdateSourceValue?.Invoke(longValue);
            }
            return longValue;
        }

        public ParameterDescriptor ParameterOptions { get; protected set; }

        public abstract class ParameterDescriptor : Tools.WPF.ObservableObject
        {
            [Flags]
            public enum ToggleOptions
            {
                /// <summary>
                /// These are flags. Fixed has no bits, so both CanToggle properties report false
                /// for it, while CanToggle sets both bits.
                /// </summary>
                Fixed = 0,
                CanToggleSign = 0b01,
                CanToggleHex = 0b10,
                CanToggle = 0b11
            }

            public delegate void SignedChangedDelegate(ParameterDescriptor descriptor, bool signed);
            public event SignedChangedDelegate SignedChanged;

            private bool _hexadecimal;
            private bool _signed;
            private readonly ToggleOptions _toggleOptions;

            public abstract long MinValue { get; }
            public abstract long MaxValue { get; }
            public abstract int TextLength { get; }
            public abstract string HexFormatString { get; }
            public abstract long ChangedSignedValue(long value, bool signed);

            protected ParameterDescriptor(ToggleOptions toggleOptions, bool signed, bool hexadecimal)
            {
                _hexadecimal = hexadecimal;
                // At construction hexadecimal wins over signed, which matches the setters below:
                // they never leave both true.
                _signed = !_hexadecimal & signed;
                _toggleOptions = toggleOptions;
            }

            protected void UpdateLimits()
            {
                RaisePropertyChanged(() => MaxValue);
                RaisePropertyChanged(() => MinValue);
                RaisePropertyChanged(() => TextLength);
                RaisePropertyChanged(() => ModeString);
            }

            public bool Hexadecimal
            {
                get { return _hexadecimal; }
                set
                {
                    // Turning hex on clears Signed through its setter, which raises SignedChanged
                    // and reinterprets the value as unsigned. The two setters call each other only
                    // with false, so they do not recurse.
                    if (value)
                    {
                        Signed = false;
                    }
                    _hexadecimal = value;
                    RaisePropertyChanged(() => Hexadecimal);
                    UpdateLimits();
                }
            }

            public bool Signed
            {
                get { return _signed; }
                set
                {
                    if (value)
                    {
                        Hexadecimal = false;
                    }
                    _signed = value;
                    RaisePropertyChanged(() => Signed);

                    // _signed is set before SignedChanged fires, so when the view model clamps the
                    // reinterpreted value, MinValue and MaxValue already reflect the new mode.
                    UpdateLimits();
                    SignedChanged?.Invoke(this, Signed);
                }
            }

            public bool CanToggleSign => (_toggleOptions.HasFlag(ToggleOptions.CanToggleSign));

            public bool CanToggleHex => (_toggleOptions.HasFlag(ToggleOptions.CanToggleHex));

            public string ModeString => _hexadecimal ? "(Hex)" : "(Decimal)";
        }

        public class ByteParameterDescriptor : ParameterDescriptor
        {
            public ByteParameterDescriptor(ToggleOptions toggleOptions = ToggleOptions.Fixed, bool signed = false, bool hexadecimal = false)
                : base(toggleOptions, signed, hexadecimal)
            {
            }

            public override int TextLength
            {
                get
                {
                    // Widest text per mode: 255 needs 3 decimal digits and FF needs 2 hex digits.
                    return Hexadecimal ? 2 : 3;
                }
            }

            public override long MinValue
            {
                get
                {
                    return Signed ? sbyte.MinValue : 0;
                }
            }

            public override long MaxValue
            {
                get
                {
                    return Signed ? sbyte.MaxValue : byte.MaxValue;
                }
            }

            public override string HexFormatString
            {
                get { return "X2"; }
            }

            public override long ChangedSignedValue(long value, bool signed)
            {
                // The cast keeps the low 8 bits and reads them with the new signedness, e.g.
                // (sbyte)255 = -1 and (byte)-1 = 255.
                return signed ? (sbyte)value : (byte)value;
            }
        }

        public class Int16ParameterDescriptor : ParameterDescriptor
        {
            public Int16ParameterDescriptor(ToggleOptions toggleOptions = ToggleOptions.Fixed, bool signed = false, bool hexadecimal = false)
                : base(toggleOptions, signed, hexadecimal)
            {
            }

            public override int TextLength
            {
                get
                {
                    return Hexadecimal ? 4 : 5;
                }
            }

            public override long MinValue
            {
                get
                {
                    return Signed ? Int16.MinValue : 0;
                }
            }

            public override long MaxValue
            {
                get
                {
                    return Signed ? Int16.MaxValue : UInt16.MaxValue;
                }
            }

            public override string HexFormatString
            {
                get { return "X4"; }
            }

            public override long ChangedSignedValue(long value, bool signed)
            {
                // The same reinterpretation on 16 bits: (Int16)40000 = -25536 and (UInt16)-25536 =
                // 40000.
                return signed ? (Int16)value : (UInt16)value;
            }
        }

        public class Int32ParameterDescriptor : ParameterDescriptor
        {
            public Int32ParameterDescriptor(ToggleOptions toggleOptions = ToggleOptions.Fixed, bool signed = false, bool hexadecimal = false)
                : base(toggleOptions, signed, hexadecimal)
            {
            }

            public override int TextLength
            {
                get
                {
                    // The unsigned maximum 4294967295 has 10 digits, and FFFFFFFF has 8.
                    return Hexadecimal ? 8 : 10;
                }
            }

            public override long MinValue
            {
                get
                {
                    return Signed ? Int32.MinValue : 0;
                }
            }

            public override long MaxValue
            {
                get
                {
                    // UInt32.MaxValue fits in a long, so the unsigned 32-bit range needs no
                    // special handling in the clamp.
                    return Signed ? Int32.MaxValue : UInt32.MaxValue;
                }
            }

            public override string HexFormatString
            {
                get { return "X8"; }
            }

            public override long ChangedSignedValue(long value, bool signed)
            {
                return signed ? (int)value : (uint)value;
            }
        }

        #endregion
    }
}

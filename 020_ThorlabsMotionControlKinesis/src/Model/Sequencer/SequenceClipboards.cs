/*
 * Stores copies of cloneable items and hands out fresh copies on paste. Each object put on the
 * clipboard or taken from it is therefore independent of the editor's own objects and of every
 * other paste. Storing a list replaces the contents, while storing a single item appends. Three
 * subclasses each expose one shared instance per item type. The device-action clipboard also
 * records a nullable validation flag per device, which is reset together with its contents. The
 * devices clipboard holds reference/sequence pairs and reports whether they can be pasted without
 * duplicating a reference already in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    #region Clipboard Base Class
    public class SequenceClipboard<T> where T : ICloneable
    {
        /// <summary>
        /// The clipboard
        /// </summary>
        protected readonly List<T> _clipboard = new List<T>();

        public void StoreToClipboard(List<T> actions)
        {
            // Calls the virtual Clear, so a subclass's extra state, such as the validation flags,
            // is reset with the contents.
            Clear();
            foreach (var a in actions)
            {
                // Cloning on store means later edits to the source items do not change what will
                // be pasted.
                _clipboard.Add((T)a.Clone());
            }
        }

        public void StoreToClipboard(T action)
        {
            // Appends without clearing, unlike the list overload.
            _clipboard.Add((T)action.Clone());
        }

        public virtual void Clear()
        {
            _clipboard.Clear();
        }

        public bool CanPaste
        {
            get
            {
                return _clipboard.Any();
            }
        }
        public List<T> GetPastableData()
        {
            // Cloning again on every paste means pasting twice yields two separate sets of
            // objects.
            return _clipboard.Select(item => (T)item.Clone()).ToList();
        }
    }
    #endregion

    /// <summary>
    /// The device action clipboard.
    /// </summary>
    public class DeviceActionClipboard : SequenceClipboard<DeviceAction>
    {
        private static DeviceActionClipboard _instance;

        public static DeviceActionClipboard Instance()
        {
            // Created lazily on first call, without a lock; DevicesClipboard below uses a
            // double-checked lock instead.
            if (_instance == null)
            {
                _instance = new DeviceActionClipboard();
            }
            return _instance;
        }

        public override void Clear()
        {
            base.Clear();
            _deviceValidated.Clear();
        }
        #region Fields
        private readonly Dictionary<DeviceReference, bool?> _deviceValidated = new Dictionary<DeviceReference, bool?>(); 
        #endregion
        #region IsValidated Method
        public bool? IsValidated(DeviceReference deviceReference)
        {
            // Returns null when no state was recorded for the device, which callers can tell apart
            // from false.
            if (_deviceValidated.ContainsKey(deviceReference))
            {
                return _deviceValidated[deviceReference];
            }
            return null;
        } 
        #endregion
        #region SetValidatedState Method
        public void SetValidatedState(DeviceReference deviceReference, bool state)
        {
            // Overwrites any earlier state for the same device.
            _deviceValidated[deviceReference] = state;
        } 
        #endregion
    }

    /// <summary>
    /// The sequence clipboard.
    /// </summary>
    public class SequenceClipboard : SequenceClipboard<SequenceEventBase>
    {
        private static SequenceClipboard _instance;

        public static SequenceClipboard Instance()
        {
            if (_instance == null)
            {
                _instance = new SequenceClipboard();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The Devices clipboard.
    /// </summary>
    public class DevicesClipboard : SequenceClipboard<DevicesClipboard.DeviceSequencePair>
    {
        /// <summary>
        /// The instance lock.
        /// </summary>
        private static readonly object _instanceLock = new object();

        private static DevicesClipboard _instance;

        public static DevicesClipboard Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists, and the inner check
                // stops a thread that waited on the lock from creating a second instance.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DevicesClipboard();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Check that all devices in the clipboard are not already present
        /// </summary>
        /// <param name="references"></param>
        /// <returns></returns>
        public bool CanPasteDevices(List<DeviceReference> references)
        {
            // For example, clipboard references {A, B} against existing {B, C} give false because
            // B is present, while against {C} they give true; an empty clipboard always gives
            // false.
            return (References.Count > 0 && References.All(item => !references.Contains(item)));
        }

        public List<DeviceReference> References
        {
            // One reference per stored pair, in storage order, with any duplicates kept.
            get{return  _clipboard.Select(item => item.Reference).ToList();}
        }
        #region Nested Type: DeviceSequencePair
        /// <summary>
        /// The device sequence pair.
        /// </summary>
        public class DeviceSequencePair : ICloneable
        {
            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="DeviceSequencePair"/> class.
            /// </summary>
            public DeviceSequencePair(DeviceReference reference, DeviceSequence sequence)
            {
                Reference = reference;
                Sequence = sequence;
            }

            public DeviceSequencePair(DeviceSequencePair source)
            {
                Reference = source.Reference;
                // The reference is shared with the source, while the sequence is cloned so the two
                // pairs do not share a sequence.
                Sequence = source.Sequence.Clone();
            }

            #endregion

            public DeviceReference Reference { get; private set; }
            public DeviceSequence Sequence { get; private set; }
 

            #region ICloneable Members

            public object Clone()
            {
                return new DeviceSequencePair(this);
            }

            #endregion
        }
        #endregion

    }
}

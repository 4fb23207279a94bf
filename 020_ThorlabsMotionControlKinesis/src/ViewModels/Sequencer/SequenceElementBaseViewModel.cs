/*
 * Tracks two bit-flag states for a sequence tree element: whether it has been modified and whether
 * it is invalid. It also raises change notifications for the derived booleans a view binds to.
 * Both setters are private, so the state changes only through the Mark and Clear methods. Each
 * mark ORs in one bit so several conditions accumulate, while each clear resets all bits at once.
 */
using System;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequenceElementBaseViewModel : ObservableObject
    {
        #region Fields

        private ModifiedStateType  _modifiedState;

        private InvalidStateType _invalidState;

        #endregion Fields

        #region Properties

        public InvalidStateType InvalidState
        {
            get { return _invalidState; }
            // Also notifies IsInvalid and ShowIsInvalid, because both are computed from this field
            // and would otherwise stay stale in the view.
            private set
            {
                _invalidState = value;
                RaisePropertyChanged(() => InvalidState);
                RaisePropertyChanged(()=>IsInvalid);
                RaisePropertyChanged(()=>ShowIsInvalid);
            }
        }
        public ModifiedStateType ModifiedState
        {
            get { return _modifiedState; }
            // ShowIsInvalid is notified here too, since it depends on IsModified as well as
            // IsInvalid.
            private set
            {
                _modifiedState = value;
                RaisePropertyChanged(()=>ModifiedState);
                RaisePropertyChanged(() => IsModified);
                RaisePropertyChanged(() => ShowIsModified);
                RaisePropertyChanged(() => ShowIsInvalid);
            }
        }

        public bool IsModified => _modifiedState != ModifiedStateType.Clean;

        public bool IsInvalid => _invalidState != InvalidStateType.Valid;

        public virtual bool ShowIsModified => IsModified;

        /// <summary>
        /// An invalid marker is hidden while the element has unsaved changes. For example,
        /// InvalidState Invalid with ModifiedState Modified gives false, and the marker shows again
        /// after ClearModifiedFlag.
        /// </summary>
        public virtual bool ShowIsInvalid => IsInvalid && !IsModified;

        #endregion Properties

        #region Methods

        public virtual void ClearModifiedFlag()
        {
            ModifiedState = ModifiedStateType.Clean;
        }

        protected void MarkAsModified()
        {
            ModifiedState |= ModifiedStateType.Modified;
        }

        /// <summary>
        /// ModifiedType numbers do not match the ModifiedStateType bits, so the switch maps each
        /// kind to its bit. Values outside the four cases leave the state unchanged. Marking
        /// ElementAdded then Modified gives 0x02 | 0x01 = 0x03.
        /// </summary>
        public virtual void MarkAsModified(SequenceElementBaseViewModel origin, ModifiedType modifiedType)
        {
            switch (modifiedType)
            {
                case ModifiedType.Modified:
                    ModifiedState |= ModifiedStateType.Modified;
                    break;

                case ModifiedType.ElementAdded:
                    ModifiedState |= ModifiedStateType.ElementAdded;
                    break;

                case ModifiedType.ElementRemoved:
                    ModifiedState |= ModifiedStateType.ElementRemoved;
                    break;

                case ModifiedType.ChildModified:
                    ModifiedState |= ModifiedStateType.ChildModified;
                    break;
            }
        }


        public virtual void ClearInvalidFlag()
        {
            InvalidState = InvalidStateType.Valid;
        }

        /// <summary>
        /// Marking Invalid then ChildInvalid gives 0x01 | 0x10 = 0x11. Both bits stay set until
        /// ClearInvalidFlag resets them together.
        /// </summary>
        public virtual void MarkAsInvalid(InvalidType invalidType, bool update = false)
        {
            switch (invalidType)
            {
                //Invalid Flags use a bitwise OR so that multiple conditions may be set/cleared individually
                case InvalidType.Invalid:
                    InvalidState |= InvalidStateType.Invalid;
                    break;

                case InvalidType.ChildInvalid:
                    InvalidState |= InvalidStateType.ChildInvalid;
                    break;
                    
            }
        }

        #endregion Methods

        #region Nested Types

        [Flags]
        public enum InvalidStateType
        {
            Valid = 0x00,
            Invalid = 0x01,
            ChildInvalid = 0x10,
        }

        public enum InvalidType
        {
            Invalid = 0x01,
            ChildInvalid = 0x10,
        }

        [Flags]
        public enum ModifiedStateType
        {
            Clean = 0x00,
            Modified = 0x01,
            ElementAdded = 0x02,
            ElementRemoved = 0x04,
            ChildModified = 0x10,
        }
        public enum ModifiedType
        {
            Modified = 0x00,
            ElementAdded = 0x01,
            ElementRemoved = 0x02,
            ChildModified = 0x03,       
        }
        #endregion Nested Types
    }
}

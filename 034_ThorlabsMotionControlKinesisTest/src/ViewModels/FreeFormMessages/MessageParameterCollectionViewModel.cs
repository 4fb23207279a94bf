/*
 * Keeps an ordered, editable list of view models for the data parameters of a long message; the
 * list always ends in a terminal entry. Initialize builds the list from the message's Data in
 * order and then appends the terminal entry, so each earlier position in Collection matches the
 * same position in Data. The insert, remove and move commands then change the model and the list
 * together to keep that match. Every edit, and every change an item reports, is passed on through
 * the ParameterChanged delegate. The constructor leaves no message attached until Initialize is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages
{
    public class MessageParameterCollectionViewModel : ObservableObject
    {
        public ObservableCollection<MessageParameterBaseViewModel> Collection
        {
            get { return _collection; }
            set
            {
                _collection = value;
                RaisePropertyChanged(() => Collection);
            }
        }

        public MessageParameterBaseViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);

            }
        }

        /// <summary>
        /// InsertItem sets this to false before doing anything else, whatever the outcome of the
        /// insert.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }
        /// <summary>
        /// Holds one entry per value of the data-type enum and is built once, in the constructor.
        /// </summary>
        public ReadOnlyCollection<DataTypeDescriptionViewModel> DataTypeCollection
        {
            get { return _dataTypeCollection; }
            set
            {
                _dataTypeCollection = value;
                RaisePropertyChanged(() => DataTypeCollection);
            }
        }

        /// <summary>
        /// Maps each supported data type to a view-model factory. Byte and the signed types use a
        /// fixed display, while UInt16 and UInt32 use the 16- and 32-bit descriptors with hex
        /// toggling allowed. Float items are cast to MessageParameterFloat for their own view
        /// model.
        /// </summary>
        private readonly static Dictionary<MessageParameterBase.MessageParameterDataTypes, Func<MessageParameterBase, MessageParameterBaseViewModel>> _viewModelFactory =
        new Dictionary<MessageParameterBase.MessageParameterDataTypes, Func<MessageParameterBase, MessageParameterBaseViewModel>>()
        {
            {MessageParameterBase.MessageParameterDataTypes.Byte, (MessageParameterBase messageParameterBase) => { return new IntegerMessageParameterViewModel(messageParameterBase, new IntegerParameterViewModel.ByteParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, false, false)); }},
            {MessageParameterBase.MessageParameterDataTypes.Int16, (MessageParameterBase messageParameterBase) => { return new IntegerMessageParameterViewModel(messageParameterBase, new IntegerParameterViewModel.Int16ParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, true, false)); }},
            {MessageParameterBase.MessageParameterDataTypes.Int32, (MessageParameterBase messageParameterBase) => { return new IntegerMessageParameterViewModel(messageParameterBase, new IntegerParameterViewModel.Int32ParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.Fixed, true, false)); } },
            {MessageParameterBase.MessageParameterDataTypes.UInt16, (MessageParameterBase messageParameterBase) => { return new IntegerMessageParameterViewModel(messageParameterBase, new IntegerParameterViewModel.Int16ParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.CanToggleHex, false, true)); }},
            {MessageParameterBase.MessageParameterDataTypes.UInt32, (MessageParameterBase messageParameterBase) => { return new IntegerMessageParameterViewModel(messageParameterBase, new IntegerParameterViewModel.Int32ParameterDescriptor(IntegerParameterViewModel.ParameterDescriptor.ToggleOptions.CanToggleHex, false, true)); } },
            {MessageParameterBase.MessageParameterDataTypes.Float, (MessageParameterBase messageParameterBase) => { return new FloatMessageParameterViewModel(messageParameterBase as MessageParameterFloat); }},
        };


        /// <summary>
        /// Returns null for any data type that has no entry in the factory table.
        /// </summary>
        private static MessageParameterBaseViewModel CreateViewModel(MessageParameterBase messageBase)
        {
            if (_viewModelFactory.ContainsKey(messageBase.ParameterDataType))
            {
                return _viewModelFactory[messageBase.ParameterDataType](messageBase);
            }

            return null;
        }

        /// <summary>
        /// Replaces the whole list with one view model per Data item, in order, followed by a
        /// terminal entry for the same message. The first entry is then selected; there is always
        /// one, because the terminal entry is always added. The method ends with a single broadcast
        /// so that listeners see the new state.
        /// </summary>
        public void Initialize(LongMessageBase longMessageBase)
        {
            _longMessageBase = longMessageBase;
            var items = longMessageBase.Data.Select(CreateViewModel).ToList();

            foreach (var messageParameterBaseViewModel in items)
            {
                // Each item's own change is raised again as a change of the whole collection.
                messageParameterBaseViewModel.ParameterChanged += delegate { BroadcastParameterChanged(); };
            }

            var terminalMessageParameterViewModel = new TerminalMessageParameterViewModel(_longMessageBase);

            terminalMessageParameterViewModel.ParameterChanged += (b, c) => BroadcastParameterChanged();

            items.Add(terminalMessageParameterViewModel);

            Collection = new ObservableCollection<MessageParameterBaseViewModel>(items);
            SelectedItem = items.First();

            BroadcastParameterChanged();
        }

        /// <summary>
        /// Starts with only a terminal entry and no attached message, so the list has its end entry
        /// before Initialize supplies a message.
        /// </summary>
        public MessageParameterCollectionViewModel()
        {
            DataTypeCollection = new ReadOnlyCollection<DataTypeDescriptionViewModel>(EnumAttribute.EnumValues<MessageParameterBase.MessageParameterDataTypes>()
                .Select(item => new DataTypeDescriptionViewModel(item)).ToList());

            _longMessageBase = null;

            List<MessageParameterBaseViewModel> setList = new List<MessageParameterBaseViewModel>()
            {
                new TerminalMessageParameterViewModel(_longMessageBase)
            };

            Collection = new ObservableCollection<MessageParameterBaseViewModel>(setList);
        }

        public class DataTypeDescriptionViewModel : ObservableObject
        {
            public DataTypeDescriptionViewModel(MessageParameterBase.MessageParameterDataTypes dataType)
            {
                Name = dataType.GetStringValue();
                // Description is built from Name, so both show the same text for a data type.
                Description = $"Insert a {Name} parameter";
            }

            public string Name { get; }

            public string Description { get; }
        }

        void BroadcastParameterChanged()
        {
            // Passes this view model as the source and null as the display string.
            ParameterChanged(this, null);
        }



        /// <summary>
        /// Inserts a new parameter before the selected entry. With [A, B, T] and B selected, the
        /// index is 1, and the list becomes [A, new, B, T]. The model receives the same index, so
        /// Data and Collection stay aligned. If the string doesn't parse, or the model returns
        /// null, the list is left unchanged.
        /// </summary>
        private void InsertItem(string dataTypeStr)
        {
            IsOpen = false;
            MessageParameterBase.MessageParameterDataTypes dataType;

            if (!EnumAttribute.ParseFromDescription(dataTypeStr, out dataType))
                return;

            // Collection.Last() is the terminal entry, so with nothing selected the new item goes
            // just before it.
            var index = SelectedItem != null ? Collection.IndexOf(SelectedItem) : Collection.IndexOf(Collection.Last());

            var messageParameterBase = _longMessageBase.AddItem(dataType, index);

            if (messageParameterBase != null)
            {
                var newItemViewModel = CreateViewModel(messageParameterBase);

                if (newItemViewModel != null)
                {
                    Collection.Insert(index, newItemViewModel);

                    newItemViewModel.ParameterChanged += (b, c) => BroadcastParameterChanged();

                    BroadcastParameterChanged();
                }
            }
        }

        /// <summary>
        /// The terminal entry can't be removed, so it stays last and at least one entry always
        /// remains. After the entry at index i is removed, the entry that moved into i is selected.
        /// For example, removing B from [A, B, C, T] leaves [A, C, T] with C selected. Because a
        /// removable entry is always followed by the terminal entry, i stays in range.
        /// </summary>
        private void RemoveItem()
        {
            if (SelectedItem != null && !(SelectedItem is TerminalMessageParameterViewModel))
            {
                // The model is changed before the list, and the same parameter that the selected
                // view model wraps is removed.
                _longMessageBase.Data.Remove(SelectedItem.MessageParameter);

                var prevIndex = Collection.IndexOf(SelectedItem);
                Collection.Remove(SelectedItem);
                SelectedItem = Collection[prevIndex];

                BroadcastParameterChanged();
            }
        }


        /// <summary>
        /// Index 0 can't move up. The list is reordered only when the model reports that its move
        /// succeeded, and the moved item stays selected.
        /// </summary>
        private void MoveUpItem()
        {
            if (SelectedItem != null)
            {
                var index = Collection.IndexOf(SelectedItem);

                if (index > 0 && _longMessageBase.MoveItemUp(index))
                {
                    var item = SelectedItem;
                    Collection.RemoveAt(index);
                    Collection.Insert(index - 1, item);
                    // Selecting the item again after re-inserting it keeps the same item selected
                    // at its new index.
                    SelectedItem = item;

                    BroadcastParameterChanged();
                }
            }
        }

        /// <summary>
        /// The bound Count - 2 keeps items from moving past the terminal entry. In [A, B, T], with
        /// Count 3, only index 0 may move down, because B at index 1 is already next to the
        /// terminal entry.
        /// </summary>
        private void MoveDownItem()
        {
            if (SelectedItem != null)
            {
                var index = Collection.IndexOf(SelectedItem);

                if (index < Collection.Count - 2 && _longMessageBase.MoveItemDown(index))
                {
                    var item = SelectedItem;
                    Collection.RemoveAt(index);
                    Collection.Insert(index + 1, item);
                    SelectedItem = item;

                    BroadcastParameterChanged();
                }
            }
        }

        /// <summary>
        /// Subscribers receive the collection and a display string; this class always passes null
        /// for the string.
        /// </summary>
        public delegate void ParameterChangedDelegate(MessageParameterCollectionViewModel source, string displayString);
        public ParameterChangedDelegate ParameterChanged;

        private ObservableCollection<MessageParameterBaseViewModel> _collection;
        private LongMessageBase _longMessageBase;
        private MessageParameterBaseViewModel _selectedItem;
        /// <summary>
        /// These command fields are created on first access by the matching property and reused
        /// afterwards.
        /// </summary>
        private RelayCommand<string> _getInsertItemRelayCommand;
        private RelayCommand _getRemoveItemRelayCommand;
        private RelayCommand _getMoveUpItemRelayCommand;
        private RelayCommand _getMoveDownItemRelayCommand;
        private bool _isOpen;
        private ReadOnlyCollection<DataTypeDescriptionViewModel> _dataTypeCollection;


        /// <summary>
        /// The command parameter is the data type's text, which InsertItem parses.
        /// </summary>
        public System.Windows.Input.ICommand ClickInsertItemCommand
        {
            get { return _getInsertItemRelayCommand ?? (_getInsertItemRelayCommand = new RelayCommand<string>(InsertItem)); }
        }

        public System.Windows.Input.ICommand ClickRemoveItemCommand
        {
            get { return _getRemoveItemRelayCommand ?? (_getRemoveItemRelayCommand = new RelayCommand(RemoveItem)); }
        }

        public System.Windows.Input.ICommand ClickMoveUpItemCommand
        {
            get { return _getMoveUpItemRelayCommand ?? (_getMoveUpItemRelayCommand = new RelayCommand(MoveUpItem)); }
        }

        public System.Windows.Input.ICommand ClickMoveDownItemCommand
        {
            get { return _getMoveDownItemRelayCommand ?? (_getMoveDownItemRelayCommand = new RelayCommand(MoveDownItem)); }
        }
    }
}

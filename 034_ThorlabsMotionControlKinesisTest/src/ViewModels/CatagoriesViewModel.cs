/*
 * Groups a set of named element view models under one category and tracks which one is selected.
 * The constructor builds DisplayList once from the dictionary's values: message elements come
 * first, then the rest, and each group is ordered by DisplayName. Selection can change two ways.
 * SetSelected updates the field and notifies bindings but does not tell the owner. The
 * SelectedElement setter does both.
 */
namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::Thorlabs.MotionControl.Tools.Common;

    using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions;
    using Thorlabs.MotionControl.Tools.WPF;

    public class CatagoriesViewModel : ObservableObject
    {
        /// <summary>
        /// Each member carries a StringValue attribute, and Title reads that attribute to get its
        /// display text.
        /// </summary>
        public enum Catagories
        {
            [StringValueAttribute("Property")]Property = 0,
            [StringValueAttribute("Command")] Execute = 8,
            [StringValueAttribute("Misc. Request")] Request = 4,
            [StringValueAttribute("Misc. Getter")] Get = 1,
            [StringValueAttribute("Misc. Setter")] Set = 2,
            [StringValueAttribute("Parameter Group")] Group = 4096,
        }

        private readonly IGroupOwner _owner;
        private String _selectedElement;

        public CatagoriesViewModel(IGroupOwner owner, Catagories catagory, Dictionary<string, ElementBaseViewModel> elements)
        {
            _owner = owner;
            Catagory = catagory;
            Elements = elements;
            // DisplayList is a snapshot taken here, so later changes to Elements do not appear in
            // it. Example: a message named "Stop" and non-messages named "Beta" and "Alpha" give
            // the order Stop, Alpha, Beta.
            DisplayList =
                Elements.Values.OrderBy(item => item.IsMessage ? 0 : 1).ThenBy(item => item.DisplayName)
                    .Select(item => item.DisplayName)
                    .ToList();
        }

        public Catagories Catagory { get; }

        public Dictionary<string, ElementBaseViewModel> Elements { get; }

        public string Title => EnumAttribute.GetStringValue(Catagory);

        public List<string> DisplayList { get; }

        /// <summary>
        /// Updates the selection and notifies bindings without calling the owner. This lets the
        /// owner push a selection into this category without being called back.
        /// </summary>
        public void SetSelected(string selectedElement)
        {
            _selectedElement = selectedElement;
            RaisePropertyChanged(() => SelectedElement);
        }

        public string SelectedElement
        {
            get { return _selectedElement; }
            set
            {
                // An unchanged value does nothing. When there is no owner, the selection still
                // updates locally.
                if (_selectedElement != value)
                {
                    SetSelected(value);
                    _owner?.SetSelected(this, value);
                }
            }
        }
    }
}

/*
 * Holds a view model for a grouping element together with its ordered child view models, and turns
 * such a tree into one flat list of parameter values in depth-first order.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public class ElementCollectionItemViewModel : ElementItemViewModel
    {
        public ElementCollectionItemViewModel(ElementCollectionItem item)
            : base(item)
        {
        }

        /// <summary>
        /// Replacing the list raises a change notification, but adding to the existing list does
        /// not.
        /// </summary>
        public List<ElementItemViewModel> Children
        {
            get { return _children; }
            set
            {
                _children = value;
                RaisePropertyChanged(() => Children);
            }
        }

        /// <summary>
        /// Walks each top-level item in order, so for [P1, C{P2, P3}, P4] the result is [v1, v2,
        /// v3, v4], and the order of Children fixes the order of the values.
        /// </summary>
        public static List<object> GetFlattenedObjects(List<ElementItemViewModel> list)
        {
            List<object> collection = new List<object>();

            foreach (var item in list)
            {
                AppendFlattenedObjects(item, collection);
            }

            return collection;
        }

        private static void AppendFlattenedObjects(ElementItemViewModel item, List<object> collection)
        {
            // A parameter is checked first and ends the descent at that item; an item that is
            // neither a parameter nor a collection adds nothing to the list.
            var parameter = item.ParameterItem as ElementParameterBase;
            if (parameter != null)
            {
                collection.Add(parameter.GetValue());
            }
            else
            {
                var elementCollectionItemViewModel = item as ElementCollectionItemViewModel;
                if (elementCollectionItemViewModel != null)
                {
                    foreach (var child in elementCollectionItemViewModel.Children)
                    {
                        AppendFlattenedObjects(child, collection);
                    }
                }
            }
        }
        private List<ElementItemViewModel> _children = new List<ElementItemViewModel>();
    }
}

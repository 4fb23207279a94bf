/*
 * Turns a model tree of element items into view models. Grouping items become collection view
 * models whose children are built recursively. Parameter leaves get a view model chosen by their
 * exact parameter type, and any enum type is handled separately. A parameter type matched neither
 * way yields null.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.Kinesis.TestClient.Model.DeviceFunctions;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.DeviceFunctions
{
    public static class ElementCollectionItemViewModelBuilder
    {
        /// <summary>
        /// When setterEnabled is true, read-only children are left out at every level, so only
        /// writable items remain; with the default false, every child is kept.
        /// </summary>
        public static ElementItemViewModel BuildViewModel(ElementCollectionItem item, bool setterEnabled = false)
        {
            // A parameter item is a leaf: it is returned as its parameter view model, and its
            // children are not examined.
            var elementParameterBase = item as ElementParameterBase;
            if (elementParameterBase != null)
            {
                return GetViewModel(elementParameterBase);
            }

            var elementCollectionItemViewModel = new ElementCollectionItemViewModel(item);
            foreach (var itemChild in item.Children)
            {
                if (!setterEnabled || !itemChild.IsReadOnly)
                {
                    elementCollectionItemViewModel.Children.Add(BuildViewModel(itemChild, setterEnabled));
                }
            }


            return elementCollectionItemViewModel;
        }

        private static ElementParameterBaseViewModel GetViewModel(ElementParameterBase item)
        {
            // The lookup is by exact Type equality, so only the types listed in the table match
            // here.
            if (_factories.ContainsKey(item.ParameterType))
            {
                return _factories[item.ParameterType](item);
            }

            // Every enum type has System.Enum as its direct base, so this catches all enums; the
            // item is cast to ElementParameter<Enum>.
            if (item.ParameterType.BaseType == typeof(Enum))
            {
                return new EnumParameterParameterViewModel(item as ElementParameter<Enum>);
            }

            return null;
        }

        /// <summary>
        /// Signed integral types and char share the long-based integer view model, and unsigned
        /// integral types share the ulong-based one. Float shares the decimal view model, and
        /// double has its own. Each factory casts the item with as to the parameter type that its
        /// view model takes.
        /// </summary>
        private static readonly Dictionary<Type, Func<ElementParameterBase, ElementParameterBaseViewModel>> _factories =
            new Dictionary<Type, Func<ElementParameterBase, ElementParameterBaseViewModel>>()
            {
                {typeof(bool), (item => { return new BoolParameterParameterViewModel(item as ElementParameter<bool>); })},
                {typeof(byte), (item => { return new UIntParameterParameterViewModel(item as ElementParameter<ulong>); })},
                {typeof(sbyte), (item => { return new IntParameterParameterViewModel(item as ElementParameter<long>); })},
                {typeof(short), (item => { return new IntParameterParameterViewModel(item as ElementParameter<long>); })},
                {typeof(ushort), (item => { return new UIntParameterParameterViewModel(item as ElementParameter<ulong>); })},
                {typeof(int), (item => { return new IntParameterParameterViewModel(item as ElementParameter<long>); })},
                {typeof(uint), (item => { return new UIntParameterParameterViewModel(item as ElementParameter<ulong>); })},
                {typeof(long), (item => { return new IntParameterParameterViewModel(item as ElementParameter<long>); })},
                {typeof(ulong), (item => { return new UIntParameterParameterViewModel(item as ElementParameter<ulong>); })},
                {typeof(char), (item => { return new IntParameterParameterViewModel(item as ElementParameter<long>); })},
                {typeof(double), (item => { return new DoubleParameterParameterViewModel(item as ElementParameter<double>); })},
                {typeof(float), (item => { return new DecimalParameterParameterViewModel(item as ElementParameter<decimal>); })},
                {typeof(decimal), (item => { return new DecimalParameterParameterViewModel(item as ElementParameter<decimal>); })},
                {typeof(string), (item => { return new StringParameterParameterViewModel(item as ElementParameter<string>); })},
            };
    }
}

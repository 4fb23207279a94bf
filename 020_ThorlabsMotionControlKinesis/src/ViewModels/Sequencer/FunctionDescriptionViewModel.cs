/*
 * Holds the name, display name and description of a function, all fixed at construction, plus a
 * replaceable collection of child function descriptions that allows a nested list. Setting
 * FunctionNames raises a property change, so bound views pick up the new collection.
 */
using System.Linq.Expressions;
using Thorlabs.MotionControl.Tools.WPF;
using System.Collections.ObjectModel;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class FunctionDescriptionViewModel : ObservableObject
    {
        public FunctionDescriptionViewModel(string name, string displayName, string description)
        {
            Name = name;
            Description = description;
            DisplayName = displayName;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public string Description { get; }

        private ReadOnlyCollection<FunctionDescriptionViewModel> _functionNames;
        public ReadOnlyCollection<FunctionDescriptionViewModel> FunctionNames { get { return _functionNames; } set
            {
                _functionNames = value;
                RaisePropertyChanged(() => FunctionNames);
            }
        }
    }
}

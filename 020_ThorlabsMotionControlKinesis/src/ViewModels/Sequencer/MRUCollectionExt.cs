/*
 * Lets a settings view edit the most-recently-used list size without changing it at once: the
 * edited value is kept in a local field, seeded from the base size on construction, and copied
 * into the base collection only when the Apply command runs.
 */
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class MRUCollectionExt : MRUCollection
    {
        private ICommand _getApplyRelayCommand;
        private int _localMRUListSize;
 
        /// <summary>
        /// Get the Apply command
        /// </summary>
        /// <seealso cref="Thorlabs.MotionControl.Tools.WPF.RelayCommand" />
        public ICommand ClickApplyCommand
        {
            get
            {
                if (_getApplyRelayCommand == null)
                {
                    _getApplyRelayCommand = new RelayCommand(Apply);
                }

                return _getApplyRelayCommand;
            }
        }
        private void Apply()
        {
            base.MRUListSize = _localMRUListSize;
        }


        public MRUCollectionExt(ICommand callback, string mruName) : base(callback, mruName)
        {
            _localMRUListSize = base.MRUListSize;
        }

        /// <summary>
        /// Declared with new, so this hides rather than overrides the base property; code holding
        /// the object as an MRUCollection still reads and writes the applied size.
        /// </summary>
        public new int MRUListSize
        {
            get { return _localMRUListSize; }
            set
            {
                _localMRUListSize = value;
                RaisePropertyChanged(() => MRUListSize);
            }
        }

     }
}

using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels.Settings.Port
{
    /// <summary>
    /// A group of digital outputs, each owning one bit of the software state word.
    /// </summary>
    public class DigitalOutputListViewModel : ObservableObject
    {
        public DigitalOutputListViewModel(IEditableSource owner, uint[] indices)
        {
            DigitalOutputs = indices.Select(index => new DigitalOutputViewModel(owner, index)).ToList();
        }

        public IList<DigitalOutputViewModel> DigitalOutputs { get; }

        /// <summary>
        /// The state word with the bits of the outputs set high.
        /// </summary>
        public int GetSWState()
        {
            int state = 0;
            foreach (DigitalOutputViewModel output in DigitalOutputs)
            {
                if (output.IsHigh)
                {
                    state |= 1 << (int)output.Index;
                }
            }
            return state;
        }

        /// <summary>
        /// Sets each output from its own bit of the state word.
        /// </summary>
        public void PopulateSWState(ushort swState)
        {
            foreach (DigitalOutputViewModel output in DigitalOutputs)
            {
                output.IsHigh = (swState & (1 << (int)output.Index)) != 0;
            }
        }
    }
}

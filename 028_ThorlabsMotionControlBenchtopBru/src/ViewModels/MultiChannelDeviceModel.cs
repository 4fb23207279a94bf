/*
 * Pairs a motherboard model with the channel display view models active on it; both are fixed at
 * construction and exposed read-only.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels
{
    public class MultiChannelDeviceModel
    {
        /// <summary>
        /// Both arguments are stored as given, without null checks.
        /// </summary>
        public MultiChannelDeviceModel(MotherboardModel motherboard, IList< AdvancedMotorDisplayViewModel> activeChannels)
        {
            MotherBoard = motherboard;
            ActiveChannels = activeChannels;
        }

        public MotherboardModel MotherBoard { get; }

        public IList<AdvancedMotorDisplayViewModel> ActiveChannels { get; }
    }
}

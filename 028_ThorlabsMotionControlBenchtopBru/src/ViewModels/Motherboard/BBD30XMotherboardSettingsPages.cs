/*
 * Groups settings view models for IBBD30XMotherboardSettings under one named page; both
 * constructors only forward the name, and optionally a list of pages, to the SettingsPages base.
 */
namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.Motherboard
{
    using System.Collections.Generic;
    using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

    public class BBD30XMotherboardSettingsPages : SettingsPages<IBBD30XMotherboardSettings>
    {
        public BBD30XMotherboardSettingsPages(string name)
            : base(name)
        {
        }

        public BBD30XMotherboardSettingsPages(string name, List<SettingsBaseViewModel<IBBD30XMotherboardSettings>> list)
            : base(name, list)
        {
        }
    }
}

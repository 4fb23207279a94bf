/*
 * A named collection of settings pages for inertial motor device settings. Both constructors pass
 * the name, and optionally an initial list of page view models, to the base class.
 */
#region Using Directives

using System.Collections.Generic;

using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
#endregion

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    public class InertialMotorSettingsPages : SettingsPages<IInertialMotorDeviceSettings>
       {
           public InertialMotorSettingsPages(string name) : base(name) { }
           public InertialMotorSettingsPages(string name, List<SettingsBaseViewModel<IInertialMotorDeviceSettings>> list) : base(name, list) { }
       }
    }

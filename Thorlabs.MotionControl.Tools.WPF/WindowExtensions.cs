using System;
using System.Windows;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Tools.WPF
{
    /// <summary>
    /// Saves and restores a window's position, size and state under a name in the user settings.
    /// </summary>
    public static class WindowExtensions
    {
        public static void SavePosition(this Window window, string name)
        {
            WindowStateData data = CommonUserSettings.ReadUserSetting(CommonSettingsNames.Windows, new WindowStateData()) ?? new WindowStateData();
            // One placement per name; a new save replaces the old one.
            data.Windows.RemoveAll(w => w.Name == name);
            // RestoreBounds gives the normal bounds when maximized or minimized, so a later
            // restore does not open at the maximized size.
            Rect bounds = window.WindowState == WindowState.Normal ? new Rect(window.Left, window.Top, window.Width, window.Height) : window.RestoreBounds;
            data.Windows.Add(new WindowPlacement
            {
                Name = name,
                Left = bounds.Left,
                Top = bounds.Top,
                Width = bounds.Width,
                Height = bounds.Height,
                State = window.WindowState.ToString()
            });
            CommonUserSettings.WriteUserSetting(CommonSettingsNames.Windows, data);
        }

        /// <summary>A window with no saved placement, or one now off every screen, keeps its own.</summary>
        public static void LoadPosition(this Window window, string name)
        {
            WindowPlacement placement = Find(name);
            // A missing or zero-sized placement leaves the window as designed.
            if (placement == null || placement.Width <= 0 || placement.Height <= 0)
            {
                return;
            }
            Rect screen = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            // Any overlap with the virtual screen is enough, even a sliver at an edge.
            if (!screen.IntersectsWith(new Rect(placement.Left, placement.Top, placement.Width, placement.Height)))
            {
                return;
            }
            // Manual, so the startup location does not override Left and Top.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = placement.Left;
            window.Top = placement.Top;
            // A fixed-size window keeps its designed size and only moves.
            if (window.ResizeMode != ResizeMode.NoResize)
            {
                window.Width = placement.Width;
                window.Height = placement.Height;
            }
        }

        public static void LoadWindowState(this Window window, string name, WindowState defaultState)
        {
            WindowPlacement placement = Find(name);
            WindowState state;
            // A saved Minimized state, or one missing or unparsable, gives defaultState, so a
            // window never opens minimized.
            window.WindowState = placement != null && Enum.TryParse(placement.State, out state) && state != WindowState.Minimized ? state : defaultState;
        }

        private static WindowPlacement Find(string name)
        {
            WindowStateData data = CommonUserSettings.ReadUserSetting(CommonSettingsNames.Windows, new WindowStateData());
            // The first placement with that name.
            return data?.Windows.Find(w => w.Name == name);
        }
    }
}

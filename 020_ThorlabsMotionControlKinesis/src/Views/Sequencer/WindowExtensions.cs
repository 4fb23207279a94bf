/*
 * Adds extension methods that remove a window's maximize or minimize button. Each reads the
 * window's Win32 style with user32 GetWindowLong, clears one bit and writes the result back with
 * SetWindowLong. All other style bits stay as they were.
 */
#region Using directives
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

#endregion // Using directives

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer
{
    static class WindowExtensions
    {
        internal static void DisableMaximizeButton(this Window window)
        {
            // WindowInteropHelper gives IntPtr.Zero until the native window has been created, so
            // these methods only affect a window whose native handle already exists.
            var handle = new WindowInteropHelper(window).Handle;
            var windowLong = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_STYLE);
            // Example: a style holding 0x30000 (both buttons) becomes 0x20000 here, which leaves
            // only the minimize button.
            NativeMethods.SetWindowLong(handle, NativeMethods.GWL_STYLE,
                windowLong & ~NativeMethods.WS_MAXIMIZEBOX);
        }

        internal static void DisableMinimizeButton(this Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            var windowLong = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_STYLE);
            NativeMethods.SetWindowLong(handle, NativeMethods.GWL_STYLE,
                windowLong & ~NativeMethods.WS_MINIMIZEBOX);
        }

        private static class NativeMethods
        {
            public const int GWL_STYLE = -16;
            public const int WS_MAXIMIZEBOX = 0x10000;
            public const int WS_MINIMIZEBOX = 0x20000;

            [DllImport("user32.dll")]
            public static extern int SetWindowLong(IntPtr hwnd, int index, int value);

            [DllImport("user32.dll")]
            public static extern int GetWindowLong(IntPtr hwnd, int index);
        }
    }
}

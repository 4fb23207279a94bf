/*
 * Adapts a WPF window to the Windows Forms owner interface by wrapping its native handle, so Forms
 * dialogs can be owned by WPF windows.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories
{
    public static class Win32Extension
    {
        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Window visual)
        {
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            // A window without an HwndSource, such as one not yet shown, gives null.
            if (source == null) return null;
            return new OldWindow(source.Handle);
        }

        private class OldWindow : System.Windows.Forms.IWin32Window
        {
            private readonly IntPtr _handle;

            public OldWindow(IntPtr handle)
            {
                this._handle = handle;
            }

            IntPtr System.Windows.Forms.IWin32Window.Handle { get { return _handle; } }
        }
    }
}

/*
 * Wraps pointers to native device settings, configuration blocks and status handles in managed
 * disposable objects. Three base classes each keep one typed pointer. Each reports validity only
 * when both the pointer and the first eight bytes it points at are non-zero, and each clears the
 * pointer on explicit disposal. NanoTrakDeviceSettings and NanoTrakConfiguration each own one such
 * wrapper through a nested subclass, dispose it before their base class, and expose the raw
 * pointer to C++/CLI callers. The settings class also flattens its property sections into nested
 * string dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    #region NativeObjectBase

    /// <summary>
    ///
    /// <para>NativeObjectBase</para>
    ///
    /// <para>Holds a pointer to the native device settings.</para>
    ///
    /// </summary>
    public abstract partial class NativeObjectBase
       : IDisposable, INativeObjectWrapper
    {
        unsafe std.NativeDeviceSettings* m_NativePtr;

        /// <summary>
        /// The field is nulled after the release call, so IsValid then returns false and GetIntPtr
        /// returns IntPtr.Zero.
        /// </summary>
        private unsafe void Clean()
        {
            rt();
            m_NativePtr = null;
        }

        /// <summary>
        /// Treats a non-null pointer whose first 64-bit word is zero as invalid, so both a null
        /// pointer and an empty native handle give false.
        /// </summary>
        public virtual unsafe bool IsValid()
        {
            std.NativeDeviceSettings* ptr = m_NativePtr;
            if (ptr == null)
                return false;
            return *(long*)ptr != 0L;
        }

        public virtual unsafe IntPtr GetIntPtr()
        {
            return new IntPtr(m_NativePtr);
        }

        public unsafe std.NativeDeviceSettings* Ptr()
        {
            return m_NativePtr;
        }

        /// <summary>
        /// Explicit disposal also clears the pointer; the finalizer path leaves the field set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clean();
            }
            else
            {
                rt();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    #endregion

    #region NanoTrakDeviceSettings

    /// <summary>
    ///
    /// <para>NanoTrakDeviceSettings</para>
    ///
    /// <para>This class defines all the device settings for the NanoTrakCLI assembly. This class extends DeviceSettings class.</para>
    ///
    /// </summary>
    public abstract partial class NanoTrakDeviceSettings
       : DeviceManagerCLI.DeviceSettings, INanoTrakDeviceSettings
    {
        #region Construct/Destroy

        /// <summary>
        /// The base constructor runs first. If wrapping the pointer throws, the finally block
        /// disposes the base, so the exception leaves nothing held; success becomes true only once
        /// the assignment has completed.
        /// </summary>
        protected unsafe NanoTrakDeviceSettings(IntPtr ptr, sbyte* name)
            : base(ptr, name)
        {
            bool success = false;
            try
            {
                _nativePtr = new SharedPtr((std.NativeDeviceSettings*)ptr.ToPointer());
                success = true;
            }
            finally
            {
                if (!success)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Exists only to reach NativeObjectBase's pointer constructor and adds no behaviour.
        /// </summary>
        protected class SharedPtr : NativeObjectBase
        {
            public unsafe SharedPtr(std.NativeDeviceSettings* ptr)
                : base(ptr)
            {
            }
        }

        private void Clean()
        {
            if (_nativePtr != null)
                _nativePtr.Dispose();
        }

        #endregion

        #region Methods

        /// <summary>
        ///
        /// <para>NativePtr</para>
        ///
        /// <para>returns native device settings, to use with C++/CLI wrappers.</para>
        ///
        /// </summary>
        public unsafe std.NativeDeviceSettings* NativePtr()
        {
            return _nativePtr.Ptr();
        }

        /// <summary>
        /// new hides the base method, so callers get this version only through a
        /// NanoTrakDeviceSettings-typed reference. Each base section becomes an entry keyed by
        /// Title, and item values become strings through Convert.ToString, which gives an empty
        /// string for null. ToDictionary or Add throws ArgumentException on a duplicate title or
        /// item key, or when a base section already uses one of the three names added here.
        /// </summary>
        public new Dictionary<string, Dictionary<string, string>> FullPropertyList()
        {
            var dictionary = base.FullPropertyList().ToDictionary(section => section.Title, section => section.Items.ToDictionary(item => item.Key, item => Convert.ToString(item.Value)));
            // The three NanoTrak sections are added only when the base reports valid settings.
            if (base.IsSettingsValid)
            {
                dictionary.Add("GUI Settings", GUI.PropertyList());
                dictionary.Add("Input Amplifier  Settings", InputAmplifier.PropertyList());
                dictionary.Add("Tracking Settings", Tracking.PropertyList());
            }
            return dictionary;
        }

        /// <summary>
        /// On explicit disposal the owned wrapper goes first, and the finally block still disposes
        /// the base if that step throws. The finalizer path touches only the base, because the
        /// wrapper may already have been finalized.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Clean();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        #endregion

        #region Data members

        SharedPtr _nativePtr;

        #endregion
    }
    #endregion

    #region NativeConfigurationBase

    /// <summary>
    ///
    /// <para>NativeConfigurationBase</para>
    ///
    /// <para>Holds a pointer to the native configuration.</para>
    ///
    /// </summary>
    public abstract partial class NativeConfigurationBase
       : IDisposable, INativeObjectWrapper
    {
        unsafe std.NativeBlock16N* m_NativePtr;

        private unsafe void Clean()
        {
            rw();
            m_NativePtr = null;
        }

        /// <summary>
        /// Applies the same validity rule as NativeObjectBase to the configuration block pointer.
        /// </summary>
        public virtual unsafe bool IsValid()
        {
            std.NativeBlock16N* ptr = m_NativePtr;
            if (ptr == null)
                return false;
            return *(long*)ptr != 0L;
        }

        public virtual unsafe IntPtr GetIntPtr()
        {
            return new IntPtr(m_NativePtr);
        }

        public unsafe std.NativeBlock16N* Ptr()
        {
            return m_NativePtr;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clean();
            }
            else
            {
                rw();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    #endregion

    #region NanoTrakConfiguration

    /// <summary>
    ///
    /// <para>NanoTrakConfiguration</para>
    ///
    /// <para>Class containing the NanoTrak configuration string names.</para>
    ///
    /// </summary>
    public class NanoTrakConfiguration
       : DeviceManagerCLI.DeviceConfiguration
    {
        /// <summary>The settings name of a K-Cube NanoTrak's defaults.</summary>
        public const string DefaultKCubeName = "KNA101";

        protected class NanoTrakConfigurationPtr : NativeConfigurationBase
        {
            public unsafe NanoTrakConfigurationPtr(std.NativeBlock16N* ptr)
                : base(ptr)
            {
            }
        }

        public unsafe std.NativeBlock16N* NativePtr()
        {
            return _nativePtr.Ptr();
        }

        /// <summary>
        /// The null check covers a configuration whose wrapper was never assigned.
        /// </summary>
        private void Clean()
        {
            if (_nativePtr != null)
                _nativePtr.Dispose();
        }

        #region Properties

        /// <summary>
        ///
        /// <para>DefaultModularName</para>
        ///
        /// <para>Default configuration name for Modular Units.</para>
        ///
        /// </summary>
        public static string DefaultModularName
        {
            get { return "NanoTrak.Modular"; }
        }

        /// <summary>
        ///
        /// <para>DefaultBenchtopName</para>
        ///
        /// <para>Default configuration name for a Benchtop Unit.</para>
        ///
        /// </summary>
        public static string DefaultBenchtopName
        {
            get { return "NanoTrak.Benchtop"; }
        }

        /// <summary>
        ///
        /// <para>DefaultTCubeName</para>
        ///
        /// <para>Default configuration name for a T Cube Unit.</para>
        ///
        /// </summary>
        public static string DefaultTCubeName
        {
            get { return "NanoTrak.TCube"; }
        }
        #endregion

        /// <summary>
        /// Follows the same order as NanoTrakDeviceSettings.Dispose: the owned wrapper first, then
        /// the base in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Clean();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        #region Data members

        NanoTrakConfigurationPtr _nativePtr;

        #endregion
    }
    #endregion

    #region NativeStatusWrapper

    /// <summary>
    ///
    /// <para>NativeStatusWrapper</para>
    ///
    /// <para>Holds a pointer to the native status.</para>
    ///
    /// </summary>
    public abstract partial class NativeStatusWrapper
       : IDisposable, INativeObjectWrapper
    {
        unsafe std.NativeStatusHandle* m_NativePtr;

        /// <summary>
        /// The handle is cleared after the release call, so IsValid then returns false and
        /// GetIntPtr returns IntPtr.Zero.
        /// </summary>
        private unsafe void Clean()
        {
            ui();
            m_NativePtr = null;
        }

        public virtual unsafe bool IsValid()
        {
            std.NativeStatusHandle* ptr = m_NativePtr;
            if (ptr == null)
                return false;
            return *(long*)ptr != 0L;
        }

        public virtual unsafe IntPtr GetIntPtr()
        {
            return new IntPtr(m_NativePtr);
        }

        public unsafe std.NativeStatusHandle* Ptr()
        {
            return m_NativePtr;
        }

        /// <summary>
        /// Only explicit disposal clears the handle; the finalizer path leaves it set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clean();
            }
            else
            {
                ui();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    #endregion
}

using System;
using System.Reflection;
using System.IO;

namespace Thorlabs.MotionControl.Joystick.Model
{
    /// <summary>
    /// Static class that provides access to important application info.
    /// </summary>
    class HidUtilities
    {
        /// <summary>
        /// Get the company info from the assembly info.
        /// </summary>
        internal static string Company
        {
            get
            {
                // GetCustomAttribute returns null when the assembly has no company attribute, and
                // the cast and member access then throw a NullReferenceException. SettingsPath
                // depends on this value.
                AssemblyCompanyAttribute companyAttribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),
                    typeof(AssemblyCompanyAttribute), false);
                return companyAttribute.Company;
            }
        }

        /// <summary>
        /// Get the application title from the assembly info.
        /// </summary>
        internal static string ApplicationName
        {
            get
            {
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),
                    typeof(AssemblyTitleAttribute), false);
                return titleAttribute.Title;
            }
        }

        /// <summary>
        /// Get path for settings.  Typically this is a folder "MotionControl" under the 
        /// standard Windows ProgramData\Company folder.
        /// </summary>
        internal static string SettingsPath
        {
            get
            {
                // CommonApplicationData is machine-wide rather than per-user, so every user of the
                // machine shares these settings.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    Company,
                    "MotionControl"
                    );
            }
        }

        /// <summary>
        /// Get settings path + a filename.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>settings path dir prepended to the filename</returns>
        internal static string SettingPath(string filename)
        {
            return Path.Combine(SettingsPath, filename);
        }

        /// <summary>
        /// Get settings path + a filename.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>settings path dir prepended to the filename</returns>
        internal static string SettingPath(string filename, string subDirectory)
        {
            // A null or empty subDirectory gives the same result as the single-argument overload.
            if (string.IsNullOrEmpty(subDirectory))
                return Path.Combine(SettingsPath, filename);
            else
                return Path.Combine(SettingsPath, subDirectory, filename);
        }
    }
}

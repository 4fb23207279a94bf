using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;

namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// The system's sounds by name: the .wav files of the Windows Media folder.
    /// </summary>
    public static class SystemSoundCollection2
    {
        private const string None = "[None]";

        private static string MediaFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Media");

        public static List<string> SystemSoundsByName(bool includeNone)
        {
            var names = Directory.Exists(MediaFolder) ? Directory.GetFiles(MediaFolder, "*.wav").Select(Path.GetFileNameWithoutExtension).OrderBy(name => name).ToList() : new List<string>();
            if (includeNone)
            {
                names.Insert(0, None);
            }
            return names;
        }

        /// <summary>
        /// A player for the named sound, or null for "[None]" or a sound this machine does not have.
        /// </summary>
        public static SoundPlayer GetNamedSound(string name)
        {
            if (string.IsNullOrEmpty(name) || name == None)
            {
                return null;
            }
            var path = Path.Combine(MediaFolder, name + ".wav");
            return File.Exists(path) ? new SoundPlayer(path) : null;
        }

        public static void PlayNamedSound(string name)
        {
            GetNamedSound(name)?.Play();
        }
    }
}

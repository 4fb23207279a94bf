using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Tools.WPF
{
    /// <summary>
    /// Most recently used file list, newest first, kept in the user settings under its name; its
    /// size is the common MRU size setting.
    /// </summary>
    public class MRUCollection : ObservableObject
    {
        private readonly ICommand _callback;
        private readonly string _mruName;
        private int _mruListSize;

        public MRUCollection(ICommand callback, string mruName)
        {
            _callback = callback;
            _mruName = mruName;
            // Four entries when the size was never saved.
            _mruListSize = CommonUserSettings.ReadUserSetting(CommonSettingsNames.MRU_Size, 4);
            // The list is stored as one '|'-joined string (see Save); empty pieces are dropped,
            // and no more than the size setting is loaded.
            string stored = CommonUserSettings.ReadUserSetting(_mruName, string.Empty) ?? string.Empty;
            MRUList = new ObservableCollection<MRUItem>(stored.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Take(_mruListSize).Select(f => new MRUItem(f, _callback)));
        }

        public ObservableCollection<MRUItem> MRUList { get; }

        public int MRUListSize
        {
            get { return _mruListSize; }
            set
            {
                // A negative size becomes 0, which empties the list.
                _mruListSize = Math.Max(0, value);
                // The size setting is common to every MRU list, so it changes the size each list
                // loads with.
                CommonUserSettings.WriteUserSetting(CommonSettingsNames.MRU_Size, _mruListSize);
                Trim();
                RaisePropertyChanged(() => MRUListSize);
            }
        }

        public void AddFilename(string fileName)
        {
            // The match ignores case, so re-adding a name moves it to the front with the new
            // spelling.
            Remove(fileName);
            MRUList.Insert(0, new MRUItem(fileName, _callback));
            // Trim also saves the list.
            Trim();
        }

        public void RemoveFilename(string fileName)
        {
            Remove(fileName);
            Save();
        }

        private void Remove(string fileName)
        {
            foreach (MRUItem item in MRUList.Where(i => string.Equals(i.FileName, fileName, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                MRUList.Remove(item);
            }
        }

        private void Trim()
        {
            while (MRUList.Count > _mruListSize)
            {
                // The oldest entries are at the end.
                MRUList.RemoveAt(MRUList.Count - 1);
            }
            Save();
        }

        private void Save()
        {
            CommonUserSettings.WriteUserSetting(_mruName, string.Join("|", MRUList.Select(i => i.FileName)));
        }
    }

    /// <summary>One entry of an <see cref="MRUCollection"/>; its command opens the file.</summary>
    public class MRUItem
    {
        public MRUItem(string fileName, ICommand openCommand)
        {
            FileName = fileName;
            OpenCommand = openCommand;
        }

        public string FileName { get; }

        public string ShortName => Path.GetFileNameWithoutExtension(FileName);

        public ICommand OpenCommand { get; }
    }
}

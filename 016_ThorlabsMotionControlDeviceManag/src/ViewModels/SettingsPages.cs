/*
 * A named page of settings view models for one settings type U, with a validity flag and two
 * collections for binding. AllPageContent wraps the list given to the constructor as read-only,
 * and SetEditable passes the editable state to each of its entries. PageContent is a separate
 * observable collection that starts null and is filled only when a caller assigns it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class SettingsPages<U> : ObservableObject where U:IDeviceSettingsBase
    {
        #region Fields
        private bool _isValid;
        private ObservableCollection<SettingsBaseViewModel<U>> _pageContent;
        private ReadOnlyCollection<SettingsBaseViewModel<U>> _allPageContent;
        private string _pageName;
        #endregion

        #region Constructor
        /// <summary>
        /// With no list given, AllPageContent is an empty read-only collection rather than null, so
        /// SetEditable loops zero times.
        /// </summary>
        public SettingsPages(string name)
        {
            PageName = name;
            AllPageContent = new ReadOnlyCollection<SettingsBaseViewModel<U>>(new List<SettingsBaseViewModel<U>>());
        }
        public SettingsPages(string name, List<SettingsBaseViewModel<U>> list)
        {
            PageName = name;
            // ReadOnlyCollection wraps the list without copying, so later changes to that list
            // show through AllPageContent.
            AllPageContent = new ReadOnlyCollection<SettingsBaseViewModel<U>>(list);
        }
        #endregion

        /// <summary>
        /// Applies only to AllPageContent; PageContent entries are reached only if they also appear
        /// there.
        /// </summary>
        public void SetEditable(bool canEdit)
        {
            foreach (var view in AllPageContent)
            {
                view.SetEditable(canEdit);
            }
        }

        #region Properties
        
        /// <summary>
        /// Stored and notified only; nothing in this class computes it.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        public string PageName
        {
            get { return _pageName; }
            set
            {
                _pageName = value;
                RaisePropertyChanged(() => PageName);
            }
        }

        public ReadOnlyCollection<SettingsBaseViewModel<U>> AllPageContent
        {
            get { return _allPageContent; }
            set
            {
                _allPageContent = value;
                RaisePropertyChanged(() => AllPageContent);
            }
        }

        public ObservableCollection<SettingsBaseViewModel<U>> PageContent
        {
            get { return _pageContent; }
            set
            {
                _pageContent = value;
                RaisePropertyChanged(() => PageContent);
            }
        }
        #endregion

        
    }
}
